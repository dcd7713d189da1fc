/*
 * Declares the bootstrapper installation contract: installing and uninstalling from an installer
 * location run asynchronously and return an UpgradeResponse, while upgrade need, service state and
 * uninstall by bundle code are checked synchronously.
 */
using System.Threading.Tasks;

using Obrotro.CloudServices.WindowsInstaller.AutoUpdate;
using Obrotro.CloudServices.WindowsInstaller.Settings;

namespace Obrotro.CloudServices.AutoUpdater.Core.Interfaces
{
    public interface IBootstrapperInstallationManager
    {
        Task<UpgradeResponse> UninstallBootstrapper(string installerLocation);

        Task<UpgradeResponse> InstallBootstrapper(string installerLocation);

        bool VerifyAllServicesRunning();

        bool NeedsUpgrade(IWindowsInstallerSettings settings, string installerLocation);

        int RunUninstallCommand(string bundleCode);
    }
}
