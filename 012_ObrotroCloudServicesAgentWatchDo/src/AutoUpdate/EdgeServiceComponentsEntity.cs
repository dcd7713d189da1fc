/*
 * Builds and runs the update for the components package. Create marks an update as needed when the
 * configured version differs from the expected one or the bundle is not fully installed. After
 * BuildDownloadEntityAsync has set the download entity, InstallAsync removes the installed bundle
 * through the orchestrator and then installs the downloaded one. Both orchestrator calls receive
 * the same descriptor, which carries the service list, the upgrade code and the local path.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download;
using Obrotro.CloudServices.AgentWatchDog.Factories;
using Obrotro.CloudServices.AgentWatchDog.LocalConfiguration;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.WindowsInstaller.AutoUpdate;
using Obrotro.CloudServices.WindowsInstaller.Bundle;
using Obrotro.CloudServices.WindowsInstaller.Tools;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate
{
    using Core;

    internal class EdgeServiceComponentsEntity : AutoUpdateEntity
    {
        public const string EdgeServiceComponents = "ConnectorComponents";

        public static AutoUpdateEntity Create(PackageDescriptor descriptor,
            IDownloadManager downloadManager,
            IPackageInstallationOrchestrator bundleInstallationManager,
            IRegistryConfiguration registryConfiguration,
            IConfiguration configuration,
            IEnumerable<MsiProduct> installedMsis)
        {
            string installerServiceComponentsVersion = configuration.EdgeServiceComponentsVersion;

            // Unlike the bootstrapper, a whitespace-only version also counts as unknown and is
            // compared as 0.0.0.1.
            string currentServiceComponentsVersion = !string.IsNullOrWhiteSpace(installerServiceComponentsVersion)
               ? installerServiceComponentsVersion
               : "0.0.0.1";    //if unkown version, assume very lowest version

            descriptor.Name = EdgeServiceComponents;

            return new EdgeServiceComponentsEntity
            {
                IsUpgradeRequired = VersionComparison.Compare(currentServiceComponentsVersion, descriptor.ExpectedVersion, VersionComparisonMode.MajorMinorBuild, (installed, expected) => installed != expected) || bundleInstallationManager.GetBundleInstallationStatus(PackageKind.Components, installedMsis) != BundleInstallationStatus.Installed,
                DownloadManager = downloadManager,
                Orchestrator = bundleInstallationManager,
                Descriptor = descriptor,
                RegistryConfiguration = registryConfiguration,
                Configuration = configuration
            };
        }

        public override async Task<UpgradeResponse> InstallAsync(IContext context,
            ILogContext logger,
            IServiceClientFactory serviceClientFactory,
            IAgentWatchDogSettings agentWatchDogSettings,
            CancellationToken cancellationToken)
        {
            try
            {
                if (!IsUpgradeRequired)
                {
                    return new UpgradeResponse(UpgradeStatus.Success);
                }

                // A download failure ends the job before any service list is built or anything is
                // uninstalled.
                if (FileDownloadEntity.Status == FileDownloadStatus.Error)
                {
                    // Fail the Job since we failed to download package.
                    return new UpgradeResponse(UpgradeStatus.DownloadFailed, $"Bundle not downloaded. message=" + FileDownloadEntity.Message);
                }

                // The list leaves out the three bootstrapper services and SQLWriter. It is null
                // when settings have no list or when reading them fails.
                Descriptor.AgentProcessModels = GetAgentProcesses(PackageKind.Components, logger, agentWatchDogSettings);
                
                // A constant upgrade code for this package, set with the downloaded path on the
                // descriptor that both orchestrator calls receive.
                const string upgradeCode = @"{79591604-E9FB-4B5C-AE64-30C41AEB8AFD}";

                Descriptor.UpgradeCode = upgradeCode;
                Descriptor.LocalPath = FileDownloadEntity.LocalPath;

                // Install runs only when uninstall reports Success; any other status, even
                // success, is returned as is and stops here.
                var uninstallResult = await Orchestrator.Uninstall(context, Descriptor, cancellationToken).ConfigureAwait(false);

                logger.Log.Information($"{EdgeServiceComponents} uninstall result={uninstallResult}");

                if (uninstallResult.Status != UpgradeStatus.Success)
                {
                    return uninstallResult;
                }

                // Reached only after the uninstall reports Success; whatever status the install
                // returns becomes the job's result.
                var installResult = await Orchestrator.Install(context, FileDownloadEntity.LocalPath, Descriptor, cancellationToken).ConfigureAwait(false);

                logger.Log.Information($"{EdgeServiceComponents} install result={installResult}");

                return installResult;
            }
            catch (Exception exception)
            {
                // The innermost exception is logged, and its message goes back in an Unknown
                // response.
                logger.Log.Error(
                    $"Exception thrown during InstallAsync operation for entity {EdgeServiceComponents} {exception.GetBaseException()}");

                return new UpgradeResponse(UpgradeStatus.Unknown, exception.GetBaseException().Message);
            }
        }
    }
}
