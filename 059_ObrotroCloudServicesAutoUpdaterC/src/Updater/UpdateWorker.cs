/*
 * Runs one pass of the bootstrapper auto-update: it decides whether an upgrade is due, tries
 * uninstall then install up to three times, and after repeated failed passes reinstalls from a
 * backup installer. Upgrade and rollback attempt counts live as DWORD registry values, so they
 * persist across reboots and scheduled runs. Each pass loads them, writes count plus one on
 * failure and resets them to 1 on success. When up to date with services running, after a working
 * rollback, or once rollback is exhausted, it schedules the log uploader and disables the
 * auto-updater task.
 */
namespace Obrotro.CloudServices.AutoUpdater.Core.Updater
{
    using System;
    using Obrotro.CloudServices.AgentFoundation.Common.Logging;
    using Obrotro.CloudServices.AgentFoundation.Common.Models;
    using Obrotro.CloudServices.AgentFoundation.Common.Registry;
    using Obrotro.CloudServices.AutoUpdater.Core.Interfaces;
    using Obrotro.CloudServices.AutoUpdater.Core.Tools;
    using Obrotro.CloudServices.WindowsInstaller.AutoUpdate;
    using Obrotro.CloudServices.WindowsInstaller.Settings;
    using Microsoft.Win32;

    public sealed class UpdateWorker
    {
        /// <summary>
        /// Tries per AttemptUpgrade call; a call that fails all of them adds only one to the
        /// persisted count.
        /// </summary>
        private const int MaxRetries = 3;
        /// <summary>
        /// Static, so shared by every instance in the process; each pass overwrites it from the
        /// registry before reading it.
        /// </summary>
        private static int _autoUpdaterRetryCount = 0;
        private static int _rollbackRetryCount = 0;
        private readonly string _installerLocation;
        private readonly string _backupInstallerLocation;
        private readonly string _logQueueConnectionString;
        private readonly string _logQueueName;
        private readonly bool _disableVersionCompare;
        private readonly ILogContext _logger;
        private readonly IWindowsInstallerSettings _windowsInstallerSettings;
        private readonly ISettings _settings;
        private readonly IBootstrapperInstallationManager _installationManager;
        private readonly ITaskSchedulerHandler _taskSchedulerHandler;
        private readonly IRegistryHelperWrapper _registryHelper;

        // Registry key to save AutoUpdate retry count in the event of reboot.
        private const string AutoUpdaterRetryCountRegKey = @"AutoUpdaterRetryCount";

        // Registry key to save Rollback retry count in the event of reboot.
        private const string RollbackRetryCountRegKey = @"RollbackRetryCount";

        public UpdateWorker(string installerLocation,
            string backupInstallerLocation,
            string logQueueConnectionString,
            string logQueueName,
            bool disableVersionCompare,
            ILogContext logger,
            ISettings settings,
            IWindowsInstallerSettings windowsInstallerSettings,
            IBootstrapperInstallationManager installationManager,
            ITaskSchedulerHandler taskSchedulerHandler = null,
            IRegistryHelperWrapper registryHelper = null)
        {
            _installerLocation = installerLocation;
            _backupInstallerLocation = backupInstallerLocation;
            _logQueueConnectionString = logQueueConnectionString;
            _logQueueName = logQueueName;
            _disableVersionCompare = disableVersionCompare;
            _logger = logger;
            _settings = settings;
            _windowsInstallerSettings = windowsInstallerSettings;
            _installationManager = installationManager;
            // When no task scheduler handler or registry helper is passed, the concrete
            // implementations are created here.
            _taskSchedulerHandler = taskSchedulerHandler ?? new TaskSchedulerHandler(settings, logger);
            _registryHelper = registryHelper ?? new RegistryHelperWrapper();
        }

        public void Update()
        {
            var needsUpgrade = false;
            try
            {
                // An exception here ends the pass before any counter is read or written.
                needsUpgrade = _installationManager.NeedsUpgrade(_windowsInstallerSettings, this._installerLocation);

                // We cannot rollback at this case because we want to honor ProductVersionCheck (if change to true)
                if (!_disableVersionCompare && !needsUpgrade)
                {
                    // Only reached with version compare on; with it off, the pass goes on to
                    // reinstall even when the version is current.
                    VerifySuccessAndCleanUp();
                    return;
                }
            }
            catch (Exception e)
            {
                _logger.Log.Error($"Failed to retrieve NeedsUpgrade: {e}");
                return;
            }

            try
            {
                InitializeAutoUpdaterRetryCount();

                // Example with AutoUpdaterRetryLimit 3: the first pass creates the count as 1,
                // upgrades, fails and writes 2; the next pass fails and writes 3; the third pass
                // reads 3 and rolls back. With no backup location, the count is ignored and
                // upgrades continue.
                if (_autoUpdaterRetryCount >= _settings.AutoUpdaterRetryLimit &&
                    !string.IsNullOrEmpty(_backupInstallerLocation))
                {
                    AttemptRollback();
                    return;
                }
            }
            catch (Exception e)
            {
                _logger.Log.Error($"Failed to retrieve AutoUpdaterRetryCountKey: {e}");
                return;
            }

            // This call sits outside the try blocks, so an exception from the installation manager
            // propagates out of Update.
            if (AttemptUpgrade(_installerLocation))
            {
                _logger.Log.Information("Upgrade Succeeded");
                VerifySuccessAndCleanUp();
            }
            else
            {
                _logger.Log.Error($"Upgrade failed after {MaxRetries} retries.");
                // The count is only written to the registry here; the next pass reads it back.
                IncrementAutoUpdaterRetryCount();
            }
        }

        /// <summary>
        /// Rollback is tried while its count is at most the retry limit: with a limit of 3, counts
        /// 1, 2 and 3 each allow one attempt, and a count of 4 gives up.
        /// </summary>
        private void AttemptRollback()
        {
            InitializeRollbackRetryCount();

            if (_rollbackRetryCount > _settings.AutoUpdaterRetryLimit)
            {
                _logger.Log.Information(
                    "Failed to upgrade and rollback. Scheduling LogUploader and Unscheduling autoUpdater.");
                // The auto-updater is disabled only if the uploader was scheduled; otherwise
                // nothing is written and the next pass lands in this branch again.
                if (_taskSchedulerHandler.ScheduleLogUploader(_logQueueConnectionString, _logQueueName,
                    _logger.Transaction.Id))
                {
                    _taskSchedulerHandler.DisableAutoUpdater();
                    return;
                }
            }
            else if (AttemptUpgrade(_backupInstallerLocation))
            {
                _logger.Log.Information("Successfully reverted to old bootstrapper");

                // A reinstall that leaves a service stopped counts as a failed rollback, so the
                // next pass tries the backup again.
                if (!_installationManager.VerifyAllServicesRunning())
                {
                    _logger.Log.Error("Failed to start one or more services");
                    IncrementRollbackRetryCount();
                    return;
                }

                _logger.Log.Information(
                    "Reverted back to old Bootstrapper and all services running. Scheduling LogUploader and Unscheduling autoUpdater.");
                // The uploader result is not checked here; only disabling the task decides whether
                // the counters are reset.
                _taskSchedulerHandler.ScheduleLogUploader(_logQueueConnectionString, _logQueueName,
                    _logger.Transaction.Id);
                if (_taskSchedulerHandler.DisableAutoUpdater())
                {
                    _logger.Log.Information("Successfully disabled autoUpdater.");
                }
                else
                {
                    _logger.Log.Error("Something went wrong when disabling autoUpdater.");
                    IncrementRollbackRetryCount();
                    return;
                }

                // Both counters return to 1, so a later update cycle starts from the first
                // attempt.
                ResetRollbackRetryCount();
                ResetAutoUpdaterRetryCount();
                return;
            }

            // Reached when all three backup install tries fail.
            _logger.Log.Error("Failed to revert to old bootstrapper");
            IncrementRollbackRetryCount();
        }

        private void VerifySuccessAndCleanUp()
        {
            // With any service down, the counters and the scheduled task are left as they are, so
            // the auto-updater stays enabled.
            if (!_installationManager.VerifyAllServicesRunning())
            {
                return;
            }

            ResetRollbackRetryCount();
            ResetAutoUpdaterRetryCount();

            _logger.Log.Information(
                "Up to date and all services running. Scheduling LogUploader and Unscheduling autoUpdater.");
            _taskSchedulerHandler.ScheduleLogUploader(_logQueueConnectionString, _logQueueName,
                _logger.Transaction.Id);

            // A failure to disable is only logged; the counters were already reset above.
            if (_taskSchedulerHandler.DisableAutoUpdater())
            {
                _logger.Log.Information("Successfully disabled autoUpdater.");
            }
            else
            {
                _logger.Log.Error("Something went wrong when disabling autoUpdater.");
            }
        }

        #region Registry Key handling Methods
        private void InitializeAutoUpdaterRetryCount()
        {
            try
            {
                var result = this._registryHelper.GetValue(
                    RegistryHive.LocalMachine,
                    this._registryHelper.AgentAdministrationRegistry,
                    AutoUpdaterRetryCountRegKey);

                if (result.OperationResult == RegistryOperationResult.Success)
                {
                    _autoUpdaterRetryCount = (int)result.Value;
                }
                else
                {
                    // A missing or unreadable value is created as 1, so the first pass counts as
                    // attempt 1.
                    this._registryHelper.SetValue(
                        RegistryHive.LocalMachine,
                        this._registryHelper.AgentAdministrationRegistry,
                        AutoUpdaterRetryCountRegKey,
                        RegistryValueKind.DWord,
                        1);

                    _autoUpdaterRetryCount = 1;
                }
            }
            catch (Exception e)
            {
                // A registry error does not stop the pass; the count is taken as 1 in memory only.
                _logger.Log.Error($"Failed to retrieve AutoUpdaterRetryCountKey: {e}");
                _autoUpdaterRetryCount = 1;
            }
        }

        private void InitializeRollbackRetryCount()
        {
            try
            {
                var result = this._registryHelper.GetValue(
                    RegistryHive.LocalMachine,
                    @"SOFTWARE\Obrotro\CloudServices\AgentAdministration",
                    RollbackRetryCountRegKey);

                if (result.OperationResult == RegistryOperationResult.Success)
                {
                    _rollbackRetryCount = (int)result.Value;
                }
                else
                {
                    // As with the upgrade count, a missing value starts the rollback count at 1.
                    this._registryHelper.SetValue(
                        RegistryHive.LocalMachine,
                        this._registryHelper.AgentAdministrationRegistry,
                        RollbackRetryCountRegKey,
                        RegistryValueKind.DWord,
                        1);

                    _rollbackRetryCount = 1;
                }
            }
            catch (Exception e)
            {
               _logger.Log.Error($"Failed to retrieve RollbackRetryCountRegKey: {e}");
                _rollbackRetryCount = 1;
            }
        }

        private void IncrementAutoUpdaterRetryCount()
        {
            // The static field is left unchanged; the new value takes effect when the next pass
            // reloads it.
            this._registryHelper.SetValue(
                RegistryHive.LocalMachine,
                this._registryHelper.AgentAdministrationRegistry,
                AutoUpdaterRetryCountRegKey,
                RegistryValueKind.DWord,
                _autoUpdaterRetryCount + 1);
        }

        private void IncrementRollbackRetryCount()
        {
            this._registryHelper.SetValue(
                RegistryHive.LocalMachine,
                this._registryHelper.AgentAdministrationRegistry,
                RollbackRetryCountRegKey,
                RegistryValueKind.DWord,
                _rollbackRetryCount + 1);
        }

        private void ResetAutoUpdaterRetryCount()
        {
            // Reset writes 1, the same value a first pass creates, not 0.
            this._registryHelper.SetValue(
                RegistryHive.LocalMachine,
                this._registryHelper.AgentAdministrationRegistry,
                AutoUpdaterRetryCountRegKey,
                RegistryValueKind.DWord,
                1);
        }

        private void ResetRollbackRetryCount()
        {
            this._registryHelper.SetValue(
                RegistryHive.LocalMachine,
                this._registryHelper.AgentAdministrationRegistry,
                RollbackRetryCountRegKey,
                RegistryValueKind.DWord,
                1);
        }
        #endregion

        /// <summary>
        /// Try to uninstall and install bootstrapper.
        /// </summary>
        /// <param name="installerLocation">Installer location.</param>
        /// <returns>True for successful attempt. False otherwise.</returns>
        private bool AttemptUpgrade(string installerLocation)
        {
            // Each try uninstalls first and installs only if that succeeded; e.g. if the uninstall
            // fails twice and then both steps succeed, the third try returns true.
            var currentRetries = 0;
            while (currentRetries < MaxRetries)
            {
                if (Uninstall(installerLocation))
                {
                    if (Install(installerLocation))
                    {
                        _logger.Log.Information("Upgrade Succeeded");
                        return true;
                    }
                }

                currentRetries++;
            }

            return false;
        }

        private bool Uninstall(string installerLocation)
        {
            // .Result blocks until the installer task completes. A faulted task throws an
            // AggregateException, which on the upgrade path is not caught in this class, and on
            // the rollback path is caught by the retry-count handler in Update.
            var uninstallResult = _installationManager.UninstallBootstrapper(installerLocation).Result;
            var msg = uninstallResult.Message;
            var uninstallStatus = uninstallResult.Status;
            if (uninstallStatus == UpgradeStatus.Success)
            {
                return true;
            }

            _logger.Log.Error(string.Format("Uninstall failed with message {0} and status {1}.", msg,
                uninstallStatus));
            return false;
        }

        private bool Install(string installerLocation)
        {
            // This is the same blocking wait as in Uninstall; only UpgradeStatus.Success counts,
            // and any other status is logged with its message.
            var installResult = _installationManager.InstallBootstrapper(installerLocation).Result;
            var msg = installResult.Message;
            var installStatus = installResult.Status;
            if (installStatus == UpgradeStatus.Success)
            {
                return true;
            }

            _logger.Log.Error(string.Format("Install failed with message {0} and status {1}.", msg, installStatus));
            return false;
        }
    }
}
