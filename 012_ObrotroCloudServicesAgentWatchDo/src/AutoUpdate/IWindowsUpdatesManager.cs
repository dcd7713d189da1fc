/*
 * Read-only queries over Windows Update state: update lists filtered to installed, pending or
 * awaiting a reboot, the history log, whether an installation is currently in progress, and
 * whether the machine needs a system restart.
 */
using System.Collections.Generic;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Models.WindowsUpdates;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate
{
    public interface IWindowsUpdatesManager
    {
        IEnumerable<WindowsUpdate> GetWindowsUpdatesWithPendingReboot();
        IEnumerable<WindowsUpdate> GetInstalledWindowsUpdates();
        IEnumerable<WindowsUpdate> GetPendingWindowsUpdates();
        IEnumerable<WindowsUpdateHistoryEntry> GetWindowsUpdatesHistory();
        InstallingSomethingResult IsWindowsUpdateRunningOrInstallingSomething();
        bool IsSystemRebootRequired();
    }
}
