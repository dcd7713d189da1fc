/*
 * Builds and runs the update for the bootstrapper package. Create decides whether an update is
 * needed from the configured installed version and the bundle's installation status. After
 * BuildDownloadEntityAsync has set the download entity, InstallAsync records a restart state,
 * collects the services to handle and passes the downloaded installer to the orchestrator.
 * Configuration chooses between an in-place upgrade after a delay and a bootstrapper upgrade,
 * which also gets a backup installer path and the log queue settings.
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

    internal class EdgeServiceBootstrapperEntity : AutoUpdateEntity
    {
        // NOTE: only for logging purposes,  do not use for anything else.
        private const string EdgeServiceBootstrapper = "ConnectorBootstrapper";

        public static AutoUpdateEntity Create(PackageDescriptor descriptor,
            IDownloadManager downloadManager,
            IPackageInstallationOrchestrator bundleInstallationManager,
            IRegistryConfiguration registryConfiguration,
            IConfiguration configuration,
            IEnumerable<MsiProduct> installedMsis)
        {
            // Overwrites the name on the caller's descriptor object, and that same object is kept
            // on the entity.
            descriptor.Name = EdgeServiceBootstrapper;

            string installerServiceVersion = configuration.EdgeServiceVersion;

            // The predicate flags any difference, so a lower expected version also counts as an
            // upgrade. An empty configured version is compared as 0.0.0.1.
            bool isUpgradeRequiredBasedOnVersion = VersionComparison.Compare(
                string.IsNullOrEmpty(installerServiceVersion) ? "0.0.0.1" : installerServiceVersion, // If unknown, assume very lowest version,
                descriptor.ExpectedVersion,
                VersionComparisonMode.MajorMinorBuild,
                (installed, expected) => installed != expected);

            // Any status other than Installed forces the upgrade, even when the versions match.
            bool isBundlePartiallyInstalled = (bundleInstallationManager.GetBundleInstallationStatus(PackageKind.Bootstrapper, installedMsis)
                                               != BundleInstallationStatus.Installed);

            return new EdgeServiceBootstrapperEntity
            {
                IsUpgradeRequired = isUpgradeRequiredBasedOnVersion || isBundlePartiallyInstalled,
                DownloadManager = downloadManager,
                Orchestrator = bundleInstallationManager,
                RegistryConfiguration = registryConfiguration,
                Descriptor = descriptor,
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

                // FileDownloadEntity is null if BuildDownloadEntityAsync was not run first; the
                // resulting exception is caught below and reported as Unknown.
                if (FileDownloadEntity.Status == FileDownloadStatus.Error)
                {
                    // Fail the Job since we failed to download package.
                    return new UpgradeResponse(UpgradeStatus.DownloadFailed, $"Package not downloaded. message=" + FileDownloadEntity.Message);
                }

                // Let watchdog know that bootstrapper update is in progress
                var restartStateManager = new RestartStateManager(logger, null);
                // Saved with local time before any install step, so it is already stored when the
                // delay or the upgrade below throws or is cancelled.
                restartStateManager.SaveState(new RestartState()
                {
                    Command = "Upgrade",
                    DateTime = DateTime.Now
                });

                // Get the service list for command execution
                Descriptor.AgentProcessModels = GetAgentProcesses(PackageKind.Bootstrapper, logger, agentWatchDogSettings);

                // A constant upgrade code, set on the descriptor together with the downloaded
                // installer's path.
                const string upgradeCode = @"{9102F0E8-8E6B-467E-A194-2B2DFFA8857A}";

                Descriptor.UpgradeCode = upgradeCode;
                Descriptor.LocalPath = FileDownloadEntity.LocalPath;

                UpgradeStatus res;

                // When the new upgrade path is disabled, waits UpgradeDelayInSeconds first; for
                // example, 300 seconds is logged as 5 minutes. Cancelling the token during the
                // wait throws, and the catch reports that as Unknown.
                if (this.Configuration.NewUpgradeDisabled)
                {
                    // Do inplace upgrade
                    // Wait for the configured delay before starting to install bundle
                    TimeSpan upgradeDelayTimeSpan = TimeSpan.FromSeconds(this.Configuration.UpgradeDelayInSeconds);

                    logger.Log.Information($"Waiting for {upgradeDelayTimeSpan.TotalMinutes} minutes to install inplace upgrade {EdgeServiceBootstrapper} bundle.");

                    await Task.Delay(upgradeDelayTimeSpan, cancellationToken).ConfigureAwait(false);

                    res = Orchestrator.InPlaceUpgrade(FileDownloadEntity.LocalPath, cancellationToken);
                }
                else
                {
                    // Do bootstrapper upgrade to handle bootstrap upgrade failure scenarios
                    var installerToBackup = System.IO.Path.Combine(this.DownloadManager.DefaultBackupLocation, "cwcconnector.exe");

                    // This branch has no delay and is not given the cancellation token.
                    res = Orchestrator.BootstrapperUpgrade(FileDownloadEntity.LocalPath,
                        installerToBackup,
                        agentWatchDogSettings.LogQueueConnectionString,
                        agentWatchDogSettings.LogQueueName,
                        this.Configuration.DisableVersionCompare);
                }

                return new UpgradeResponse(res);
            }
            catch (Exception exception)
            {
                // GetBaseException gives the innermost exception, so the response carries the root
                // message rather than a wrapper's.
                logger.Log.Error($"Exception thrown during InstallAsync operation for entity {EdgeServiceBootstrapper} {exception.GetBaseException()}");
                return new UpgradeResponse(UpgradeStatus.Unknown, exception.GetBaseException().Message);
            }
        }
    }
}
