/*
 * Low-level installer actions: run install or uninstall commands for a product by package type,
 * stop named processes, launch an in-place or bootstrapper upgrade, and remove the auto-updater
 * schedule. KillProcesses and UnscheduleAutoUpdater return a bool, the rest an int.
 */
using System.Collections.Generic;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install
{
    public interface IInstallationManager
    {
        int RunInstallCommand(string productName, string path, PackageType packageType);
        int RunUninstallCommand(string productName, string upgradeCode, PackageType packageType);
        bool KillProcesses(List<string> processesToKill);
        int InPlaceUpgrade(string fileName);
        int BootStrapperUpgrade(string bootstrapperInstallerFullPath, string backupBootstrapperInstallerFullPath, string logQueueConnectionString, string logQueueName, bool disableVersionCompare);
        bool UnscheduleAutoUpdater();
    }
}
