/*
 * Runs five background loops side by side until the cancellation token fires. The update loop
 * checks for a pending reboot and processes hub messages. Other loops rotate keys, broadcast an
 * hourly ping to other agents, report the proxy source, and queue health-data jobs. The
 * constructor builds one graph of collaborators, so a single restart manager, installation
 * orchestrator, download manager and configuration service are shared by the upgrade manager, the
 * message handler factory and the message service. Each pass opens its own log transaction, and
 * most loops log a failure and carry on rather than end.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Install;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.AgentHub.ApiClient.HealthData;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download.Bits;
using Obrotro.CloudServices.AgentWatchDog.Factories;
using Obrotro.CloudServices.AgentWatchDog.KeyRotation;
using Obrotro.CloudServices.AgentWatchDog.LocalConfiguration;
using Obrotro.CloudServices.AgentWatchDog.Messaging;
using Obrotro.CloudServices.AgentWatchDog.Messaging.Factories;
using Obrotro.CloudServices.AgentWatchDog.Messaging.Interfaces;
using Obrotro.CloudServices.AgentWatchDog.ProviderMessaging;
using Obrotro.CloudServices.AgentWatchDog.ProviderMessaging.Handlers;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Tools;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.CloudServices.WindowsInstaller.Services;
using Obrotro.CloudServices.WindowsInstaller.Settings;
using Newtonsoft.Json;
using Properties = Obrotro.CloudServices.AgentWatchDog.Properties;

namespace Obrotro.CloudServices.AgentWatchDog
{
    /// <summary>
    /// Holds the collaborators built in the constructor. RunAsync is the only member that starts
    /// work, and the loops it starts share these fields concurrently.
    /// </summary>
    internal sealed class AgentWatchDogWorker
    {
        /// <summary>
        /// Drives hub message processing in the update loop. It is built last in the constructor
        /// because it depends on the handler factory, orchestrator and maintenance handler.
        /// </summary>
        private readonly IMessageService _messageService;
        private readonly IKeyRotationManager _keyRotationManager;
        private readonly ILogContext _trace;
        private readonly IConfiguration _configuration;
        private readonly IProviderMessaging _providerMessaging;
        private readonly IAgentWatchDogSettings _agentWatchDogSettings;
        private readonly IServiceClientFactory _serviceClientFactory;
        /// <summary>
        /// Shared by the restart manager and the pending-reboot check in the update loop.
        /// </summary>
        private readonly IWindowsUpdatesManager _windowsUpdatesManager;
        private readonly IHealthDataService _healthDataService;
        /// <summary>
        /// The same instance is handed to the upgrade manager. The update loop also uses it to
        /// delete installation executables while the server is not configured.
        /// </summary>
        private readonly IDownloadManager _downloadManager;

        internal AgentWatchDogWorker(
            IAgentWatchDogSettings agentWatchDogSettings,
            IServiceClientFactory serviceClientFactory,
            IProviderMessaging providerMessaging,
            ILogContext logContext,
            IConfiguration configuration,
            IWindowsInstallerSettings settings,
            IBitsBackgroundCopyManagerWrapperFactory bitsFactory,
            IHealthDataService healthDataService,
            IPrivilegedCmdClient privilegedCmdClient)
        {
            _agentWatchDogSettings = agentWatchDogSettings;
            // Created before the restart manager, which takes it as a dependency.
            _windowsUpdatesManager = new WindowsUpdatesManager(logContext, privilegedCmdClient, configuration);

            // This single instance goes to the orchestrator, the upgrade manager and the message
            // handler factory, so all three work through the same restart logic.
            RestartManager restartManager = new RestartManager(this._windowsUpdatesManager, logContext, privilegedCmdClient, configuration);
            var installManager = new InstallationManager(logContext, privilegedCmdClient, configuration);
            var agentServicesManager = new AgentServicesManager(logContext, privilegedCmdClient, settings, null);
            var packageInstallationOrchestrator = new PackageInstallationOrchestrator(logContext, _agentWatchDogSettings.RegistrySettings, installManager,
                restartManager, privilegedCmdClient, configuration, agentServicesManager);

            
            // Shared between the download manager and the upgrade manager.
            var authenticationManager = new AuthenticationManager(logContext, _agentWatchDogSettings.RegistrySettings);

            _downloadManager = new DownloadManager(logContext, authenticationManager, configuration, null, bitsFactory);


            // Used only by the message service built below.
            var maintenanceHandler = new MaintenanceHandler(logContext, providerMessaging, agentWatchDogSettings);
            var registryConfiguration = new RegistryConfiguration(logContext);
            _keyRotationManager = new KeyRotationManager(logContext, serviceClientFactory, agentWatchDogSettings);
            _trace = logContext;
            _providerMessaging = providerMessaging;
            _serviceClientFactory = serviceClientFactory;
            _configuration = configuration;
            _healthDataService = healthDataService;
            // The same configuration service goes to the upgrade manager, the handler factory and
            // the message service.
            IConfigurationService configurationServiceTool = new ConfigurationService(logContext, privilegedCmdClient, configuration, agentWatchDogSettings);

            // Gets its own InstallingSomethingStateManager. The windows updates manager passed
            // here is the same one the reboot check uses.
            var upgradeManager = new UpgradeManager(logContext, restartManager, serviceClientFactory, authenticationManager, _downloadManager,
                packageInstallationOrchestrator, registryConfiguration, agentWatchDogSettings, configuration, _windowsUpdatesManager, configurationServiceTool, new InstallingSomethingStateManager(logContext));

            var messageHandlerFactory = new MessageHandlerFactory(logContext, restartManager, agentWatchDogSettings, upgradeManager, registryConfiguration, configuration, configurationServiceTool);

            _messageService = new MessageService(logContext, messageHandlerFactory, serviceClientFactory, agentWatchDogSettings, packageInstallationOrchestrator, maintenanceHandler, configuration, configurationServiceTool);
        }

        /// <summary>
        /// The returned task completes only after every loop has returned. Every loop watches the
        /// same token, so normally that happens after cancellation.
        /// </summary>
        public Task RunAsync(CancellationToken cancellationToken)
        {
            return Task.WhenAll(RunUpdateAsync(cancellationToken), RunKeyRotationAsync(cancellationToken), RunProxySettingCheckAsync(cancellationToken), RunPingMessageAsync(cancellationToken), RunConnectivityCheckAsync(cancellationToken));
        }

        private async Task RunUpdateAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // A server in maintenance or not yet configured polls five times as often. For
                    // example, an AgentHubPollingInterval of 60000 ms gives a 12000 ms wait. The
                    // value is read before the pass, so a change made during the pass takes effect
                    // on the next one.
                    var newInstallation = _agentWatchDogSettings.RegistrySettings.InMaintenance || !_agentWatchDogSettings.RegistrySettings.Configured;
                    var waitTimeSpan = TimeSpan.FromMilliseconds(newInstallation
                        ? _agentWatchDogSettings.RegistrySettings.AgentHubPollingInterval / 5
                        : _agentWatchDogSettings.RegistrySettings.AgentHubPollingInterval);

                    using (_trace.Transaction.Start())
                    {
                        // A configured server runs three steps in order: the reboot check, message
                        // processing, and then resolving the enabled state.
                        if (_agentWatchDogSettings.RegistrySettings.Configured)
                        {
                            // Runs before message processing on every pass. A failure here skips
                            // message processing for that pass and lands in the catches below.
                            await CheckIfPendingRestartNeeded(_trace, _agentWatchDogSettings, _windowsUpdatesManager, _serviceClientFactory, cancellationToken).ConfigureAwait(false);

                            await _messageService.ProcessMessages(cancellationToken).ConfigureAwait(false);

                            // Only the Unknown state is resolved here; once Enabled or
                            // Disabled is set, this loop never changes it again.
                            if (_agentWatchDogSettings.EnabledState == AgentWatchDogEnabled.Unknown)
                            {
                                // Enabled depends only on whether the configuration reports a
                                // components version.
                                _agentWatchDogSettings.EnabledState = IsConnectorReady() ? AgentWatchDogEnabled.Enabled : AgentWatchDogEnabled.Disabled;
                            }
                        }
                        else
                        {
                            _trace.Log.Information("Edge Server new installation detected. Version is not inside the registry or is not configured.");
                            // Runs on every pass while the server is unconfigured, then waits the
                            // shortened interval.
                            _downloadManager.DeleteInstallationExes();
                        }
                    }
                    // Sits inside the try; the error catches below wait one polling interval
                    // before the retry, and only the OperationCanceledException path retries at once.
                    await Task.Delay(waitTimeSpan, cancellationToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // If the token is not cancelled, this exception came from some other source,
                    // such as a timeout. The loop then starts the next pass at once, with no
                    // delay.
                    if (cancellationToken.IsCancellationRequested)
                    {
                        _trace.Log.Information("AutoUpdateWorker: Cancelled by cancellation token.");
                        break;
                    }
                    continue;
                }
                catch (HttpResponseException httpResponseException)
                {
                    // Logs the numeric status code and reason phrase. The wait is always the full
                    // polling interval, even when the shortened interval would apply.
                    _trace.Log.Error($"AutoUpdateWorker error: {(int)httpResponseException.Response.StatusCode} {httpResponseException.Response.ReasonPhrase} {httpResponseException.StackTrace}.");
                    await WaitAfterErrorAsync(TimeSpan.FromMilliseconds(_agentWatchDogSettings.RegistrySettings.AgentHubPollingInterval), cancellationToken).ConfigureAwait(false);
                }
                catch (System.IO.IOException ioException)
                {
                    // Tries to clean the temp folder before logging, then backs off like the other
                    // errors.
                    FileSystemUtils.TryCleanTempFolder(_trace);
                    _trace.Log.Error($"AutoUpdateWorker error: IO exception occurred, message={ioException.Message} {ioException.StackTrace}");
                    await WaitAfterErrorAsync(TimeSpan.FromMilliseconds(_agentWatchDogSettings.RegistrySettings.AgentHubPollingInterval), cancellationToken).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    _trace.Log.Error($"AutoUpdateWorker error: {ex.Message} {ex.StackTrace}");
                    await WaitAfterErrorAsync(TimeSpan.FromMilliseconds(_agentWatchDogSettings.RegistrySettings.AgentHubPollingInterval), cancellationToken).ConfigureAwait(false);
                }
            }
        }

        private async Task RunKeyRotationAsync(CancellationToken cancellationToken)
        {
            // The outer try ends the loop on cancellation; a failed pass is logged and retried
            // after the polling interval.
            try
            {
                // Read once, so a later change to the interval is not seen while this loop runs.
                var pollingInterval = RegistryHelper.TrustPollingIntervalForKeyRotation;

                while (!cancellationToken.IsCancellationRequested)
                {
                    try
                    {
                        using (_trace.Transaction.Start())
                        {
                            _trace.Log.Information("Key rotation Checker: Starting new polling loop");
                            await _keyRotationManager.CheckAndRotate(cancellationToken).ConfigureAwait(false);
                            // Logged before the delay runs, as notice of the wait that follows.
                            _trace.Log.Information("Key rotation Checker: Waiting for {0} hours", pollingInterval.TotalHours);
                        }
                    }
                    catch (HttpResponseException httpResponseException)
                    {
                        _trace.Log.Error($"KeyRotationManager error: {(int)httpResponseException.Response.StatusCode} {httpResponseException.Response.ReasonPhrase}.");
                    }
                    catch (Exception ex) when (!cancellationToken.IsCancellationRequested)
                    {
                        var message = (ex is AggregateException aggregateException) ? string.Join("\r\n\t", aggregateException.InnerExceptions.Select(x => x.Message)) : ex.Message;
                        _trace.Log.Error("Key rotation polling for EdgeServer id {0} failed: {1}", _agentWatchDogSettings.RegistrySettings.EdgeServerId, message);
                    }
                    // Outside the inner try, so cancellation during the wait goes to the outer
                    // catch and ends the loop. Failed and successful passes wait the same
                    // interval.
                    await Task.Delay(pollingInterval, cancellationToken).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
                _trace.Log.Information("KeyRotationManager: Cancelled by cancellation token.");
            }
            catch (HttpResponseException httpResponseException)
            {
                _trace.Log.Error($"KeyRotationManager error: {(int)httpResponseException.Response.StatusCode} {httpResponseException.Response.ReasonPhrase}.");
            }
            catch (Exception ex)
            {
                var message = (ex is AggregateException aggregateException) ? string.Join("\r\n\t", aggregateException.InnerExceptions.Select(x => x.Message)) : ex.Message;
                _trace.Log.Error("Key rotation polling for EdgeServer id {0} failed: {1}", _agentWatchDogSettings.RegistrySettings.EdgeServerId, message);
            }
        }

        private async Task RunPingMessageAsync(CancellationToken cancellationToken)
        {
            // Fixed values: one broadcast per hour, and each broadcast waits at most one minute
            // for replies.
            var pollingInterval = TimeSpan.FromHours(1);
            var pollingTimeout = TimeSpan.FromMinutes(1);

            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    using (_trace.Transaction.Start())
                    {
                        // Errors from the broadcast or from parsing the replies are caught inside
                        // the transaction, so the hourly delay still runs and the ping is retried
                        // an hour later.
                        try
                        {
                            var pingMessage = new AgentMessage
                            {
                                Type = AgentMessageType.Ping.ToString(),
                            };
                            // Each reply's payload is parsed as a PingMessage.
                            var response = await _providerMessaging.Broadcast(pingMessage, pollingTimeout, cancellationToken).ConfigureAwait(false);
                            foreach (var message in response)
                            {
                                PingMessage pingMessageResponse = JsonConvert.DeserializeObject<PingMessage>(message.AgentMessage.Payload);

                                if (!pingMessageResponse.Ping)
                                {
                                    _trace.Log.Information(string.Format("Ping: Received message from {0}:{1}", pingMessageResponse.ServiceName, pingMessageResponse.Ping));
                                }
                            }

                            _trace.Log.Information("AutoUpdateWorker Ping: Waiting for {0} hours to ping other agents", pollingInterval.Hours);
                        }
                        catch (HttpResponseException httpResponseException)
                        {
                            _trace.Log.Error(string.Format("Ping error: {0} {1}.", (int)httpResponseException.Response.StatusCode, httpResponseException.Response.ReasonPhrase));
                        }
                        catch (Exception ex)
                        {
                            var message = (ex is AggregateException aggregateException) ? string.Join("\r\n\t", aggregateException.InnerExceptions.Select(x => x.Message)) : ex.Message;
                            _trace.Log.Error("Ping for EdgeServer id {0} failed: {1}", _agentWatchDogSettings.RegistrySettings.EdgeServerId, message);
                        }
                    }
                    await Task.Delay(pollingInterval, cancellationToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        _trace.Log.Information("AutoUpdateWorker: Cancelled by cancellation token.");
                        break;
                    }
                    // As in the update loop, a cancellation that did not come from the token
                    // restarts the pass at once.
                    continue;
                }
                catch (Exception ex)
                {
                    var message = (ex is AggregateException aggregateException) ? string.Join("\r\n\t", aggregateException.InnerExceptions.Select(x => x.Message)) : ex.Message;
                    _trace.Log.Error("Ping for EdgeServer id {0} failed: {1}", _agentWatchDogSettings.RegistrySettings.EdgeServerId, message);
                }
            }
        }

        private async Task RunProxySettingCheckAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    using (_trace.Transaction.Start())
                    {
                        try
                        {
                            // The hub URI is rebuilt on every pass from the configuration, the
                            // customer name and the settings, so the reported source follows the
                            // current proxy setup.
                            Uri generatedUri = new Uri(_configuration.GenerateServiceUri(RegistryHelper.AgentHubServiceName, _agentWatchDogSettings.RegistrySettings.CustomerName, _agentWatchDogSettings));
                            // If the default proxy is not a ServiceWebProxy, the cast gives null
                            // and the source is logged as WinInet.
                            var webProxy = System.Net.WebRequest.DefaultWebProxy as ServiceWebProxy;
                            _trace.Log.Information(Properties.Resources.ProxySettingSource, webProxy?.GetProxySource(generatedUri) ?? ProxySettingSource.WinInet);
                        }
                        catch (Exception ex)
                        {
                            // Logged at Information level, and the loop still goes on to its
                            // delay.
                            _trace.Log.Information("Error in getting information from ServiceWebProxy {0}", ex.Message);
                        }
                    }
                    await Task.Delay(RegistryHelper.ProxySettingReportInterval, cancellationToken).ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // Unlike the other loops, any OperationCanceledException ends this loop, even
                    // when the token was not cancelled.
                    break;
                }
                catch (Exception ex)
                {
                    _trace.Log.Error("RunProxySettingCheck error: {0}", ex.Message);
                }
            }
        }

        private async Task RunConnectivityCheckAsync(CancellationToken cancellationToken)
        {
            while (!cancellationToken.IsCancellationRequested)
            {
                try
                {
                    // The wait comes first, so the first job is queued only one interval after
                    // start. The interval is read in seconds and re-read on every pass.
                    await Task.Delay(TimeSpan.FromSeconds(_agentWatchDogSettings.RegistrySettings.AgentWatchDogCheckInterval), cancellationToken).ConfigureAwait(false);
                    // While diagnostics are disabled, a pass does nothing but wait.
                    if (_agentWatchDogSettings.RegistrySettings.AgentWatchDogDiagnosticsCheckEnabled)
                    {
                        HealthDataTypeModel type;
                        // An unmapped data type throws ArgumentOutOfRangeException. The general
                        // catch logs it and the loop keeps waiting and retrying.
                        switch (_agentWatchDogSettings.RegistrySettings.AgentWatchDogDiagnosticsDataType)
                        {

                            case AgentFoundation.Common.Registry.AgentWatchDog.DiagnosticsDataType.All:
                                type = HealthDataTypeModel.MetricsAndConnectivity;
                                break;
                            case AgentFoundation.Common.Registry.AgentWatchDog.DiagnosticsDataType.Connectivity:
                                type = HealthDataTypeModel.Connectivity;
                                break;
                            case AgentFoundation.Common.Registry.AgentWatchDog.DiagnosticsDataType.HealthData:
                                type = HealthDataTypeModel.Metrics;
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                        // InLastMinutes takes the check interval, which the delay above reads as
                        // seconds, converted to whole minutes rounded up.
                        HealthDataRequestJob job = new HealthDataRequestJob
                        {
                            InLastMinutes = (int)Math.Ceiling(TimeSpan.FromSeconds(_agentWatchDogSettings.RegistrySettings.AgentWatchDogCheckInterval).TotalMinutes),
                            JobType = HealthDataJobType.Interval,
                            RequestId = Guid.NewGuid().ToString(),
                            HealthModel = type
                        };
                        // For example, a 90-second interval is 1.5 minutes, so the job covers the
                        // last 2 minutes. Each job gets a new GUID as its request id.
                        _healthDataService.Enqueue(job);
                    }
                }
                catch (OperationCanceledException)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        _trace.Log.Information("RunConnectivityCheckAsync: Cancelled by cancellation token.");
                        break;
                    }
                    continue;
                }
                catch (Exception ex)
                {
                    _trace.Log.Error("RunConnectivityCheckAsync error: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Swallows cancellation so the error catches in the update loop cannot throw out of the
        /// loop. The loop's while condition then ends it.
        /// </summary>
        private static async Task WaitAfterErrorAsync(TimeSpan delay, CancellationToken cancellationToken)
        {
            try
            {
                await Task.Delay(delay, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                // The loop condition sees the cancellation and ends the loop.
            }
        }

        private bool IsConnectorReady()
        {
            // True only when the components version is neither null nor empty.
            return string.IsNullOrEmpty(_configuration.EdgeServiceComponentsVersion) ? false : true;
        }

        /// <summary>
        /// Static, with its dependencies passed in, so it uses only the given settings and
        /// managers. It returns early if auto reboot is disabled, if something is being installed,
        /// if no reboot is required, or if no updates or no KB ids are found. Otherwise it asks the
        /// hub for a reboot, unless one is already queued.
        /// </summary>
        internal static async Task CheckIfPendingRestartNeeded(ILogContext logContext, IAgentWatchDogSettings settings, IWindowsUpdatesManager windowsUpdatesManager, IServiceClientFactory serviceClientFactory, CancellationToken cancellationToken)
        {
            if (settings.AutoRebootDisabled)
            {
                return;
            }
            // Goes on only when nothing at all is installing. Any other result skips the check
            // until the next pass.
            if (windowsUpdatesManager.IsWindowsUpdateRunningOrInstallingSomething() == InstallingSomethingResult.None)
            {
                if (windowsUpdatesManager.IsSystemRebootRequired())
                {
                    var windowsUpdatesWithPendingReboot = windowsUpdatesManager.GetWindowsUpdatesWithPendingReboot();
                    if (windowsUpdatesWithPendingReboot == null)
                    {
                        return;
                    }
                    // If the list is empty, or the joined ids come out empty, no root cause is
                    // reported and the method returns before contacting the hub.
                    var rootCause = string.Join(", ", windowsUpdatesWithPendingReboot.Select(u => u.KBArticleIDs));
                    if (string.IsNullOrEmpty(rootCause))
                    {
                        return;
                    }
                    logContext.Log.Information("Reboot Required Reason: " + rootCause);
                    // One client serves both the message query and the reboot post, and it is
                    // disposed after them.
                    using (var client = serviceClientFactory.CreateAgentHubClient())
                    {
                        var getMessageRequest = new GetMessagesRequest
                        {
                            EdgeServerId = settings.RegistrySettings.EdgeServerId
                        };

                        var response = await client.GetMessages(getMessageRequest, cancellationToken).ConfigureAwait(false);
                        // A null message list counts as no reboot queued; any Reboot message
                        // already queued prevents a duplicate request.
                        var isMessageAlreadyInQueue = response.EdgeServerMessages?.Any(m => m.Type == MessageType.Reboot) == true;
                        if (!isMessageAlreadyInQueue)
                        {
                            var edgeServerRebootModel = new EdgeServerRebootModel
                            {
                                EdgeServerId = settings.RegistrySettings.EdgeServerId,
                                CustomerId = settings.RegistrySettings.CustomerName
                            };

                            // CustomerId takes the registry's CustomerName value.
                            await client.RebootEdgeServer(edgeServerRebootModel, cancellationToken).ConfigureAwait(false);
                            logContext.Log.Information("Reboot Message posted");
                        }
                        else
                        {
                            logContext.Log.Information("Reboot Message already in queue");
                        }
                    }
                }
            }
        }

    }
}
