/*
 * Decides whether the machine needs a reboot and schedules one. A pending reboot is detected
 * through the privileged install client, and the restart itself is requested through a separate
 * privileged command client. The delay comes from the registry helper wrapper. When a reboot is
 * pending or forced, RestartMachineIfRequired asks for a shutdown after MachineRestartInterval
 * seconds, waits, and returns true. A non-zero result from that request returns false. When no
 * reboot is pending and force is false, nothing is scheduled.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AutoUpdater.Core.Interfaces;
using Obrotro.CloudServices.AutoUpdater.Core.Tools;

namespace Obrotro.CloudServices.AutoUpdater.Core.Updater
{
    public sealed class RestartManager : IRestartManager
    {
        private readonly ILogContext _logger;
        private readonly Obrotro.CloudServices.AgentFoundation.Common.Clients.IPrivilegedInstallOperationsCmdClient _privilegedInstallOperationsCmdClient;
        private readonly IRegistryHelperWrapper _registryHelper;
        private readonly IPrivilegedCmdClient _privilegedCmdClient;

        public RestartManager(ILogContext logger,
            Obrotro.CloudServices.AgentFoundation.Common.Clients.IPrivilegedInstallOperationsCmdClient privilegedInstallOperationsCmdClient,
            IPrivilegedCmdClient privilegedCmdClient, 
            IRegistryHelperWrapper registryHelper = null)
        {
            _logger = logger;
            _privilegedInstallOperationsCmdClient = privilegedInstallOperationsCmdClient;
            // Only the restart client is null-checked. The registry helper falls back to a new
            // RegistryHelperWrapper, and the other dependencies are kept as given.
            _privilegedCmdClient = privilegedCmdClient ?? throw new ArgumentNullException(nameof(privilegedCmdClient));
            _registryHelper = registryHelper ?? new RegistryHelperWrapper();
        }

        public async Task<bool> RestartMachineIfRequired(string message, string logMessage, CancellationToken cancellationToken, bool force = false)
        {
            // IsRestartPending is evaluated first, so the reboot query and its log run even when
            // force is true.
            if (IsRestartPending() || force)
            {
                var shutdownCommand = ShutdownCommand(message, _registryHelper.MachineRestartInterval);

                if (shutdownCommand == 0)
                {
                    _logger.Log.Information($"Restarting the machine in {Obrotro.CloudServices.AgentFoundation.Common.Registry.RegistryHelper.MachineRestartInterval} seconds for reason {logMessage}");

                    // The delay in milliseconds is the interval times 10,000. For example, an
                    // interval of 60 waits 600,000 ms, which is ten times the scheduled shutdown
                    // delay. Cancelling the token ends the wait with an OperationCanceledException
                    // instead of returning false.
                    await Task.Run(() => Task.Delay(_registryHelper.MachineRestartInterval * 1000 * 10, cancellationToken), cancellationToken).ConfigureAwait(false);
                    return true;
                }
                else
                {
                    _logger.Log.Information($"Restarting the machine command failed with exitcode {shutdownCommand}");
                    return false;
                }
            }
            else
            {
                _logger.Log.Information("Restarting the machine is not required");
                return false;
            }
        }

        /// <summary>
        /// A null message returns 1 without calling the client, and a thrown exception returns 3.
        /// Both are non-zero, so RestartMachineIfRequired treats them as failures; otherwise the
        /// client's code passes through.
        /// </summary>
        private int ShutdownCommand(string message, int secondsBeforeRestart)
        {
            if (message == null)
            {
                return 1;
            }
            try
            {
                _logger.Log.Information("In AutoUpdater ShutdownCommand called");
                return _privilegedCmdClient.RestartCommand(message, secondsBeforeRestart);
            }
            catch (Exception ex)
            {
                _logger.Log.Error("PrivilegedCmdClient RestartCommand failed: " + ex.Message);
                return 3;
            }
        }

        /// <summary>
        /// Only the install client's IsSystemRebootRequired answer is used, and the log line is
        /// written only when it is true.
        /// </summary>
        public bool IsRestartPending()
        {
            var rebootNeeded = _privilegedInstallOperationsCmdClient.IsSystemRebootRequired();
            if (rebootNeeded)
            {
                _logger.Log.Information("Reboot Required");
            }
            return rebootNeeded;
        }
    }
}
