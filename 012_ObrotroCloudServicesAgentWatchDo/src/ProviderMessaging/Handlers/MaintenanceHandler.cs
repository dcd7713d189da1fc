/*
 * Broadcasts start-maintenance and stop-maintenance messages to the local agents through provider
 * messaging, and turns the agents' replies to a start request into a single yes or no. Both calls
 * use the same five-minute broadcast timeout and log cancellation or failure instead of throwing.
 * StartMaintenanceAsync reads each reply through ConvertStartUpgradeResult, while
 * StopMaintenanceAsync discards the replies.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Newtonsoft.Json;

namespace Obrotro.CloudServices.AgentWatchDog.ProviderMessaging.Handlers
{
    /// <summary>
    /// This implements maintenance for watchdog
    /// </summary>
    internal sealed class MaintenanceHandler : IMaintenanceHandler
    {
        private readonly ILogContext _logContext;
        private readonly IProviderMessaging _providerMessaging;
        private readonly IAgentWatchDogSettings _settings;
        /// <summary>
        /// Despite its name, this timeout is used for both the start and the stop broadcasts.
        /// </summary>
        private readonly TimeSpan _startUpgradeTimeout = TimeSpan.FromMinutes(5);

        public MaintenanceHandler(ILogContext logContext, IProviderMessaging providerMessaging,
            IAgentWatchDogSettings settings)
        {
            _logContext = logContext;
            _providerMessaging = providerMessaging;
            _settings = settings;
        }

        /// <summary>
        /// Start Maintenance - Implements the StartUpgrade functionality of WD
        /// Sends a message to the Agents present to check for maintenance and returns the result of the 
        /// method
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task<bool> StartMaintenanceAsync(CancellationToken cancellationToken)
        {
            try
            {
                _logContext.Log.Information("Starting Maintenance check");

                var agentMessage = new AgentMessage
                {
                    Type = AgentMessageType.StartMaintenance.ToString()
                };

                // Replies with a null or empty payload are dropped before parsing, so an agent
                // that answers without a payload casts no vote.
                var responses = (await _providerMessaging.Broadcast(agentMessage, _startUpgradeTimeout, cancellationToken)
                    .ConfigureAwait(false)).Where(m=>!string.IsNullOrEmpty(m.AgentMessage.Payload))
                    .Select(message => ConvertStartUpgradeResult(message.AgentMessage.Payload)).ToList();

                // For example, no replies gives true, replies true and true give true, and true
                // and false give false. An unreadable payload counts as true.
                return !responses.Any() || responses.All(m=>m);
            }
            catch(OperationCanceledException)
            {
                // Cancellation ends with false instead of throwing, so the caller takes its wait
                // path.
                _logContext.Log.Information("Start Maintenance check: Cancelled by cancellation token.");
            }
            catch (Exception ex)
            {
                // The messages inside an AggregateException are joined with a newline and a tab,
                // so each inner failure is logged on its own indented line.
                var aggregateException = ex as AggregateException;
                var exceptionMessage = aggregateException == null
                    ? ex.Message
                    : string.Join("\r\n\t", aggregateException.InnerExceptions.Select(x => x.Message));

                _logContext.Log.Error("Start Maintenance check: Check for EdgeServer id {0} failed: {1}", _settings.RegistrySettings.EdgeServerId, exceptionMessage);
            }

            // Reached only after cancellation or a failure.
            return false;
        }

        /// <summary>
        /// Stop maintenance - Send a stop maintenance message and takes no action.
        /// Clients are expected to start/stop based on their own logic after
        /// receiving the StopMaintenance message
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        public async Task StopMaintenanceAsync(CancellationToken cancellationToken)
        {
            try
            {
                _logContext.Log.Information("Stopping Maintenance check");

                var agentMessage = new AgentMessage
                {
                    Type = AgentMessageType.StopMaintenance.ToString()
                };

                // Replies are discarded; agents decide for themselves what to do on stop.
                await _providerMessaging.Broadcast(agentMessage, _startUpgradeTimeout, cancellationToken).ConfigureAwait(false);
            }
            catch (OperationCanceledException)
            {
                _logContext.Log.Information("Stop Maintenance check: Cancelled by cancellation token.");
            }
            catch (Exception ex)
            {
                var aggregateException = ex as AggregateException;
                var exceptionMessage = aggregateException == null
                    ? ex.Message
                    : string.Join("\r\n\t", aggregateException.InnerExceptions.Select(x => x.Message));

                _logContext.Log.Error("Stop Maintenance check: Check for EdgeServer id {0} failed: {1}", _settings.RegistrySettings.EdgeServerId, exceptionMessage);
            }
        }

        /// <summary>
        /// A payload that fails to parse yields true and is logged with its raw text, so a
        /// malformed reply does not hold maintenance back.
        /// </summary>
        private bool ConvertStartUpgradeResult(string payLoad)
        {
            try
            {
                var agentMessage = JsonConvert.DeserializeObject<StartMaintenanceMessage>(payLoad);

                _logContext.Log.Information($"Received Start Upgrade Result from {agentMessage.ServiceName} for {agentMessage.Completed}");

                return agentMessage.Completed;
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("Error deserializing the result from the agent: Input payload : " + payLoad + ", Exception " + ex.Message);
                return true;
            }
        }
    }
}
