/*
 * Runs one polling round against the hub. The Polling strategy builds a request, the request is
 * posted, and the HTTP result is classified into a messaging event; a strategy for that event then
 * handles the response and sends a follow-up request. The event drives shared settings: it clears
 * a pending delete timestamp, toggles the in-maintenance and immediate-upgrade registry flags, and
 * moves the enabled state between Enabled and Disabled while starting or stopping maintenance
 * through the maintenance handler. ExecuteRequest also stores hub-supplied feature flags and
 * service address formats, and asks the hub to reboot the edge server when a format changes. A
 * Disconnected classification ends the round before any of this state is touched.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.ActiveDirectory;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install;
using Obrotro.CloudServices.AgentWatchDog.Factories;
using Obrotro.CloudServices.AgentWatchDog.Messaging.Factories;
using Obrotro.CloudServices.AgentWatchDog.Messaging.Interfaces;
using Obrotro.CloudServices.AgentWatchDog.Messaging.StateStrategies;
using Obrotro.CloudServices.AgentWatchDog.ProviderMessaging.Handlers;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Tools;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;

namespace Obrotro.CloudServices.AgentWatchDog.Messaging
{
    /// <summary>
    /// Manages a messaging request.
    /// </summary>
    internal sealed class MessageService : IMessageService
    {
        /// <summary>
        /// The log context
        /// </summary>
        private readonly ILogContext _logContext;

        /// <summary>
        /// ServiceClient Factory service client factory
        /// </summary>
        private readonly IServiceClientFactory _serviceClientFactory;

        /// <summary>
        /// The _strategy factory
        /// </summary>
        private readonly IStrategyFactory _strategyFactory;

        /// <summary>
        /// Broadcasts start and stop maintenance to the local agents; it is used when the enabled
        /// state moves between Enabled and Disabled.
        /// </summary>
        private readonly IMaintenanceHandler _maintenanceHandler;

        /// <summary>
        /// The settings
        /// </summary>
        private readonly IAgentWatchDogSettings _settings;

        /// <summary>
        /// The configuration service
        /// </summary>
        private readonly IConfigurationService _configurationService;


        /// <summary>
        /// Initializes a new instance of the <see cref="MessageService" /> class.
        /// </summary>
        /// <param name="logContext">The log context.</param>
        /// <param name="messageHandlerFactory">The message handler factory.</param>
        /// <param name="serviceClientFactory">Basic Http Service Client factory</param>
        /// <param name="settings">The settings.</param>
        /// <param name="bundleInstallationManager">The bundle installation manager.</param>
        /// <param name="maintenanceHandler">The maintenance handler.</param>
        /// <param name="configuration"></param>
        /// <param name="configurationService"></param>
        /// <param name="sid">Windows SID for the machine.</param>
        /// <exception cref="System.ArgumentNullException">logContext or messageHandlerFactory or serviceClientFactory or bundleInstallationManager or configuration is null.</exception>
        /// <exception cref="System.ArgumentException">maintenanceHandler or settings is null.</exception>
        public MessageService(
            ILogContext logContext,
            IMessageHandlerFactory messageHandlerFactory,
            IServiceClientFactory serviceClientFactory,
            IAgentWatchDogSettings settings,
            IPackageInstallationOrchestrator bundleInstallationManager,
            IMaintenanceHandler maintenanceHandler,
            IConfiguration configuration,
            IConfigurationService configurationService,
            string sid = null)
        {
            this._logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            this._serviceClientFactory = serviceClientFactory ?? throw new ArgumentNullException(nameof(serviceClientFactory));
            this._maintenanceHandler = maintenanceHandler ?? throw new ArgumentException(nameof(maintenanceHandler));
            // The strategy factory is built here rather than injected, so every strategy shares
            // this service's dependencies. When no sid is passed, the machine's Windows SID from
            // ActiveDirectoryHelper is used.
            this._strategyFactory = new StrategyFactory(logContext, messageHandlerFactory ?? throw new ArgumentNullException(nameof(messageHandlerFactory)), settings ?? throw new ArgumentException(nameof(settings)), bundleInstallationManager ?? throw new ArgumentNullException(nameof(bundleInstallationManager)), configuration ?? throw new ArgumentNullException(nameof(configuration)), sid ?? ActiveDirectoryHelper.GetWindowsSid(), configurationService);
            this._settings = settings;
            this._configurationService = configurationService;
        }

        /// <summary>
        /// Send a message request to AgentHub and modify the local state according to the response.
        /// </summary>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task to wait on.</returns>
        public async Task ProcessMessages(CancellationToken cancellationToken)
        {
            // A fresh polling request is built every round; a null result still leads to a post,
            // with a null request.
            var pollingMessage = await this._strategyFactory.CreateStateStrategy(MessagingEvent.Polling).BuildRequest().ConfigureAwait(false);
            // ExecuteRequest returns null on unexpected failures, and ToMessagingEvent maps null
            // to Disconnected.
            var messageResponse = await this.ExecuteRequest(pollingMessage?.EdgeServerMessageRequest, cancellationToken).ConfigureAwait(false);

            // For example, a 200 with a message type and the maintenance lock available gives
            // MessageReceived, a 404 gives Deleted, and a null response or a 500 gives
            // Disconnected.
            var currentMessagingEvent = this.ToMessagingEvent(messageResponse);
            // disconnected state is a special state, we should not move to any other state till we can get out of here.
            if (currentMessagingEvent == MessagingEvent.Disconnected)
            {
                // Returning here leaves DeleteReceived, the maintenance flags and the enabled
                // state untouched, so an outage neither cancels a pending uninstall countdown nor
                // ends maintenance.
                this._logContext.Log.Information("Cannot connect to AgentHub.");
                return;
            }

            // Any reachable answer other than Deleted cancels a pending delete, so the uninstall
            // countdown starts again from zero the next time Deleted is seen.
            if (currentMessagingEvent != MessagingEvent.Deleted && this._settings.DeleteReceived != null)
            {
                this._settings.DeleteReceived = null;
                this._logContext.Log.Information($"Received message {currentMessagingEvent} cancelling delete.");
            }

            // Only MessageReceived and NoMessage change the registry flags here; Deleted leaves
            // them as they are.
            UpdateInMaintenanceBasedOnMessageReceived(currentMessagingEvent);

            // The move from Enabled to Disabled happens only on the first MessageReceived; later
            // rounds that find the state already Disabled skip the maintenance wait.
            if (this._settings.EnabledState == AgentWatchDogEnabled.Enabled && currentMessagingEvent == MessagingEvent.MessageReceived)
            {
                this._logContext.Log.Information($"_settings.EnabledState={this._settings.EnabledState}, {nameof(currentMessagingEvent)}={currentMessagingEvent}.");

                // Disabled is stored before waiting, so if the wait is cancelled and throws, the
                // state already records that maintenance began.
                this._settings.EnabledState = AgentWatchDogEnabled.Disabled;
                await this.WaitMaintenance(cancellationToken).ConfigureAwait(false);
            }

            // For MessageReceived or Deleted, the matching strategy handles the first response and
            // builds a reply. The answer to that reply is classified again, and that second event,
            // not the first, drives the NoMessage check below.
            if (currentMessagingEvent != MessagingEvent.NoMessage)
            {
                this._logContext.Log.Information($"{nameof(currentMessagingEvent)}={currentMessagingEvent}.");
                // Instantiate the state strategy
                var strategy = this._strategyFactory.CreateStateStrategy(currentMessagingEvent);

                // Handle the response according to the strategy
                await strategy.HandleResponse(messageResponse, cancellationToken).ConfigureAwait(false);

                // Create the request from the state strategy
                var responseMessage = await strategy.BuildRequest().ConfigureAwait(false);

                // Send and receive the request and response.
                var secondaryResponse = await this.ExecuteRequest(responseMessage?.EdgeServerMessageRequest, cancellationToken).ConfigureAwait(false);
                // For example, if the answer to the strategy's reply carries no message type, the
                // event becomes NoMessage and maintenance is stopped in this same round.
                currentMessagingEvent = this.ToMessagingEvent(secondaryResponse);
            }

            if (currentMessagingEvent == MessagingEvent.NoMessage)
            {
                // Maintenance is stopped only when leaving a non-Enabled state, so NoMessage
                // rounds while already Enabled broadcast nothing.
                if (this._settings.EnabledState != AgentWatchDogEnabled.Enabled)
                {
                    this._logContext.Log.Information($"_settings.EnabledState={this._settings.EnabledState}, {nameof(currentMessagingEvent)}={currentMessagingEvent}.");

                    // The handler logs its own failures and cancellation instead of throwing, so
                    // Enabled is set on the next line even when the stop broadcast fails.
                    await this._maintenanceHandler.StopMaintenanceAsync(cancellationToken).ConfigureAwait(false);
                    this._settings.EnabledState = AgentWatchDogEnabled.Enabled;
                }
            }
            
        }

        /// <summary>
        /// Executes the request.
        /// </summary>
        /// <param name="messageRequest">The request.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The task to wait on.</returns>
        private async Task<MessageResponse> ExecuteRequest(Obrotro.CloudServices.AgentHub.ApiClient.Messaging.EdgeServerMessageRequest messageRequest, CancellationToken cancellationToken)
        {
            // Checked before any client is created, so a round cancelled at this point sends
            // nothing.
            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                // A new client is created and disposed for each request; the reboot call below
                // reuses it.
                using (var agentHubClient = this._serviceClientFactory.CreateAgentHubClient())
                {
                    var response = await agentHubClient.PostEdgeServersMessagesAsync(messageRequest, cancellationToken).ConfigureAwait(false);
                    // Rewritten on every successful post, so the flag turns off as soon as the
                    // hub's feature list is null or no longer contains that entry.
                    _settings.RegistrySettings.EnableGlobalMessagingUrl = response.ActiveFeatures != null && response.ActiveFeatures.Contains("enableglobalmessagingurl");

                    // In branch-integration mode, a changed format is stored in the
                    // branch-integration setting, and the method returns right after the reboot,
                    // so the regular format is not compared in that case.
                    if (BranchIntegrationUtils.UseBranchIntegrationFormat(RegistryHelper.AgentHubServiceName, _settings))
                    {
                        // The comparison ignores case, so a format that differs only in letter
                        // case causes neither an update nor a reboot.
                        if (!string.IsNullOrWhiteSpace(response?.ServiceAddressFormat) && !string.Equals(response.ServiceAddressFormat, this._settings.RegistrySettings.BranchIntegrationServiceAddressFormat, StringComparison.OrdinalIgnoreCase)) 
                        {
                            // Update if service address format has changed
                            this._settings.RegistrySettings.BranchIntegrationServiceAddressFormat = response.ServiceAddressFormat;
                            
                            // Call reboot edge server API to avoid soft connect due to address format change.
                            await agentHubClient.RebootEdgeServer(new EdgeServerRebootModel { EdgeServerId = this._settings.RegistrySettings.EdgeServerId, CustomerId = this._settings.RegistrySettings.CustomerName}, cancellationToken).ConfigureAwait(false);
                            // The reboot call's outcome is not inspected; the original polling
                            // response is returned with OK.
                            return new MessageResponse { EdgeServerMessageResponse = response, HttpStatusCode = HttpStatusCode.OK };
                        }
                    }

                    // Also reached in branch-integration mode when the branch format is unchanged,
                    // so the regular format can still be updated there.
                    if (!string.IsNullOrWhiteSpace(response?.ServiceAddressFormat) && !string.Equals(response.ServiceAddressFormat, this._settings.RegistrySettings.ServiceAddressFormat, StringComparison.OrdinalIgnoreCase))
                    {
                        // Update if service address format has changed
                        this._settings.RegistrySettings.ServiceAddressFormat = response.ServiceAddressFormat;
                        
                        // Call reboot edge server API to avoid soft connect due to address format change.
                        await agentHubClient.RebootEdgeServer(new EdgeServerRebootModel { EdgeServerId = this._settings.RegistrySettings.EdgeServerId, CustomerId = this._settings.RegistrySettings.CustomerName}, cancellationToken).ConfigureAwait(false);
                    }
                    // Every successful post is reported as OK, and classification then depends
                    // only on whether a message type is present.
                    return new MessageResponse { EdgeServerMessageResponse = response, HttpStatusCode = HttpStatusCode.OK };
                }
            }
            catch (OperationCanceledException)
            {
                // Rethrown so cancellation stops the whole round instead of being reported as
                // Disconnected.
                throw;
            }
            catch (HttpResponseException ex)
            {
                // The error body is read only for logging.
                var responseContent = ex.Response?.Content?.ReadAsStringAsync().Result;
                this._logContext.Log.Error("Encountered an unexpected exception while posting the current status to AgentHub. : {0}", responseContent);
                // HTTP errors keep their status code so that 401, 403 and 404 can map to Deleted.
                // An exception without a response gives a null code, which classifies as
                // Disconnected.
                return new MessageResponse { HttpStatusCode = ex.Response?.StatusCode };
            }
            catch (Exception ex)
            {
                this._logContext.Log.Error("Encountered an unexpected exception while posting the current status to AgentHub. : {0}", ex);
                // Null stands for any other failure, and callers treat it as Disconnected.
                return null;
            }
        }

        /// <summary>
        /// Converts to the messaging event.
        /// </summary>
        /// <param name="messageResponse">The message response.</param>
        /// <returns>The messaging event.</returns>
        private MessagingEvent ToMessagingEvent(MessageResponse messageResponse)
        {
            // The pattern match unwraps the nullable status; a null response or a null status
            // falls through to Disconnected.
            if (messageResponse?.HttpStatusCode is HttpStatusCode httpStatusCode)
            {
                switch (httpStatusCode)
                {
                    case HttpStatusCode.OK:
                        {
                            // A message type alone is not enough. If the maintenance lock cannot
                            // be taken, the answer counts as NoMessage, which clears the
                            // maintenance flags and can re-enable the watchdog.
                            if (messageResponse.EdgeServerMessageResponse.Type.HasValue && _configurationService.CanGrabMaintenanceLock())
                            {
                                return MessagingEvent.MessageReceived;
                            }

                            return MessagingEvent.NoMessage;
                        }

                    // Forbidden, NotFound and Unauthorized are all treated as the edge server
                    // having been deleted, which drives the uninstall countdown in the Deleted
                    // strategy.
                    case HttpStatusCode.Forbidden:
                    case HttpStatusCode.NotFound:
                    case HttpStatusCode.Unauthorized:
                        {
                            return MessagingEvent.Deleted;
                        }
                }
            }

            // Any other status, for example 500 or 429, counts as Disconnected.
            return MessagingEvent.Disconnected;
        }

        private async Task WaitMaintenance(CancellationToken cancellationToken)
        {
            // StartMaintenanceAsync also returns false after a failure or cancellation, so those
            // cases take the wait path too.
            var maintenenceCompleted = await _maintenanceHandler.StartMaintenanceAsync(cancellationToken).ConfigureAwait(false);
            this._logContext.Log.Information($"Received condition to wait for maintenance: {maintenenceCompleted}.");
            if (!maintenenceCompleted)
            {
                // MaxMaintenanceWaitTimeMinutes is read as minutes, so 30 gives a 30-minute delay.
                // A cancel during the delay throws OperationCanceledException out of the round.
                await Task.Delay(TimeSpan.FromMinutes(this._settings.MaxMaintenanceWaitTimeMinutes), cancellationToken).ConfigureAwait(false);
            }
        }

            
        /// <summary>
        /// Updates the in maintenance and immediate upgrade based on the new message received.
        /// </summary>
        /// <param name="currentMessagingEvent">Current messaging event.</param>
        private void UpdateInMaintenanceBasedOnMessageReceived(MessagingEvent currentMessagingEvent)
        {
            // Deleted and Disconnected fall through without changing either flag.
            switch (currentMessagingEvent)
            {
                case MessagingEvent.MessageReceived:
                    if (!this._settings.RegistrySettings.InMaintenance)
                    {
                        this._settings.RegistrySettings.InMaintenance = true;
                    }

                    break;

                case MessagingEvent.NoMessage:
                    if (this._settings.RegistrySettings.InMaintenance)
                    {
                        this._settings.RegistrySettings.InMaintenance = false;
                        // ImmediateUpgrade is cleared only on the transition out of maintenance,
                        // not on every NoMessage round.
                        this._settings.RegistrySettings.ImmediateUpgrade = false;
                    }

                    break;
            }
        }
    }
}
