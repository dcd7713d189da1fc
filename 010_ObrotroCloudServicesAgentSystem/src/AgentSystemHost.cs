/*
 * Hosts the agent system's five local WCF endpoints in one process and manages their lifetime.
 * InitializeProperties must run first, because it stores the caller's cancellation source and
 * builds the logging, secure settings, registry settings and allowed path set that every later
 * call reads. StartAsync starts the ETW log manager, logs the installed versions, builds and opens
 * all endpoint hosts and configures health-data performance counters, then awaits these together.
 * CreateServiceHostAsync restarts one named endpoint in place. Stop closes the endpoints within a
 * timeout and removes the local logging configuration file, and Dispose stops and disposes the
 * hosts and the cancellation source.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentLogger.Common;
using Obrotro.CloudServices.AgentSystem.Wcf;
using Obrotro.CloudServices.AgentSystem.HealthData;
using Obrotro.CloudServices.AgentSystem.Contracts;
using Obrotro.CloudServices.AgentSystem.Properties;
using Obrotro.CloudServices.AgentSystem.Tools;
using Obrotro.CloudServices.AgentSystem.Tools.HealthData;
using Obrotro.CloudServices.AgentSystem.Logging.Etw;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentSystem
{
    /// <summary>
    ///     AgentSystemMode is defined to which endpoints to be started
    ///     Normal - Starts all endpoints
    /// </summary>
    public sealed class AgentSystemHost : IAgentSystemHost
    {
        public enum AgentSystemMode
        {
            Normal,
        }

        private ILogContext _logger;
        private IEtwLogManager _etwLogManager;

        private bool _disposed;
        /// <summary>
        /// Null until StartEndpointHosts first runs, and then replaced as a whole on each run; Stop
        /// and Dispose check it for null before using it.
        /// </summary>
        private IEnumerable<EndpointHost> _endpointHosts; // All endpoint hosting in this process
        private ISecureSettings _secureSettings;
        private ISettings _settings;
        /// <summary>
        /// Supplied by the caller of InitializeProperties; its token ends the endpoint start
        /// retries, and Dispose disposes it.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource;
        /// <summary>
        /// Holds the endpoint start task, the ETW log cleanup task and the health-data task created
        /// by StartAsync.
        /// </summary>
        private IEnumerable<Task> _tasks;
        /// <summary>
        /// Filled once by InitializeProperties with the five endpoint paths below;
        /// CreateServiceHostAsync rejects any path not in this set.
        /// </summary>
        private HashSet<string> _validChannelNames;
        /// <summary>
        /// Created in InitializeProperties, passed to the secure settings and the privileged
        /// command provider, and disposed by Stop.
        /// </summary>
        private IProcessMetricsContainer _processMetricsContainer;

        // AgentSystem Service Endpoints
        private const string Secret = "AgentSystem/Secret";
        private const string PrivilegedCmd = "AgentSystem/PrivilegedCmd";
        private const string Bootstrap = "AgentSystem/Bootstrap";
        private const string Registry = "AgentSystem/Registry";
        private const string RecoveryCmd = "AgentSystem/RecoveryCmd";

        /// <summary>
        /// Created lazily by the first Instance call that passes no argument, and returned by every
        /// later such call.
        /// </summary>
        private static AgentSystemHost _agentSystemHostInstance;

        /// <summary>
        ///     Creating a private constructor so that no external partys can 
        ///     instantiate this class only through the Instance method
        /// </summary>
        private AgentSystemHost()
        {
        }

        /// <summary>
        /// A non-null argument is returned unchanged and is not stored, so later calls without an
        /// argument still get the shared instance.
        /// </summary>
        public static IAgentSystemHost Instance(IAgentSystemHost agentSystemHost = null)
        {
            if (agentSystemHost != null)
            {
                return agentSystemHost;
            }

            return _agentSystemHostInstance ?? (_agentSystemHostInstance = new AgentSystemHost());
        }

        /// <summary>
        /// Must run before StartAsync, Stop or CreateServiceHostAsync, which all read the fields
        /// set here. Any argument left null is replaced by a locally built default.
        /// </summary>
        public void InitializeProperties(CancellationTokenSource cancellationTokenSource, ILogContext logContext = null, IEtwLogManager etwLogManager = null, ISettings settings = null)
        {
            _cancellationTokenSource = cancellationTokenSource;
            _logger = logContext ?? new EventSourceLogManager();

            _processMetricsContainer = ProcessMetricsContainer.Create(_logger.Log, default(TimeSpan), default(TimeSpan));

            _secureSettings = new SecureSettingsProvider(new Settings(_logger), _logger, _processMetricsContainer);

            ILoggingSettings loggingSettings = null;

            // Logging settings are built only when the ETW manager or the registry settings must
            // be made locally. When settings is null this branch always runs, so loggingSettings
            // is non-null at the fallback below.
            if (etwLogManager == null || settings == null)
            {
                loggingSettings = LoggingSettingsFactory.CreateSettings(_logger, cancellationTokenSource.Token);
                // The returned task is not awaited, so the settings start in the background while
                // initialization goes on.
                loggingSettings.StartAsync(cancellationTokenSource.Token);
            }

            _etwLogManager = etwLogManager ??
                             new EtwLogManager(new EtwLogConfigurationFactory(
                                 loggingSettings, _logger).CreateLocalRollingLogFileConfiguration(), _logger);

            _settings = settings ?? loggingSettings.RegistrySettings;

            _validChannelNames = new HashSet<string>
            {
                Secret,
                PrivilegedCmd,
                Bootstrap,
                Registry,
                RecoveryCmd
            };
        }

        /// <summary>
        /// Returns at once without starting anything if the token is already cancelled. The mode
        /// argument is not read in this method.
        /// </summary>
        public async Task StartAsync(AgentSystemMode mode)
        {
            try
            {
                CancellationToken cancellationToken = _cancellationTokenSource.Token;

                if (cancellationToken.IsCancellationRequested)
                    return;

                // Started before the other tasks are built so that log cleanup runs alongside
                // endpoint startup.
                Task localLogCleanupTask = _etwLogManager.StartAsync(cancellationToken);

                LogConfiguration();

                // The array initializer runs each call in order: StartEndpointHosts runs up to its
                // first await, and ConfigureHealthDataLogs runs to the end synchronously before
                // WhenAll is reached.
                _tasks = new[]
                {
                    StartEndpointHosts(),
                    localLogCleanupTask,
                    ConfigureHealthDataLogs()
                };

                // On a first start the endpoint hosts retry without limit, so this await lasts
                // until every endpoint opens or the token is cancelled.
                await Task.WhenAll(_tasks).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.Log.Critical(Resources.HostingStartError, ex);
                // StartEndpointHosts and ConfigureHealthDataLogs log and swallow their own errors,
                // so what reaches this catch comes from the ETW manager, LogConfiguration or
                // WhenAll.
                throw;
            }
        }

        /// <summary>
        /// Does its work synchronously and returns an already completed task. Any failure is logged
        /// as an error and not rethrown.
        /// </summary>
        private Task ConfigureHealthDataLogs()
        {
            try
            {
                // Counters are configured unless the setting is exactly true.
                if (_settings.DisableHealthDataCollectionCheck != true)
                {
                    var performanceCounterHelpers = PerformanceCounterDefinitions.GetDefaultPerformanceCounters(_settings, logContext: _logger)
                        .Select(p => new PerformanceCounterHelper(p, _logger, dataCollectorSet: null)).ToList();

                    foreach (var helper in performanceCounterHelpers)
                    {
                        // Cancellation stops configuring further counters, but the cleanup call
                        // after the loop still runs.
                        if (_cancellationTokenSource.IsCancellationRequested)
                        {
                            break;
                        }

                        // A counter that exists and is running is stopped first so that it can be
                        // updated and then started again.
                        if (helper.CounterExists() && helper.CounterIsRunning())
                        {
                            helper.StopCounter();
                        }

                        helper.CreateOrUpdateCounter();
                        helper.StartCounter();
                    }
                }

                // Runs whether or not collection is enabled.
                PerformanceCounterDefinitions.EnsureOnlyDefaultPerformanceCountersExist(_logger);

            }
            catch (Exception ex)
            {
                _logger.Log.Error($"Exception occurred during agent system health data configuration: {ex}");
            }

            return Task.CompletedTask;
        }

        public void Stop()
        {
            // Uses a two-minute timeout.
            Stop(new TimeSpan(0, 2, 0));
        }

        /// <summary>
        /// Deletes the config file and stops all endpoint hosts concurrently, waiting at most the
        /// given timeout overall.
        /// </summary>
        public void Stop(TimeSpan timeout)
        {
            // Sequentially Stop and Close all Service Endpoint Hosts

            try
            {
                using (var closingCancellationSource = new CancellationTokenSource(timeout))
                {
                    CancellationToken closingCancellationToken = closingCancellationSource.Token;

                    var tasks = new List<Task> { DeleteConfigFile(closingCancellationSource.Token) };

                    if (_endpointHosts != null && _endpointHosts.Any())
                    {
                        // Each host gets the full timeout for its own close, and runs on the
                        // thread pool so the hosts close in parallel.
                        tasks.AddRange(_endpointHosts.Select(endPointHost =>
                            Task.Run(() => endPointHost.Stop(timeout), closingCancellationToken)));
                    }

                    // Throws OperationCanceledException when the timeout expires first; a fault in
                    // any task surfaces as an AggregateException, caught below.
                    Task.WhenAll(tasks).Wait(closingCancellationToken);
                }

                // Reached only when every stop task finished within the timeout.
                _processMetricsContainer?.Dispose();
            }
            catch (OperationCanceledException)
            {
                _logger.Log.Warning(Resources.TimeoutClosingEndpointHosts);
            }
            catch (Exception ex)
            {
                _logger.Log.Error(Resources.UnexpectedExceptionClosingEndpointHosts, ex);
            }
        }

        /// <summary>
        /// The result always carries the requested path. Status is false for an unknown path or
        /// when an exception escapes. Otherwise it is true, including when a host's Start gave up
        /// after its restart limit or could not get its lock.
        /// </summary>
        public async Task<RecreateServiceHostResult> CreateServiceHostAsync(string servicePath)
        {
            var result = new RecreateServiceHostResult() { ServicePath = servicePath };

            // Only the five paths in _validChannelNames are accepted; any other string is rejected
            // before any host is touched.
            if(!_validChannelNames.Contains(servicePath))
            {
                result.Status = false;
                result.Message = "Invalid service path";

                return result;
            }

            try
            {
                _logger.Log.Information("Successfully able to acquire lock to recreate channel for service path=" + servicePath);

                // If StartEndpointHosts has not run yet, _endpointHosts is null, and the exception
                // this raises is reported through the catch below.
                foreach (EndpointHost host in _endpointHosts)
                {
                    if(host?.ServicePath() != null && host.ServicePath().Equals(servicePath))
                    {
                        _logger.Log.Information("Restart " + host.ServicePath() + " completed");
                        // isRestart caps the host at 15 open attempts and makes it give up at once
                        // if another start holds its update lock.
                        await host.Start(isRestart: true, cancellationToken: _cancellationTokenSource.Token).ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                result.Status = false;
                result.Message = "Exception occured while recreating " + servicePath + ". " +
                                    "Exception=" + ex.Message + ". Stacktrace=" + ex.StackTrace;

                return result;
            }

            result.Status = true;
            result.Message = "Successfully able to recreate the channel";

            return result;
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Each non-null host is stopped with a zero timeout and then disposed. The cancellation
        /// source passed to InitializeProperties is disposed here too, so the caller must not use
        /// it afterwards.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!disposing || _disposed)
            {
                return;
            }

            _disposed = true;

            if(_endpointHosts != null)
            {
                foreach (EndpointHost endpointHost in _endpointHosts)
                {
                    if (endpointHost == null)
                    {
                        continue;
                    }

                    endpointHost.Stop();
                    endpointHost.Dispose();
                }
            }

            if (_cancellationTokenSource != null)
            {
                _cancellationTokenSource.Dispose();
            }

            _disposed = true;
        }

        private void LogConfiguration()
        {
            _logger.Log.Information(Resources.TxtEdgeServerVersion + " " + Configuration.EdgeServiceVersion());
            _logger.Log.Information(Resources.TxtAgentSystemVersion + " " + Configuration.AgentSystemVersion());
        }
   
        /// <summary>
        /// Replaces every endpoint host with new ones and opens them concurrently. Errors are
        /// logged as critical and not rethrown.
        /// </summary>
        private async Task StartEndpointHosts()
        {
            try
            {
                // First deactivate all the relevant endpoints
                _endpointHosts?.ToList().ForEach(e => e.Stop());

                // Builds one host per path, each pairing a provider instance with the claims for
                // that contract. The await after this list lasts until every host's Start returns.
                _endpointHosts = new List<EndpointHost>
                {
                    new EndpointHost<ISecretProvider>(_logger, new SecretProvider(_logger, _secureSettings), Secret,
                        new SecretProviderClaims()),
                    new EndpointHost<IPrivilegedCmdProvider>(_logger,
                        new PrivilegedCmdProvider(_logger, _cancellationTokenSource, _settings, _processMetricsContainer), PrivilegedCmd,
                        new PrivilegedCmdProviderClaims()),
                    new EndpointHost<IBootstrapProvider>(_logger, new BootstrapProvider(_logger, _secureSettings), Bootstrap,
                        new BootstrapProviderClaims()),
                    new EndpointHost<IRegistryProvider>(_logger, new RegistryProvider(_logger), Registry,
                        new RegistryProviderClaims()),
                    new EndpointHost<IRecoveryCmdProvider>(_logger, new RecoveryCmdProvider(_logger), RecoveryCmd,
                        new RecoveryCmdProviderClaims())
                };


                // Now activate all the relevant endpoints
                await Task.WhenAll(_endpointHosts.Select(e => e.Start(isRestart: false, cancellationToken: _cancellationTokenSource.Token)))
                    .ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                _logger.Log.Critical(Resources.UnexpectedExceptionInitializingEndpointHosts, ex);
            }
        }

        /// <summary>
        /// Runs on the thread pool; it does not start if the token is already cancelled. A failure,
        /// including one from building the path, is logged only as a warning.
        /// </summary>
        private Task DeleteConfigFile(CancellationToken cancellationToken)
        {
            return Task.Run(() => {
                                    try {
                                        File.Delete(GetLocalLogConfigurationFilePath());
                                    }
                                    catch (Exception e) {
                                        _logger.Log.Warning("Exception while deleting the file. " + e.Message);
                                    }
                                }, cancellationToken);
        }

        /// <summary>
        /// The file sits beside this assembly. When no directory can be resolved, this throws, and
        /// DeleteConfigFile logs that as a warning.
        /// </summary>
        private string GetLocalLogConfigurationFilePath()
        {
            var directory = new FileInfo(GetType().Assembly.Location).DirectoryName;

            if (directory == null)
            {
                throw new Exception("Cannot get the location of the local log directory.");
            }

            return Path.Combine(directory, "AgentSystemLoggingConfiguration.xml");
        }
    }
}
