/*
 * Queries Windows Update information through the privileged command client. The three list methods
 * differ only in the search criteria they hand to one private helper. Every call runs through
 * WcfRetry.Do with the configured retries and base delays. Failures are logged and turned into an
 * empty array, InstallingSomethingResult.Error or false instead of being thrown.
 */
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Tools;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate
{
    internal sealed class WindowsUpdatesManager : IWindowsUpdatesManager
    {
        private readonly ILogContext _logContext;
        private readonly IPrivilegedCmdClient _privilegedCmdClient;
        private readonly IConfiguration _configuration;

        public WindowsUpdatesManager(
            ILogContext logContext,
            IPrivilegedCmdClient privilegedCmdClient,
            IConfiguration configuration)
        {
            // Null dependencies fail here at construction instead of on the first query.
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            _privilegedCmdClient = privilegedCmdClient ?? throw new ArgumentNullException(nameof(privilegedCmdClient));
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
        }

        public IEnumerable<AgentFoundation.Common.Models.WindowsUpdates.WindowsUpdate> GetWindowsUpdatesWithPendingReboot()
        {
            // Selects updates that need a reboot, with no filter on installed or hidden state.
            return GetWindowsUpdates("RebootRequired=1");
        }

        public IEnumerable<AgentFoundation.Common.Models.WindowsUpdates.WindowsUpdate> GetInstalledWindowsUpdates()
        {
            // Installed updates, excluding hidden ones.
            return GetWindowsUpdates("IsInstalled=1 and IsHidden=0");
        }

        public IEnumerable<AgentFoundation.Common.Models.WindowsUpdates.WindowsUpdate> GetPendingWindowsUpdates()
        {
            // Not installed, not hidden and not waiting on a reboot. An update that needs a reboot
            // is listed only by GetWindowsUpdatesWithPendingReboot.
            return GetWindowsUpdates("IsInstalled=0 and IsHidden=0 and RebootRequired=0");
        }

        /// <summary>
        /// The criteria string is logged and passed to the client unchanged.
        /// </summary>
        private IEnumerable<AgentFoundation.Common.Models.WindowsUpdates.WindowsUpdate> GetWindowsUpdates(string criteria)
        {
            _logContext.Log.Information($"WindowsUpdatesManager.GetWindowsUpdates({criteria})");
            try
            {
                return WcfRetry.Do(
                    () => _privilegedCmdClient.GetWindowsUpdates(criteria),
                    _configuration.WcfRetries,
                    _configuration.WcfBaseDelaysInSecs
                    );
            }
            catch (Exception exception)
            {
                _logContext.Log.Error($"WindowsUpdatesManager.GetWindowsUpdates RPC failed: {exception.Message}");
                // An empty array on failure means a caller cannot tell a failed query from no
                // matching updates.
                return new AgentFoundation.Common.Models.WindowsUpdates.WindowsUpdate[0];
            }
        }

        public IEnumerable<AgentFoundation.Common.Models.WindowsUpdates.WindowsUpdateHistoryEntry> GetWindowsUpdatesHistory()
        {
            _logContext.Log.Information("WindowsUpdatesManager.GetWindowsUpdatesHistory()");
            try
            {
                return WcfRetry.Do(
                    () => _privilegedCmdClient.GetWindowsUpdatesHistory(),
                    _configuration.WcfRetries,
                    _configuration.WcfBaseDelaysInSecs
                    );
            }
            catch (Exception exception)
            {
                _logContext.Log.Error($"WindowsUpdatesManager.GetWindowsUpdatesHistory RPC failed: {exception.Message}");
                // As with the update lists, a failed query and an empty history both come back as
                // an empty array.
                return new AgentFoundation.Common.Models.WindowsUpdates.WindowsUpdateHistoryEntry[0];
            }
        }

        public AgentFoundation.Common.Models.InstallingSomethingResult IsWindowsUpdateRunningOrInstallingSomething()
        {
            _logContext.Log.Information("WindowsUpdatesManager.IsWindowsUpdateRunningOrInstallingSomething()");
            try
            {
                return WcfRetry.Do(
                    () => _privilegedCmdClient.IsWindowsUpdateRunningOrInstallingSomething(),
                    _configuration.WcfRetries,
                    _configuration.WcfBaseDelaysInSecs
                );
            }
            catch (Exception exception)
            {
                _logContext.Log.Error($"WindowsUpdatesManager.IsWindowsUpdateRunningOrInstallingSomething failed: {exception.Message}");
                // Failure maps to Error rather than a yes or no, so callers can tell "could not
                // ask" apart from "idle".
                return AgentFoundation.Common.Models.InstallingSomethingResult.Error;
            }
        }

        /// <summary>
        /// Returns false on failure, so a failed call reads the same as no reboot needed, unlike
        /// IsWindowsUpdateRunningOrInstallingSomething, which returns Error.
        /// </summary>
        public bool IsSystemRebootRequired()
        {
            try
            {
                return WcfRetry.Do(
                    () => _privilegedCmdClient.IsSystemRebootRequired(),
                    _configuration.WcfRetries,
                    _configuration.WcfBaseDelaysInSecs
                    );
            }
            catch (Exception exception)
            {
                _logContext.Log.Error($"WindowsUpdatesManager.IsSystemRebootRequired RPC failed: {exception.Message}");
                return false;
            }
        }
    }
}
