/*
 * Builds and runs a watchdog service host: the constructor wires one set of shared settings,
 * service clients, messaging and health objects into an endpoint host, a named-pipe server and a
 * worker. StartAsync logs the configuration, initializes settings, then runs the startup machine
 * report, the worker, the endpoints, the pipe server and the settings loop together until all of
 * them end. Cancellation through the token given to the constructor ends StartAsync quietly, while
 * other failures are logged as critical and rethrown. Stop closes only the endpoint host, and
 * Dispose releases the components that hold resources.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.NamedPipe;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download.Bits;
using Obrotro.CloudServices.AgentWatchDog.Contracts;
using Obrotro.CloudServices.AgentWatchDog.Factories;
using Obrotro.CloudServices.AgentWatchDog.Logging;
using Obrotro.CloudServices.AgentWatchDog.NamedPipe;
using Obrotro.CloudServices.AgentWatchDog.ProviderMessaging;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Status;
using Obrotro.CloudServices.AgentWatchDog.Tools;
using Obrotro.CloudServices.AgentWatchDog.Wcf;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentWatchDog
{
    /// <summary>
    /// Owns every component it creates; the single instances built in the constructor, such as the
    /// message service and connectivity service, are shared by all consumers rather than created
    /// per consumer.
    /// </summary>
    public sealed class AgentWatchDogHost : IDisposable
    {
        private bool _disposed;
        private readonly IAgentWatchDogLogContext _trace;
        private readonly CancellationToken _cancellation;
        private readonly IConfiguration _configuration;
        private readonly ISecureSettings _secureSettings;
        private readonly IAgentWatchDogSettings _agentWatchDogSettings;
        private readonly AgentWatchDogWorker _agentWatchDogWorker;
        private readonly ServiceEndpointHost _serviceEndpointHost;
        private readonly ServiceClientFactory _serviceClientFactory;
        private readonly IHealthDataService _healthDataService;
        private readonly IPrivilegedCmdClient _privilegedCmdClient;
        private readonly IRecoveryCmdClient _recoveryCmdClient;
        private readonly SecuredNamedPipeServer _namedPipeServer;

        /// <summary>
        /// Construction order matters because each object needs those built before it. When no
        /// logger is given, an EventSourceLogManager is used for all tracing.
        /// </summary>
        public AgentWatchDogHost(
            CancellationToken cancellation,
            IAgentWatchDogLogContext logger = null)
        {
            _cancellation = cancellation;
            _trace = logger ?? new EventSourceLogManager();

             _secureSettings = new SecureSettings(new AgentFoundation.Common.Registry.Settings(_trace), _trace, null);
            // The concrete Configuration is kept in a local because the worker is handed it both
            // as the interface and as the concrete type.
            var configuration = new Configuration();
            _configuration = configuration;
            _serviceClientFactory = new ServiceClientFactory(_secureSettings, _trace, _configuration);
            _agentWatchDogSettings = SettingsFactory.CreateSettings(_serviceClientFactory, _secureSettings, _trace, _configuration, cancellation);
            // The factory is given the settings only after SettingsFactory has used it, so it has
            // no settings during that call.
            _serviceClientFactory.Settings = _agentWatchDogSettings;
            var agentWatchDogContractClaims = new AgentWatchDogContractClaims();
            var agentMessageService = new AgentMessageService(_trace);
            var bitsManagerWrapperFactory = new BitsBackgroundCopyManagerWrapperFactory();
            var eventLogger = _trace.EventLogger;
            _privilegedCmdClient = new PrivilegedCmdClient(_trace);
            _recoveryCmdClient = new RecoveryCmdClient(_trace);
            var providerConnectivityService = new ProviderConnectivityService(
                _trace,
                _agentWatchDogSettings,
                _privilegedCmdClient,
                agentMessageService);
            var connectivityCheckProvider = new ConnectivityCheckProvider(_agentWatchDogSettings, _configuration, _trace, agentMessageService, _serviceClientFactory, providerConnectivityService);
            _healthDataService = HealthDataService.GetService(_trace, _serviceClientFactory, connectivityCheckProvider, agentMessageService, _agentWatchDogSettings, _privilegedCmdClient, eventLogger, providerConnectivityService, null, _cancellation);
            _serviceEndpointHost = new ServiceEndpointHost(_trace, _agentWatchDogSettings, _serviceClientFactory, agentWatchDogContractClaims, agentMessageService, _configuration, bitsManagerWrapperFactory, _healthDataService, eventLogger, _privilegedCmdClient, _recoveryCmdClient, providerConnectivityService);
            // The pipe server is registered with a single handler, which answers
            // cloud-configuration requests from the shared settings and configuration.
            _namedPipeServer = new SecuredNamedPipeServer("AgentWatchDog", new IMessageHandler[] { new GetCloudConfigMessageHandler(_agentWatchDogSettings, _configuration) }, logger: _trace.Log);
            _agentWatchDogWorker = new AgentWatchDogWorker(_agentWatchDogSettings, _serviceClientFactory, agentMessageService, _trace, _configuration, configuration, bitsManagerWrapperFactory, _healthDataService, _privilegedCmdClient);
        }

        /// <summary>
        /// The returned task does not complete until every long-running task has ended, because
        /// Task.WaitAll blocks the calling thread inside this async method.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Log original exception so we know something happened...")]
        public async Task StartAsync(AgentWatchDogMode mode)
        {
            // The transaction scope spans the whole run and closes when StartAsync returns or
            // throws.
            using (_trace.Transaction.Start())
            {
                try
                {
                    LogConfiguration();

                    // A host cancelled before starting returns here without initializing settings
                    // or starting any task.
                    if (_cancellation.IsCancellationRequested) { return; }
                    // This call is awaited directly, so its cancellation arrives as
                    // OperationCanceledException instead of inside an AggregateException.
                    await _agentWatchDogSettings.InitAsync(_cancellation).ConfigureAwait(false);
                    // All five tasks run together and this call blocks until every one has
                    // finished; a failure or cancellation in any of them surfaces as an
                    // AggregateException, handled below.
                    Task.WaitAll(
                        MachineInfo.ReportOnStartup(_serviceClientFactory, _agentWatchDogSettings, _trace, _cancellation),
                        _agentWatchDogWorker.RunAsync(_cancellation),
                        _serviceEndpointHost.StartAsync(mode, _cancellation),
                        _namedPipeServer.StartAsync(_cancellation),
                        _agentWatchDogSettings.RunAsync(_secureSettings, _cancellation));
                }
                catch (AggregateException ex)
                {
                    // A single TaskCanceledException among the inner exceptions is enough to treat
                    // the whole group as a normal shutdown, even when other inner exceptions are
                    // present.
                    if (ex.InnerExceptions.Any(e => e is TaskCanceledException))
                    {
                        _trace.Log.Information("AgentWatchDogHost : Exiting the service.");
                        return;
                    }

                    _trace.Log.Critical(Properties.Resources.HostingStartError, ex);
                    // Rethrowing with throw; keeps the original stack trace for the caller.
                    throw;
                }
                catch (OperationCanceledException)
                {
                    _trace.Log.Information("AgentWatchDogHost : Exiting the service.");
                    return;
                }
                catch (Exception ex)
                {
                    _trace.Log.Critical(Properties.Resources.HostingStartError, ex);
                    throw;
                }
            }
        }

        /// <summary>
        /// The default timeout is TimeSpan.Zero. Only the endpoint host is stopped here, and errors
        /// are logged and never passed on to the caller.
        /// </summary>
        public void Stop(TimeSpan timeout = new TimeSpan())
        {
            try
            {
                _serviceEndpointHost.Stop(timeout);
            }
            catch (OperationCanceledException)
            {
                // Per the log message, a cancellation from the endpoint host is read as the close
                // timeout expiring, and it is logged as a warning only.
                _trace.Log.Warning("AgentWatchDogHost : Timed out while closing endpoint hosts.");
            }
            catch (Exception ex)
            {
                _trace.Log.Error($"AgentWatchDogHost : Encountered an unexpected exception while closing endpoint hosts : {ex}.");
            }
        }

        /// <summary>
        /// Writes the component versions, registry settings and runtime and OS versions between two
        /// separator lines, so each start leaves a readable header in the log.
        /// </summary>
        private void LogConfiguration()
        {
            _trace.Log.Information("-------------------------------------------------------------------------------------");
            _trace.Log.Information("EdgeServer Version: " + _configuration.EdgeServiceVersion);
            _trace.Log.Information("Agent WatchDog Version: " + _configuration.AgentWatchDogVersion);
            _trace.Log.Information("EdgeServerComponents Version: " + _configuration.EdgeServiceComponentsVersion);
            _trace.Log.Information("EdgeServerPrerequisites Version: " + _configuration.EdgeServicePrerequisitesVersion);
            _trace.Log.Information("Customer Name: " + _agentWatchDogSettings.RegistrySettings.CustomerName);
            _trace.Log.Information("AutoUpdate DownloadUrl: " + _agentWatchDogSettings.RegistrySettings.DownloadUrl);
            _trace.Log.Information($"Agent Watchdog Polling Interval: {_agentWatchDogSettings.RegistrySettings.AgentHubPollingInterval}");
            _trace.Log.Information($"FrameworkVersion: {Environment.Version}");
            _trace.Log.Information($"OSVersion: {Environment.OSVersion.Version}");
            // Errors reading these two properties are logged at information level and skipped, so
            // startup continues without them.
            try
            {
                _trace.Log.Information($"OSVersion ServicePack : {EnvironmentEx.OperatingSystemServicePackVersion}");
                _trace.Log.Information($"OS Type : {EnvironmentEx.OperatingSystemProductType}");
            }
            catch (Exception ex)
            {
                _trace.Log.Information("Error in getting information from WMI " + ex.Message);
            }
            _trace.Log.Information("-------------------------------------------------------------------------------------");
        }

        [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly")]
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            _serviceEndpointHost.Dispose(true);
            _namedPipeServer.Dispose();
            _healthDataService?.Dispose();
            _privilegedCmdClient?.Dispose();
            _recoveryCmdClient?.Dispose();
        }
    }
}
