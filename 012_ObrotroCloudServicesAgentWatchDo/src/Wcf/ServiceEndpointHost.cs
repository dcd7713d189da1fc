using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using System.Threading;
using Obrotro.CloudServices.AgentWatchDog.ProviderMessaging;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Factories;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentWatchDog.Contracts;
using Obrotro.CloudServices.AgentWatchDog.ServiceBus;
using Obrotro.CloudServices.AgentWatchDog.Tools;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts.Models;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download.Bits;
using Obrotro.CloudServices.AgentWatchDog.Logging;
using Obrotro.CloudServices.AgentWatchDog.Properties;
using IConnectivityCheckProvider = Obrotro.CloudServices.ConnectivityCheck.Contracts.IConnectivityCheckProvider;

namespace Obrotro.CloudServices.AgentWatchDog.Wcf
{
    /// <summary>
    /// The class for validating and creating service hosts.
    /// </summary>
    public sealed class ServiceEndpointHost : IServiceEndpointHost
    {
        #region member variables

        /// <summary>
        /// The log context.
        /// </summary>
        private readonly ILogContext _trace;

        /// <summary>
        /// Used to write events to event log
        /// </summary>
        private readonly IEventLogger _eventLogger;

        /// <summary>
        /// True if the agentFoundation is being disposed.
        /// </summary>
        private bool _disposed;

        // the controllers to use for service hosting.
        private IEnumerable<IController> _controllers;

        // Agent watchdog settings.
        private readonly IAgentWatchDogSettings _settings;

        private readonly IServiceClientFactory _serviceClientFactory;

        /// <summary>
        /// Starts as an empty list, so it is never null before StartAsync runs.
        /// </summary>
        private IList<ServiceEndpointStatusChecker> _serviceEndpointStatusCheckers = new List<ServiceEndpointStatusChecker>(0);

        /// <summary>
        /// Binary semaphore (1 of 1) that keeps two CreateServiceHostAsync calls from closing and
        /// reopening endpoints at the same time.
        /// </summary>
        private readonly SemaphoreSlim _lock = new SemaphoreSlim(1, 1);

        private readonly IContractClaims _claims;

        private readonly IMessaging _messaging;

        private readonly IProviderMessaging _providerMessaging;

        private readonly IBitsBackgroundCopyManagerWrapperFactory _bitsFactory;
        private readonly IConfiguration _configuration;
        private readonly IHealthDataService _healthDataService;

        private readonly IPrivilegedCmdClient _privilegedCmdClient;
        private readonly IRecoveryCmdClient _recoveryCmdClient;
        private readonly IProviderConnectivityService _providerConnectivityService;
        #endregion

        #region Constructors/Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="ServiceEndpointHost"/> class.
        /// </summary>
        /// <param name="logger">The logger.</param>
        /// <param name="settings">The settings.</param>
        /// <param name="serviceClientFactory">An instance of the IServiceClientFactory class</param>
        /// <param name="claims">The claims to apply to the server</param>
        /// <param name="agentMessageService">An instance of the IAgentMessageService class</param>
        public ServiceEndpointHost(ILogContext logger, IAgentWatchDogSettings settings, IServiceClientFactory serviceClientFactory, IContractClaims claims, IAgentMessageService agentMessageService, IConfiguration configuration, IBitsBackgroundCopyManagerWrapperFactory bitsFactory, IHealthDataService healthDataService, IEventLogger eventLogger, IPrivilegedCmdClient privilegedCmdClient, IRecoveryCmdClient recoveryCmdClient, IProviderConnectivityService providerConnectivityService)
        {
            // Falls back to an EventSourceLogManager when no logger is given; every other
            // dependency is stored as passed, null included.
            _trace = logger ?? new EventSourceLogManager();
            _eventLogger = eventLogger;
            _settings = settings;
            _serviceClientFactory = serviceClientFactory;
            _claims = claims;
            // The same message service fills both the IMessaging and the IProviderMessaging role.
            _messaging = agentMessageService;
            _providerMessaging = agentMessageService;
            _bitsFactory = bitsFactory;
            _configuration = configuration;
            _healthDataService = healthDataService;
            _privilegedCmdClient = privilegedCmdClient;
            _recoveryCmdClient = recoveryCmdClient;
            _providerConnectivityService = providerConnectivityService; 
        }
        #endregion

        #region IServiceHostHolder

        /// <summary>
        /// Starts the service endpoints.
        /// </summary>
        /// <param name="mode">The mode at which the agent foundation should run.</param>
        /// <param name="cancellation">Cancelltion Token</param>
        public async Task StartAsync(AgentWatchDogMode mode, CancellationToken cancellation)
        {
            using (_trace.Transaction.Start())
            {
                try
                {
                    // A token that is already cancelled returns before any controller is built,
                    // leaving _controllers null, so Stop and Dispose then close nothing.
                    if (cancellation.IsCancellationRequested)
                    {
                        return;
                    }

                    // In DisableWcfEndpoints mode no controllers, status checkers or endpoints are
                    // created here.
                    if (mode != AgentWatchDogMode.DisableWcfEndpoints)
                    {
                        // Every call builds a new controller set with new provider instances and
                        // replaces _controllers.
                        _controllers = this.GetControllers();

                        // Only controllers that have at least one monitoring endpoint and have
                        // ShouldMonitor set get a checker. Each checker holds the start token, so
                        // cancelling that token also ends the checker loops.
                        _serviceEndpointStatusCheckers = _controllers.Where( controller => controller != null && controller.MonitoringEndpoints.Any() && controller.ShouldMonitor)
                                                                     .Select(controller => new ServiceEndpointStatusChecker(controller, _trace, _settings, new WebRequestAdapter(), _eventLogger, cancellation))
                                                                     .ToList();

                        // Checkers start before the endpoints open; each one runs on its own task
                        // and first waits IntervalBeforeFirstStatusCheck.
                        foreach (var serviceEndpointStatusChecker in _serviceEndpointStatusCheckers)
                        {
                            serviceEndpointStatusChecker.Start();
                        }

                        await OpenEndpointsAsync(cancellation).ConfigureAwait(false);
                    }
                }
                catch (Exception ex)
                {
                    // Any failure, including one rethrown from OpenEndpointsAsync, is logged as
                    // critical and then passed on to the caller.
                    this._trace.Log.Critical(string.Format(Resources.HostingStartError, ex));
                    throw;
                }
            }
        }

        /// <summary>
        /// Recreates the given service endpoint
        /// </summary>
        /// <param name="servicePath"></param>
        /// <returns>An object indicating if the service endpoint was successfully restarted.</returns>
        public async Task<RecreateServiceHostResult> CreateServiceHostAsync(string servicePath)
        {
            var result = new RecreateServiceHostResult
            {
                ServicePath = servicePath
            };

            // Builds and keeps a controller set if StartAsync has not done so, for example in
            // DisableWcfEndpoints mode; below, only the requested controller is opened.
            if (_controllers == null)
            {
                _controllers = this.GetControllers();
            }

            // Matches without a leading slash and ignores case, so "foundation/ping" finds the
            // Ping controller. Controllers with an empty ServicePath never match.
            var controller = _controllers.FirstOrDefault(c =>
                    !string.IsNullOrEmpty(c.ServicePath) &&
                    c.ServicePath.Equals(servicePath, StringComparison.OrdinalIgnoreCase));

            // An unknown path returns a failed result rather than throwing.
            if (controller == null)
            {
                result.Status = false;
                result.Message = "Invalid service path";
                return result;
            }

            // To prevent parallel processing
            await _lock.WaitAsync().ConfigureAwait(false);
            try
            {
                _trace.Log.Information("Successfully able to acquire lock to recreate channel for service path=" + servicePath);

                // Closing the in-process service so new service can be created.
                controller.CloseEndpoint(TimeSpan.FromSeconds(5));

                // Reopened with CancellationToken.None, so the recreated endpoint does not depend
                // on the token that was passed to StartAsync.
                await controller.HostEndpointAsync(CancellationToken.None).ConfigureAwait(false);
                _trace.Log.Information("Restart " + controller.ServicePath + " completed");
            }
            catch (Exception ex)
            {
                // Failures are returned in the result, with the message and stack trace, rather
                // than thrown; the finally block still releases the lock.
                result.Status = false;
                result.Message = "Exception occured while recreating " + servicePath + ". Exception=" + ex.Message + ". Stacktrace=" + ex.StackTrace;
                return result;
            }
            finally
            {
                _lock.Release();
            }

            result.Status = true;
            result.Message = "Successfully able to recreate the channel";
            return result;
        }

        /// <summary>
        /// Stops the service endpoints.
        /// </summary>
        public void Stop()
        {
            // One second per controller. With the eight controllers from GetControllers closed in
            // turn, a stop can take about eight seconds if each one uses its full timeout.
            this.Stop(TimeSpan.FromSeconds(1));
        }

        /// <summary>
        /// Stops the service endpoints.
        /// </summary>
        /// <param name="timeout">
        /// The timeout in .Net.Timespan
        /// </param>
        public void Stop(TimeSpan timeout)
        {
            this.CloseEndpoints(timeout);
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// True to release both managed and unmanaged resources; false to release only unmanaged resources.
        /// </param>
        public void Dispose(bool disposing)
        {
            // Only the first Dispose(true) closes endpoints; later calls and Dispose(false) do
            // nothing.
            if (!disposing || this._disposed)
            {
                return;
            }

            this._disposed = true;
            // Closes with a zero timeout, unlike the one second that Stop() uses.
            this.CloseEndpoints(default(TimeSpan));
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// Opens the Service even if the service is currently closed and was previously opened.  
        /// This is required when the service has to be restarted after the host is disposed and closed.
        /// </summary>
        private async Task OpenEndpointsAsync(CancellationToken cancellation)
        {
            try
            {
                // Cancellation is checked once here; after that the token goes to each provider
                // that accepts it and to each HostEndpointAsync call.
                if (cancellation.IsCancellationRequested) { return; }
                if (_controllers != null)
                {
                    // Controllers open one at a time in GetControllers order. A failure ends the
                    // loop, so earlier endpoints stay open and later ones are not opened.
                    foreach (IController controller in _controllers)
                    {
                        (controller.HostedService as ICancellableProvider)?.AddCancellation(cancellation);
                        await controller.HostEndpointAsync(cancellation).ConfigureAwait(false);
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // Cancellation while opening is logged and swallowed, so StartAsync returns
                // normally even if some endpoints were never opened.
                _trace.Log.Information("OpenEndpointsAsync : Task cancelled.");
            }
            catch (Exception ex)
            {
                // Start process. Throw exception
                _trace.Log.Critical("Unable to open service: {0}", ex);
                // Other errors propagate, and StartAsync logs them a second time before
                // rethrowing.
                throw;
            }
        }

        /// <summary>
        /// Closes the enpoints using the specified timeout
        /// </summary>
        /// <param name="timeout">
        /// The timeout.
        /// </param>
        private void CloseEndpoints(TimeSpan timeout)
        {
            // There is nothing to close until StartAsync or CreateServiceHostAsync has built the
            // controllers.
            if (_controllers == null)
            {
                return;
            }

            foreach (IController controller in _controllers)
            {
                // The time taken to close each controller is logged separately.
                var stopWatch = Stopwatch.StartNew();
                controller.CloseEndpoint(timeout);
                this._trace.Log.Information($"Milliseconds closing endpoint {controller} {stopWatch.ElapsedMilliseconds}");
            }
        }

        /// <summary>
        /// gets the controllers in the order that they should be opened in.
        /// </summary>
        /// <returns>
        /// The controllers in the order they should be opened.
        /// </returns>
        private IEnumerable<IController> GetControllers()
        {
            // A new provider is created on every call; _messaging is the only hosted service
            // shared between controller sets.
            var connectivityCheck = new ConnectivityCheckProvider(_settings, _configuration, _trace, _providerMessaging,_serviceClientFactory, _providerConnectivityService);
            // Array order is the order in which endpoints open and close. Each ServicePath must
            // match the paths in AgentWatchDogContractClaims.
            return new IController[]
            {
                #region AgentFoundationPing
                new NamedPipeHostController<IPing>(
                    new AgentFoundationPing(), _trace, _claims)
                {
                    // Stored without a leading slash; CreateServiceHostAsync compares requested
                    // paths against exactly this form.
                    ServicePath = "Foundation/Ping"
                },
                #endregion

                #region CloudConfigurationProvider
                new NamedPipeHostController<ICloudConfigurationProvider>(
                    new CloudConfigurationProvider(_settings, _configuration),
                    _trace, _claims)
                {
                    ServicePath = "Foundation/GetCloudConfiguration"
                },
                #endregion
                #region Recovery channel
                new NamedPipeHostController<IRecoveryChannelProvider>(
                        new RecoveryChannelProvider(this,_trace), _trace, _claims)
                {
                    ServicePath = "Foundation/Recovery"
                },
                #endregion
                #region Producer
                new NamedPipeHostController<IMessaging>(_messaging, _trace, _claims)
                {
                    ServicePath = "AgentWatchDog/Messaging",
                    SendTimeoutInMinutes = 5,
                    ReceiveTimeoutInMinutes = 120
                },
                #endregion
                #region Unregister
                new NamedPipeHostController<IUnregisterProvider>(
                    new UnregisterProvider(_trace, _serviceClientFactory, _settings), _trace, _claims)
                {
                    ServicePath = "AgentWatchDog/Unregister",
                },
                #endregion
                #region Connectivity Check
                new NamedPipeHostController<IConnectivityCheckProvider>(connectivityCheck, _trace, _claims)
                    {
                        ServicePath = "AgentWatchDog/ConnectivityCheck",
                        SendTimeoutInMinutes = 5
                    }, 
                    #endregion
                #region Health data
                new NamedPipeHostController<IConnectorHealthDataProvider>(
                    new ConnectorHealthDataProvider(_healthDataService), _trace, _claims)
                {
                    ServicePath = "Foundation/HealthData"
                },
                #endregion
                    new SignalBusHostController(_trace, _settings,
                        new AgentService(_trace, _configuration, _settings, _bitsFactory, _healthDataService,
                            _privilegedCmdClient, _recoveryCmdClient))
            };
        }
        #endregion
    }
}
