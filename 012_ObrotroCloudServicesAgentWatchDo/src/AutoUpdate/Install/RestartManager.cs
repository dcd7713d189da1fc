/*
 * Decides whether to restart the machine and issues the restart through the privileged command
 * client. RestartMachineIfRequired checks the Windows Update manager for a pending reboot unless
 * forced. It then calls ShutdownCommand, which wraps the remote restart call in WcfRetry and turns
 * failures into non-zero codes. Only exit code 0 counts as a started restart. IsSafeToRestart is a
 * separate check on whether updates are running.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.Common.Tools;
using Obrotro.CloudServices.AgentWatchDog.Properties;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.WindowsInstaller.AutoUpdate.Install;
using System;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install
{
    internal sealed class RestartManager : IRestartManager
    {
        private readonly ILogContext _logger;
        private readonly IWindowsUpdatesManager _windowsUpdatesManager;
        private readonly IPrivilegedCmdClient _privilegedCmdClient;
        private readonly IConfiguration _configuration;


        public RestartManager(IWindowsUpdatesManager windowsUpdatesManager, ILogContext logger, IPrivilegedCmdClient privilegedCmdClient, IConfiguration configuration)
        {
            _logger = logger;
            _windowsUpdatesManager = windowsUpdatesManager;
            _privilegedCmdClient = privilegedCmdClient;
            _configuration = configuration;
        }

        public bool RestartMachineIfRequired(string message, string logMessage, int secondsBeforeRestart, bool force = false)
        {
            // force skips the pending check, so the command runs even when no reboot is reported
            // as required.
            if (IsRestartPending() || force)
            {
                int exitCode = ShutdownCommand(message, secondsBeforeRestart);

                // Any non-zero code, including 1 and 3 from ShutdownCommand, logs the failure and
                // returns false.
                if (exitCode == 0)
                {
                    _logger.Log.Information($"Restarting the machine in {secondsBeforeRestart} seconds for reason {logMessage}");
                    return true;
                }

                _logger.Log.Information($"Restarting the machine command failed with exit code {exitCode}");
                return false;
            }

            _logger.Log.Information("Restarting the machine is not required");
            return false;
        }

        /// <summary>
        /// True only when the updates manager reports None; any other result gives false.
        /// </summary>
        public bool IsSafeToRestart => _windowsUpdatesManager.IsWindowsUpdateRunningOrInstallingSomething() == InstallingSomethingResult.None;

        private int ShutdownCommand(string message, int secondsBeforeRestart)
        {
            _logger.Log.Information("In watch dog ShutdownCommand called");
            // A null message returns 1 without calling the client.
            if (message == null)
            {
                return 1;
            }
            try
            {
                return WcfRetry.Do(() => _privilegedCmdClient.RestartCommand(message, secondsBeforeRestart), _configuration.WcfRetries, _configuration.WcfBaseDelaysInSecs);
            }
            catch (Exception ex)
            {
                _logger.Log.Error("PrivilegedCmdClient RestartCommand failed: " + ex.Message);
                // An exception left after WcfRetry gives 3, so the log tells a failed call apart
                // from a null message, which gives 1.
                return 3;
            }
        }

        private bool IsRestartPending()
        {
            bool pendingReboot = _windowsUpdatesManager.IsSystemRebootRequired();
            if (pendingReboot)
            {
                _logger.Log.Information("Reboot Required");
            }
            return pendingReboot;
        }

    }
}
