/*
 * Higher-level install flow over packages. Install and Uninstall are asynchronous, take the shared
 * IContext carrying retry information plus a package descriptor, and yield an UpgradeResponse; the
 * connector uninstall, bootstrapper upgrade and in-place upgrade run synchronously and give an
 * UpgradeStatus. GetMsiProducts lists MSI products, and its result matches the input
 * GetBundleInstallationStatus takes to judge a package kind's bundle state.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.WindowsInstaller.AutoUpdate;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentWatchDog.Core;
using Obrotro.CloudServices.WindowsInstaller.Bundle;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install
{
    public interface IPackageInstallationOrchestrator
    {
        Task<UpgradeResponse> Install(IContext context, string installerLocation, PackageDescriptor descriptor, CancellationToken cancellationToken);
        Task<UpgradeResponse> Uninstall(IContext context, PackageDescriptor descriptor, CancellationToken cancellationToken);
        UpgradeStatus UninstallConnector();
        UpgradeStatus BootstrapperUpgrade(string bootstrapperInstallerFullPath, string backupBootstrapperInstallerFullPath, string logQueueConnectionString, string logQueueName, bool disableVersionCompare);
        UpgradeStatus InPlaceUpgrade(string installerPath, CancellationToken cancellationToken);
        BundleInstallationStatus GetBundleInstallationStatus(PackageKind packageKind, IEnumerable<MsiProduct> installedMsis);
        IList<MsiProduct> GetMsiProducts();
    }
}
