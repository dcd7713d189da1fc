/*
 * Builds and runs the update for the prerequisites package. Create records the bundle's
 * installation status and whether the expected version is newer than the installed one.
 * InstallAsync uses these two stored values to choose between installing straight over the current
 * bundle and uninstalling it first. As with the other packages, BuildDownloadEntityAsync must have
 * set the download entity before InstallAsync runs.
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

    internal class EdgeServicePrerequisitesEntity : AutoUpdateEntity
    {
        public const string EdgeServicePrerequisites = "ConnectorPrerequisites";

        public static AutoUpdateEntity Create(PackageDescriptor descriptor,
            IDownloadManager downloadManager,
            IPackageInstallationOrchestrator bundleInstallationManager,
            IRegistryConfiguration registryConfiguration,
            IConfiguration configuration,
            IEnumerable<MsiProduct> installedMsis)
        {
            string installerServicePrerequisitesVersion = configuration.EdgeServicePrerequisitesVersion;

            // A null, empty or whitespace-only version counts as unknown and is compared as
            // 0.0.0.1.
            string currentServicePrerequisitesVersion = !string.IsNullOrWhiteSpace(installerServicePrerequisitesVersion)
                ? installerServicePrerequisitesVersion
                : "0.0.0.1";     //if unknown  version,  assume very lowest version

            descriptor.Name = EdgeServicePrerequisites;

            var bundleInstallationStatus = bundleInstallationManager.GetBundleInstallationStatus(PackageKind.Prerequisites, installedMsis);

            // Unlike the bootstrapper and components, the predicate is installed < expected, so a
            // lower expected version never triggers an update on its own. For example, installed
            // 2.1.0 with expected 2.0.5 gives false, and the update then depends only on the
            // bundle status.
            var isUpgradeRequiredBasedOnVersion = VersionComparison.Compare(
                currentServicePrerequisitesVersion, descriptor.ExpectedVersion, VersionComparisonMode.MajorMinorBuild, (installedVersion, expected) => installedVersion<expected);

            // Both inputs are kept, so InstallAsync can tell an outdated version apart from an
            // incomplete install.
            return new EdgeServicePrerequisitesEntity
            {
                BundleInstallationStatus = bundleInstallationStatus,
                IsUpgradeRequiredBasedOnVersion = isUpgradeRequiredBasedOnVersion,
                IsUpgradeRequired = isUpgradeRequiredBasedOnVersion || (bundleInstallationStatus != BundleInstallationStatus.Installed),
                DownloadManager = downloadManager,
                Orchestrator = bundleInstallationManager,
                Descriptor = descriptor,
                RegistryConfiguration = registryConfiguration,
                Configuration = configuration
            };
        }

        /// <summary>
        /// Read once in Create and not refreshed afterwards.
        /// </summary>
        public BundleInstallationStatus BundleInstallationStatus { get; private set; }

        public bool IsUpgradeRequiredBasedOnVersion { get; private set; }

        public override async Task<UpgradeResponse> InstallAsync(IContext context,
            ILogContext logger,
            IServiceClientFactory serviceClientFactory,
            IAgentWatchDogSettings agentWatchDogSettings,
            CancellationToken cancellationToken)
        {
            try
            {
                // Taken when the version is not newer and the bundle is Installed.
                if (!IsUpgradeRequired)
                {
                    return new UpgradeResponse(UpgradeStatus.Success);
                }

                if (FileDownloadEntity.Status == FileDownloadStatus.Error)
                {
                    // Fail the Job since we failed to download package.
                    return new UpgradeResponse(UpgradeStatus.DownloadFailed, $"Package not downloaded. message=" + FileDownloadEntity.Message);
                }

                const string upgradeCode = @"{FAF41F87-FC6C-4EA8-A50E-5811BAB9198A}";

                Descriptor.UpgradeCode = upgradeCode;
                Descriptor.LocalPath = FileDownloadEntity.LocalPath;

                logger.Log.Information($"Prerequisites bundle status : {BundleInstallationStatus}");

                // When the version is newer, the install goes straight over the existing bundle.
                // When the version is current but the bundle is not Installed, the bundle is
                // uninstalled first. The remaining case, current and Installed, has already
                // returned above.
                if (!IsUpgradeRequiredBasedOnVersion && BundleInstallationStatus != BundleInstallationStatus.Installed)
                {
                    // Lets uninstall bundle completely
                    var uninstallResult = await Orchestrator.Uninstall(context, Descriptor, cancellationToken).ConfigureAwait(false);

                    logger.Log.Information($"Prerequisites uninstall result : {uninstallResult}");

                    // Any status other than Success ends the job with the uninstall result and
                    // skips the install.
                    if (uninstallResult.Status != UpgradeStatus.Success)
                    {
                        return uninstallResult;
                    }
                }

                // The install result is returned as it is, whatever its status.
                var installResult = await Orchestrator.Install(context, FileDownloadEntity.LocalPath, Descriptor, cancellationToken).ConfigureAwait(false);

                logger.Log.Information($"Prerequisites install result : {installResult}");

                return installResult;
            }
            catch (Exception exception)
            {
                // The innermost exception is logged, and its message is returned with Unknown
                // status.
                logger.Log.Error($"Exception thrown during InstallAsync operation for entity {EdgeServicePrerequisites} {exception.GetBaseException()}");
                return new UpgradeResponse(UpgradeStatus.Unknown, exception.GetBaseException().Message);
            }
        }
    }
}
