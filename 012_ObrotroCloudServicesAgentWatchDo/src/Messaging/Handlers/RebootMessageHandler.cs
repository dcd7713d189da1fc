/*
 * Handles a reboot message by restarting the machine through the restart manager. The restart is
 * guarded by the maintenance lock and, unless safe reboot is disabled, by the restart manager's
 * safety check. The message id, time and reason are stored in the watchdog settings before the
 * restart is requested; a later call with the same id can use them to answer Succeeded without
 * restarting again. When a restart is requested, the handler waits a configured number of seconds.
 * Any path that does not return earlier ends with a warning and a Failed status.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install;
using Obrotro.CloudServices.AgentWatchDog.Messaging.Interfaces;
using Obrotro.CloudServices.AgentWatchDog.Properties;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Tools;

namespace Obrotro.CloudServices.AgentWatchDog.Messaging.Handlers
{
    internal class RebootMessageHandler : IMessageHandler
    {
        #region FIELDS

        private readonly ILogContext _logContext;
        private readonly IRestartManager _restartManager;
        private readonly IAgentWatchDogSettings _agentWatchDogSettings;
        private readonly IConfiguration _configuration;
        private readonly IConfigurationService _configurationService;

        #endregion
        #region CONSTRUCTOR
        public RebootMessageHandler(ILogContext logContext, IRestartManager restartManager, IAgentWatchDogSettings agentWatchDogSettings, IConfiguration configuration, IConfigurationService configurationService)
        {
            _logContext = logContext ?? throw new ArgumentNullException("logContext");
            _restartManager = restartManager ?? throw new ArgumentNullException("restartManager");
            _agentWatchDogSettings = agentWatchDogSettings ?? throw new ArgumentNullException("agentWatchDogSettings");
            _configuration = configuration ?? throw new ArgumentNullException("configuration");
            _configurationService = configurationService ?? throw new ArgumentNullException("configurationService");
        }

        #endregion
        #region METHODS
        public async Task<EdgeServerMessageStatus> ProcessMessage(EdgeServerMessage edgeServerMessage, CancellationToken cancellationToken)
        {
            if (edgeServerMessage == null)
            {
                throw new ArgumentNullException("edgeServerMessage");
            }

            cancellationToken.ThrowIfCancellationRequested();

            try
            {
                _logContext.Log.Information("Processing Reboot message {0}.", edgeServerMessage.Id);
                if (!_configurationService.CanGrabMaintenanceLock())
                {
                    edgeServerMessage.MessageStatus = EdgeServerMessageStatus.Failed;
                    edgeServerMessage.Information = "Cannot Reboot as connector is in forced outage mode.";
                    return EdgeServerMessageStatus.Failed;
                }

                // When SafeRebootDisabled is true, the safety check is skipped and the reboot goes
                // ahead even if the restart manager reports that restarting is unsafe.
                if (!_configuration.SafeRebootDisabled && !_restartManager.IsSafeToRestart)
                {
                    edgeServerMessage.MessageStatus = EdgeServerMessageStatus.Failed;
                    edgeServerMessage.Information = "Cannot Reboot because windows updates is running or there is an in progress installation.";
                    return EdgeServerMessageStatus.Failed;
                }

                // The cutoff is now minus BootMilliseconds. For example, with BootMilliseconds
                // 600000 the cutoff is ten minutes ago. A reboot recorded thirty minutes ago for
                // this same message id, with reason Message, passes the check and reports
                // Succeeded with no new restart; one recorded two minutes ago does not.
                DateTime currentDateTimeMinusBoot = DateTime.UtcNow - TimeSpan.FromMilliseconds(_configuration.BootMilliseconds);
                if ((_agentWatchDogSettings.RebootDateTime < currentDateTimeMinusBoot)
                    && _agentWatchDogSettings.RebootMessageId == edgeServerMessage.Id
                    && _agentWatchDogSettings.RebootReason == RebootReason.Message
                )
                {
                    return EdgeServerMessageStatus.Succeeded;
                }

                // The request is recorded before the restart call so that a repeat of this message
                // after the cutoff can match the check above.
                _agentWatchDogSettings.RebootDateTime = DateTime.UtcNow;
                _agentWatchDogSettings.RebootMessageId = edgeServerMessage.Id;
                _agentWatchDogSettings.RebootReason = RebootReason.Message;

                if (_restartManager.RestartMachineIfRequired(
                                        Resources.RestartForMaintenancePurposes,
                                        Resources.RestartForMaintenancePurposes,
                                        RegistryHelper.MachineRestartInterval,
                                        true))
                {
                    _logContext.Log.Information("Waiting {0} seconds for the reboot operation to complete.", _agentWatchDogSettings.RebootMessageTimeoutSeconds);
                    // The delay honours the token; cancelling it throws an
                    // OperationCanceledException, which the catch below rethrows.
                    await Task.Delay(TimeSpan.FromSeconds(_agentWatchDogSettings.RebootMessageTimeoutSeconds), cancellationToken).ConfigureAwait(false);
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                _logContext.Log.Critical("An unexpected exception occurred while rebooting the machine. : {0}", ex);
            }

            // Reached when the delay runs out, when RestartMachineIfRequired returns false, or
            // after a logged exception; each of these reports Failed.
            _logContext.Log.Warning("Waited {0} seconds. No reboot occurred.", _agentWatchDogSettings.RebootMessageTimeoutSeconds);
            return EdgeServerMessageStatus.Failed;
        }

        #endregion
    }
}
