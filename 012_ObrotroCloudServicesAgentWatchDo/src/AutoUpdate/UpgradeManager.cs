/*
 * Runs one upgrade pass for the watchdog's packages. UpgradeAsync wraps UpgradeInternal, which
 * goes through a series of gates: the maintenance lock, registry configuration, conflicting
 * services, a pending reboot and other installers. It returns an UpgradeResponse as soon as any
 * gate fails. When every gate passes, each package descriptor becomes an AutoUpdateEntity compared
 * against the installed MSI products, and the entities needing an upgrade are downloaded and
 * signature-checked, then installed in a fixed kind order. A persisted InstallingSomethingState
 * links the installer checks to InstallingSomethingReboot and is cleared once Install returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Install;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install;
using Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.Download;
using Obrotro.CloudServices.AgentWatchDog.Core;
using Obrotro.CloudServices.AgentWatchDog.Factories;
using Obrotro.CloudServices.AgentWatchDog.LocalConfiguration;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Tools;
using Obrotro.CloudServices.WindowsInstaller.AutoUpdate;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate
{
    /// <summary>
    /// Stateless apart from its injected dependencies, so each UpgradeAsync call is independent
    /// except for what the state manager persists between calls.
    /// </summary>
    internal sealed class UpgradeManager : IUpgradeManager
    {
        private readonly ILogContext _logContext;
        private readonly IRestartManager _restartManager;
        private readonly IAuthenticationManager _authenticationManager;
        private readonly IDownloadManager _downloadManager;
        private readonly IPackageInstallationOrchestrator _packageInstallationOrchestrator;
        private readonly IRegistryConfiguration _registryConfiguration;
        private readonly IAgentWatchDogSettings _settings;
        private readonly IConfiguration _configuration;
        private readonly IServiceClientFactory _serviceClientFactory;
        private readonly IWindowsUpdatesManager _windowsUpdatesManager;
        private readonly IConfigurationService _configurationService;
        /// <summary>
        /// Persists when a blocking installer was first seen and whether a reboot was already
        /// forced for it, so the 30-minute wait in InstallingSomethingReboot survives across calls.
        /// </summary>
        private readonly IStateManager<InstallingSomethingState> _installingSomethingStateManager;

        public UpgradeManager(
            ILogContext logContext,
            IRestartManager restartManager,
            IServiceClientFactory serviceClientFactory,
            IAuthenticationManager authenticationManager,
            IDownloadManager downloadManager,
            IPackageInstallationOrchestrator packageInstallationOrchestrator,
            IRegistryConfiguration registryConfiguration,
            IAgentWatchDogSettings settings,
            IConfiguration configuration,
            IWindowsUpdatesManager windowsUpdatesManager,
            IConfigurationService configurationService,
            IStateManager<InstallingSomethingState> installingSomethingStateManager)
        {
            // All dependencies are checked for null except the package installation orchestrator
            // and the registry configuration, which are stored as given.
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            _restartManager = restartManager ?? throw new ArgumentNullException(nameof(restartManager));
            _authenticationManager = authenticationManager ?? throw new ArgumentNullException(nameof(authenticationManager));
            _downloadManager = downloadManager ?? throw new ArgumentNullException(nameof(downloadManager));
            _packageInstallationOrchestrator = packageInstallationOrchestrator;
            _registryConfiguration = registryConfiguration;
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _serviceClientFactory = serviceClientFactory ?? throw new ArgumentNullException(nameof(serviceClientFactory));
            _windowsUpdatesManager = windowsUpdatesManager ?? throw new ArgumentNullException(nameof(windowsUpdatesManager));
            _configurationService = configurationService ?? throw new ArgumentNullException(nameof(configurationService));
            _installingSomethingStateManager = installingSomethingStateManager ?? throw new ArgumentNullException(nameof(installingSomethingStateManager));
        }

        /// <summary>
        /// Wraps UpgradeInternal so that the OS version is logged both before the attempt and
        /// alongside the final status, whatever path produced that status.
        /// </summary>
        public async Task<UpgradeResponse> UpgradeAsync(IContext context, IEnumerable<PackageDescriptor> packages, CancellationToken cancellationToken)
        {
            _logContext.Log.Information($"Upgrading on Os with version {Environment.OSVersion.Version}.");
            var response = await UpgradeInternal(context, packages, cancellationToken).ConfigureAwait(false);
            // The event name is built by formatting the status into the
            // GaEventsNames.UpgradeStatus template and is only written to the log here.
            var eventName = string.Format(GaEventsNames.UpgradeStatus, response.Status);
            _logContext.Log.Information($"{eventName}, Os={Environment.OSVersion.Version}");
            return response;
        }

        private async Task<UpgradeResponse> UpgradeInternal(IContext context, IEnumerable<PackageDescriptor> packages, CancellationToken cancellationToken)
        {
            // This is the first gate, so when the lock cannot be taken nothing else is checked and
            // the response carries LhcMode with no reason text.
            if (!_configurationService.CanGrabMaintenanceLock())
            {
                _logContext.Log.Warning($"Connector is in LHC Mode. Skipping upgrade message.");
                return new UpgradeResponse(UpgradeStatus.LhcMode, null);
            }

            // An unconfigured registry is treated as an uninstall in progress; InvalidState is
            // returned without a reason.
            if (!_settings.RegistrySettings.Configured)
            {
                _logContext.Log.Information("Starting Upgrade: AgentWatchDog started upgrading while uninstalling. Return and wait for next loop");
                return new UpgradeResponse(UpgradeStatus.InvalidState, null);
            }

            if (!CheckIfMachineIsInValidStateBeforeApplyingUpdate(out var reason))
            {
                _logContext.Log.Error("Machine is not in a valid state: " + reason);
                return new UpgradeResponse(UpgradeStatus.InvalidState, reason);
            }

            // Both message arguments use the same resource text. A true result means the restart
            // manager scheduled a reboot, and the upgrade stops until after it.
            if (CheckForPendingRestart(Properties.Resources.RestartBeforeUpgrade, Properties.Resources.RestartBeforeUpgrade, RegistryHelper.MachineRestartInterval))
            {
                return new UpgradeResponse(UpgradeStatus.RebootScheduled, null);
            }

            // Loaded once and reused by both installer checks below, so InstallingSomethingReboot
            // mutates and saves this same instance.
            var installingSomethingState = _installingSomethingStateManager.LoadState();
            // When an installer is active, the reboot check runs first: the first sighting only
            // records a timestamp, and after 30 minutes of blocking a reboot may be scheduled
            // instead of reporting InstallingSomething.
            if (IsSomethingInstalling(installingSomethingState, out reason))
            {
                if (InstallingSomethingReboot(installingSomethingState))
                {
                    return new UpgradeResponse(UpgradeStatus.RebootScheduled, null);
                }

                _logContext.Log.Error(reason);
                return new UpgradeResponse(UpgradeStatus.InstallingSomething, reason);
            }

            var msiProducts = _packageInstallationOrchestrator.GetMsiProducts();
            // ToList forces the lazy CreateAutoUpdateEntities iterator, so each entity's Create
            // runs exactly once. Descriptors of unrecognised kinds yield no entity.
            var autoUpdateList = CreateAutoUpdateEntities(packages, msiProducts.ToList()).ToList();

            // All is true on an empty list, so an empty package set or only unrecognised kinds
            // reports Success without downloading.
            if (autoUpdateList.All(pl => pl.IsUpgradeRequired == false))
            {
                _logContext.Log.Information("All the packages are installed");
                return new UpgradeResponse(UpgradeStatus.Success, null);
            }

            var entitiesToDownload = autoUpdateList.Where(ps => ps.IsUpgradeRequired).ToList();
            _logContext.Log.Information("Downloading entities where upgrade is required entities=" + string.Join(",", entitiesToDownload));
            // Download returns only entities that both downloaded and passed signature
            // verification, so this list can be shorter than entitiesToDownload.
            var entitiesThatNeedToBeInstalled = (await Download(entitiesToDownload, cancellationToken).ConfigureAwait(false)).ToList();

            if (!entitiesThatNeedToBeInstalled.Any())
            {
                // Collects the download message of every planned entity, not just failed ones, so
                // the details show each entity's outcome.
                var details = "None of the planned entities can be downloaded. Skipping install. Details " + string.Join(Environment.NewLine, entitiesToDownload.Select(e => e.FileDownloadEntity.Message));
                _logContext.Log.Error(details);
                return new UpgradeResponse(UpgradeStatus.DownloadFailed, details);
            }

            _logContext.Log.Information("Verifying if OS is ready to execute install operations, downloaded entities=" + string.Join(Environment.NewLine, entitiesThatNeedToBeInstalled));
            // Checked again because downloading can take up to two hours, during which another
            // installer may have started; the state loaded earlier is reused.
            if (IsSomethingInstalling(installingSomethingState, out reason))
            {
                if (InstallingSomethingReboot(installingSomethingState))
                {
                    return new UpgradeResponse(UpgradeStatus.RebootScheduled, null);
                }

                _logContext.Log.Error(reason);
                return new UpgradeResponse(UpgradeStatus.InstallingSomething, reason);
            }

            _logContext.Log.Information("Installing downloaded update entities");
            var response = await Install(context, entitiesThatNeedToBeInstalled, cancellationToken).ConfigureAwait(false);
            // Cleared once Install returns, whatever its status, so the next blocking installer
            // starts a fresh 30-minute window.
            _installingSomethingStateManager.SaveState(null);
            if (response.Status != UpgradeStatus.Success)
            {
                return response;
            }

            _logContext.Log.Information("Upgrade operation finished successfully");
            return new UpgradeResponse(UpgradeStatus.Success, null);
        }

        /// <summary>
        /// Fails only when a service with one of the two listed names exists, matched
        /// case-insensitively. If enumerating services throws, the error is logged and the machine
        /// is treated as valid.
        /// </summary>
        private bool CheckIfMachineIsInValidStateBeforeApplyingUpdate(out string reason)
        {
            try
            {
                if (ServiceController.GetServices().Any(s => s.ServiceName.Equals("ObrotroDelegatedAdmin", StringComparison.OrdinalIgnoreCase) || s.ServiceName.Equals("ObrotroConfigurationService", StringComparison.OrdinalIgnoreCase)))
                {
                    reason = Properties.Resources.AnotherObrotroProductInstalled;
                    return false;
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("An error occurred while checking machine state : " + ex.Message);
            }

            reason = null;
            return true;
        }

        /// <summary>
        /// Downloads the given entities, then filters them by download status and signature. The
        /// result is empty when every download fails, and may also be empty when every verification
        /// fails.
        /// </summary>
        private async Task<IEnumerable<AutoUpdateEntity>> Download(IList<AutoUpdateEntity> autoUpdateList, CancellationToken cancellationToken)
        {
            // The two-hour timer is linked with the caller's token, so whichever fires first
            // cancels both the build and download steps.
            var cts = new CancellationTokenSource();
            cts.CancelAfter(TimeSpan.FromHours(2));
            var ctsLinked = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, cts.Token);
            // All download descriptions are built concurrently, and WhenAll waits for every one
            // before any download starts.
            var fileBuildTasks = autoUpdateList.Select(item => item.BuildDownloadEntityAsync(_logContext, ctsLinked.Token)).ToList();
            await Task.WhenAll(fileBuildTasks).ConfigureAwait(false);
            // Only entities whose built download is still NotStarted are handed to the download
            // manager.
            var fileDownloadEntities = fileBuildTasks.Select(t => t.Result).Where(e => e.Status == FileDownloadStatus.NotStarted).ToList();
            var job = await _downloadManager.DownloadEntitiesAsync(fileDownloadEntities, ctsLinked.Token).ConfigureAwait(false);
            // A failed job is only logged; success is decided per entity from its own download
            // status below.
            if (!job.Succeeded)
            {
                _logContext.Log.Error("Download job finish unsuccessfully, error=" + job.Message);
            }

            var failedEntities = new List<AutoUpdateEntity>();
            var succeedEntities = new List<AutoUpdateEntity>();
            // Each entity goes into exactly one list: Succeeded status counts as success and every
            // other status as failure.
            foreach (var autoUpdateEntity in autoUpdateList)
            {
                if (autoUpdateEntity.FileDownloadEntity.Status == FileDownloadStatus.Succeeded)
                {
                    succeedEntities.Add(autoUpdateEntity);
                }
                else
                {
                    failedEntities.Add(autoUpdateEntity);
                }
            }

            if (failedEntities.Count > 0)
            {
                _logContext.Log.Error("Downloads failed {0}", string.Join(",", failedEntities.Select(a => a.Descriptor.Kind)));
                // Partial failure still continues with the successful entities; only when none
                // succeeded does this return early with an empty result.
                if (succeedEntities.Count == 0)
                {
                    return Enumerable.Empty<AutoUpdateEntity>();
                }
            }
            else if (succeedEntities.Count == autoUpdateList.Count)
            {
                _logContext.Log.Information("All download Tasks finished successfully");
            }

            _logContext.Log.Information("Verifying installers");
            var verifiedEntities = new List<AutoUpdateEntity>();
            foreach (var entity in succeedEntities)
            {
                // Each installer is checked against the single signature from its descriptor;
                // entities that fail are logged and dropped rather than failing the whole
                // download.
                var isVerified = _authenticationManager.VerifyInstaller(entity.FileDownloadEntity.LocalPath, new[] { entity.Descriptor.Signature });
                if (isVerified)
                {
                    _logContext.Log.Information($"Verified download {entity.Descriptor.Kind}");
                    verifiedEntities.Add(entity);
                }
                else
                {
                    _logContext.Log.Error($"Verified download failed {entity.Descriptor.Kind}");
                }
            }

            return verifiedEntities;
        }

        /// <summary>
        /// Installs by kind in a fixed order: Prerequisites, Bootstrapper, Components, then every
        /// Provider. A null response from a step means no entity of that kind was present.
        /// </summary>
        private async Task<UpgradeResponse> Install(IContext context, IList<AutoUpdateEntity> autoUpdateList, CancellationToken cancellationToken)
        {
            var upgradeResponse = await InstallPackage(context, PackageKind.Prerequisites, autoUpdateList, cancellationToken, out var packagePrerequisites)
                .ConfigureAwait(false);
            if (upgradeResponse != null)
            {
                // A scheduled restart stops the sequence even when prerequisites succeeded. A
                // failed non-mandatory prerequisite does not stop it, so the bootstrapper is still
                // attempted.
                if (_restartManager.RestartMachineIfRequired(Properties.Resources.RestartBeforeUpgrade, Properties.Resources.RestartBeforeUpgrade, RegistryHelper.MachineRestartInterval) ||
                    packagePrerequisites.Descriptor.Mandatory && upgradeResponse.Status != UpgradeStatus.Success)
                {
                    return upgradeResponse;
                }
            }

            upgradeResponse = await InstallPackage(context, PackageKind.Bootstrapper, autoUpdateList, cancellationToken, out _)
                .ConfigureAwait(false);
            // Any non-null bootstrapper response is returned, including Success, so components and
            // providers are not installed in the same call as a bootstrapper.
            if (upgradeResponse != null)
            {
                return upgradeResponse;
            }

            // Like the bootstrapper, any components response ends this call, so providers are
            // installed only when no bootstrapper or components entity was in the list.
            upgradeResponse = await InstallPackage(context, PackageKind.Components, autoUpdateList, cancellationToken, out _)
                .ConfigureAwait(false);
            if (upgradeResponse != null)
            {
                return upgradeResponse;
            }

            upgradeResponse = await InstallPackages(context, PackageKind.Provider, autoUpdateList, cancellationToken).ConfigureAwait(false);
            if (upgradeResponse != null)
            {
                return upgradeResponse;
            }

            return new UpgradeResponse(UpgradeStatus.Success, null);
        }

        /// <summary>
        /// Not async: it returns the entity's install task directly, or a completed null task when
        /// no entity of the kind exists. SingleOrDefault throws if two entities share the kind.
        /// </summary>
        private Task<UpgradeResponse> InstallPackage(IContext context, PackageKind packageKind, IList<AutoUpdateEntity> autoUpdateList, CancellationToken cancellationToken, out AutoUpdateEntity entity)
        {
            entity = autoUpdateList.SingleOrDefault(d => d.Descriptor.Kind == packageKind);
            if (entity == null)
            {
                return Task.FromResult<UpgradeResponse>(null);
            }

            _logContext.Log.Information($"Upgrading {packageKind}");
            return entity.InstallAsync(context, _logContext, _serviceClientFactory, _settings, cancellationToken);
        }

        /// <summary>
        /// Installs every entity of the kind in sequence, continuing past failures. The returned
        /// response is the last non-Success one; for example, if providers two and three fail,
        /// provider three's response is returned.
        /// </summary>
        private async Task<UpgradeResponse> InstallPackages(IContext context, PackageKind packageKind, IList<AutoUpdateEntity> autoUpdateList, CancellationToken cancellationToken)
        {
            var entities = autoUpdateList.Where(d => d.Descriptor.Kind == packageKind).ToList();
            if (entities.Count == 0)
            {
                return null;
            }

            _logContext.Log.Information($"Upgrading {entities.Count} packages, kind={packageKind}");
            UpgradeResponse response = null;
            foreach (var entity in entities)
            {
                var subResponse = await entity.InstallAsync(context, _logContext, _serviceClientFactory, _settings, cancellationToken).ConfigureAwait(false);
                if (subResponse != null && subResponse.Status != UpgradeStatus.Success)
                {
                    response = subResponse;
                }
            }

            return response ?? new UpgradeResponse(UpgradeStatus.Success, null);
        }

        /// <summary>
        /// The installed MSI list is passed to every entity factory so each can judge whether its
        /// package needs an upgrade. The switch has no default, so other kinds are skipped
        /// silently.
        /// </summary>
        private IEnumerable<AutoUpdateEntity> CreateAutoUpdateEntities(IEnumerable<PackageDescriptor> packages, IList<MsiProduct> installedMsis)
        {
            foreach (var descriptor in packages)
            {
                switch (descriptor.Kind)
                {
                    case PackageKind.Prerequisites:
                        yield return EdgeServicePrerequisitesEntity.Create(descriptor, _downloadManager, _packageInstallationOrchestrator, _registryConfiguration, _configuration, installedMsis);
                        break;

                    case PackageKind.Bootstrapper:
                        yield return EdgeServiceBootstrapperEntity.Create(descriptor, _downloadManager, _packageInstallationOrchestrator, _registryConfiguration, _configuration, installedMsis);
                        break;

                    case PackageKind.Components:
                        yield return EdgeServiceComponentsEntity.Create(descriptor, _downloadManager, _packageInstallationOrchestrator, _registryConfiguration, _configuration, installedMsis);
                        break;

                    case PackageKind.Provider:
                        yield return EdgeServiceProviderEntity.Create(descriptor, _downloadManager, _packageInstallationOrchestrator, _registryConfiguration, _configuration, installedMsis);
                        break;
                }
            }
        }

        /// <summary>
        /// Opens the global Windows Installer execution mutex if it exists and waits up to 15
        /// minutes for it. No mutex counts as free, and any exception counts as busy.
        /// </summary>
        private bool WaitForOtherMsis()
        {
            // https://docs.microsoft.com/en-us/windows/desktop/Msi/standard-installer-command-line-options
            try
            {
                if (Mutex.TryOpenExisting("Global\\_MSIExecute", out var msiMutex))
                {
                    if (!msiMutex.WaitOne(TimeSpan.FromMinutes(15)))
                    {
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Error($"Error checking if other MSI/windows update are running: {ex}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true with a reason when the upgrade must wait. When the new check is enabled and
        /// a reboot was already forced for this state, it reports nothing installing without
        /// querying.
        /// </summary>
        private bool IsSomethingInstalling(InstallingSomethingState state, out string reason)
        {
            reason = null;
            if (_settings.NewInstallingSomethingDisabled || !state.Rebooted)
            {
                var msiUsage = _windowsUpdatesManager.IsWindowsUpdateRunningOrInstallingSomething();
                // Nothing reported installing still waits on the installer mutex, so an MSI that
                // the service check missed is not run over.
                if (msiUsage == InstallingSomethingResult.None || msiUsage == InstallingSomethingResult.WindowsInstaller)
                {
                    // Both outcomes wait on the installer mutex; the call reports busy only if the
                    // 15-minute wait times out or fails.
                    if (!WaitForOtherMsis())
                    {
                        reason = "Something is being installed on the machine. Skipping install.";
                    }

                    return !string.IsNullOrEmpty(reason);
                }
                else if (msiUsage == InstallingSomethingResult.WindowsUpdates)
                {
                    var windowsUpdates = _windowsUpdatesManager.GetPendingWindowsUpdates();
                    // Windows Update activity blocks only when pending updates can be listed; a
                    // null or empty list lets the upgrade continue.
                    if (windowsUpdates == null || !windowsUpdates.Any())
                    {
                        return false;
                    }

                    // The reason lists the KB article identifiers of the pending updates.
                    reason = $"Windows updates {string.Join(", ", windowsUpdates.Select(u => u.KBArticleIDs))} are being installed. Skipping install.";
                    return true;
                }
                else
                {
                    // Any other result blocks the upgrade: an error in the check and unrecognised
                    // values.
                    reason = msiUsage == InstallingSomethingResult.Error
                            ? "Something is being installed on the machine. Skipping install."
                            : "Encountered unexpected error. Skipping install.";

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tracks how long installers have blocked the upgrade. The first call only records the
        /// time and returns false. Later calls return false until 30 minutes have passed; for
        /// example, a call 10 minutes after the first sighting does nothing, while one at 45
        /// minutes marks the state rebooted and asks for a restart.
        /// </summary>
        private bool InstallingSomethingReboot(InstallingSomethingState state)
        {
            // Local time is compared with a stored local time, so the 30-minute window is measured
            // on the machine's clock.
            var now = DateTime.Now;
            if (!state.FirstOccurrence.HasValue)
            {
                state.FirstOccurrence = now;
                _installingSomethingStateManager.SaveState(state);

                return false;
            }

            if (now.Subtract(state.FirstOccurrence.Value).TotalMinutes < 30)
            {
                // No reboot
                return false;
            }

            const string message = "Rebooting system after waiting for installers to finish";
            // Saved before the restart request, so the flag is persisted even if the restart is
            // not carried out.
            state.Rebooted = true; // Even if a silent reboot is required, it shouldn't happen again.
            _installingSomethingStateManager.SaveState(state);
            // The final argument passes true to the restart manager; the returned value tells the
            // caller whether a reboot is now scheduled.
            return _restartManager.RestartMachineIfRequired(message, message, RegistryHelper.MachineRestartInterval, true);
        }

        /// <summary>
        /// Updates waiting on a reboot are logged and passed to the restart manager as a forced
        /// restart. When none are pending, the restart manager still decides alone whether a
        /// restart is required.
        /// </summary>
        private bool CheckForPendingRestart(string message, string logMessage, int secondsBeforeRestart)
        {
            var windowsUpdates = _windowsUpdatesManager.GetWindowsUpdatesWithPendingReboot();
            var isMustReboot = windowsUpdates != null && windowsUpdates.Any();
            if (isMustReboot)
            {
                var issue = $"{string.Join(", ", windowsUpdates.Select(u => u.KBArticleIDs))}";
                _logContext.Log.Error("Following Windows updates require system reboot: " + issue);
            }

            return _restartManager.RestartMachineIfRequired(message, logMessage, secondsBeforeRestart, isMustReboot);
        }
    }
}
