/*
 * Decides whether the installed MSI with a package's upgrade code needs an upgrade, then replaces
 * it by uninstalling and reinstalling through the installation orchestrator. Create matches the
 * descriptor's upgrade code against the installed MSIs and compares that product's version to the
 * expected version, storing the outcome in IsUpgradeRequired. InstallAsync later reads that flag
 * together with the inherited FileDownloadEntity, refreshes the descriptor's process models, and
 * then calls Uninstall before Install on the orchestrator.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download;
using Obrotro.CloudServices.AgentWatchDog.Factories;
using Obrotro.CloudServices.AgentWatchDog.LocalConfiguration;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.WindowsInstaller.AutoUpdate;
using Obrotro.CloudServices.WindowsInstaller.Tools;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate
{
    internal class EdgeServiceProviderEntity : AutoUpdateEntity
    {
        public static AutoUpdateEntity Create(PackageDescriptor descriptor, IDownloadManager downloadManager, IPackageInstallationOrchestrator bundleInstallationManager, IRegistryConfiguration registryConfiguration, IConfiguration configuration, IList<MsiProduct> installedMsis)
        {
            // Guid.Parse throws a FormatException if the descriptor's upgrade code is not a valid
            // GUID.
            var installedMsi = installedMsis.FirstOrDefault(m => m.UpgradeCode == System.Guid.Parse(descriptor.UpgradeCode));

            var installedMsiVersion = installedMsi != null && !string.IsNullOrWhiteSpace(installedMsi.ProductVersion) ? installedMsi.ProductVersion : "0.0.0.1";

            return new EdgeServiceProviderEntity()
            {
                IsUpgradeRequired = VersionComparison.Compare(installedMsiVersion, descriptor.ExpectedVersion, VersionComparisonMode.Full, (a, b) => a < b),
                DownloadManager = downloadManager,
                Orchestrator = bundleInstallationManager,
                Descriptor = descriptor,
                RegistryConfiguration = registryConfiguration,
                Configuration = configuration
            };
        }

        public override async Task<UpgradeResponse> InstallAsync(Core.IContext context, AgentFoundation.Common.Logging.ILogContext logger, IServiceClientFactory serviceClientFactory, IAgentWatchDogSettings agentWatchDogSettings, CancellationToken cancellationToken)
        {
            // Inhibit install if upgrade is not required
            if (!IsUpgradeRequired)
                return new UpgradeResponse(UpgradeStatus.Success, null);

            // Inhibit install if the package wasn't downloaded
            if (this.FileDownloadEntity.Status == FileDownloadStatus.Error)
                return new UpgradeResponse(UpgradeStatus.DownloadFailed, "Package not downloaded. message=" + this.FileDownloadEntity.Message);

            // Update the agent process models
            Descriptor.AgentProcessModels = GetAgentProcesses(PackageKind.Provider, logger, agentWatchDogSettings);

            // Uninstall runs first, and Install runs only if it returns Success; otherwise the
            // uninstall response is returned as it is.
            UpgradeResponse result = await this.Orchestrator.Uninstall(context, this.Descriptor, cancellationToken).ConfigureAwait(false);
            if (result.Status == UpgradeStatus.Success)
                result = await this.Orchestrator.Install(context, this.FileDownloadEntity.LocalPath, this.Descriptor, cancellationToken).ConfigureAwait(false);

            return result;
        }
    }
}
