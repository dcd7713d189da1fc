/*
 * Uninstalls and reinstalls a bootstrapper bundle through Windows Installer, and recovers from
 * failed installs using codes read from the install logs. Both public entry points first call the
 * parameterless RestartMachineIfRequired. It returns a response that ends the call early when
 * another installation is running or a reboot has been scheduled. IsSomethingInstalling is checked
 * again before every installer run. Uninstall kills standalone agent processes, stops agent
 * services and kills whatever did not stop, then runs the uninstall command. Install runs the
 * installer up to MaxRetries times and scans the logs after each failure; each code found picks a
 * recovery step from the code lists. Install exit codes 3010 and all uninstall exit codes pass
 * through DoAfterWindowsInstallerOperation, which decides whether to reboot and maps the exit code
 * to an UpgradeStatus.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Models.WindowsUpdates;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentHub.Api;
using Obrotro.CloudServices.AutoUpdater.Core.Interfaces;
using Obrotro.CloudServices.AutoUpdater.Core.Properties;
using Obrotro.CloudServices.AutoUpdater.Core.Tools;
using Obrotro.CloudServices.WindowsInstaller.AutoUpdate;
using Obrotro.CloudServices.WindowsInstaller.AutoUpdate.Install;
using Obrotro.CloudServices.WindowsInstaller.Bundle;
using Obrotro.CloudServices.WindowsInstaller.Logs;
using Obrotro.CloudServices.WindowsInstaller.Services;
using Obrotro.CloudServices.WindowsInstaller.Settings;
using Obrotro.CloudServices.WindowsInstaller.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

using WindowsInstaller = Obrotro.CloudServices.WindowsInstaller;
using ServiceStatusType = Obrotro.CloudServices.AgentFoundation.Common.Models.ServiceStatusType;

namespace Obrotro.CloudServices.AutoUpdater.Core.Updater
{
    /// <summary>
    /// The instance keeps no mutable state of its own. The injected CancellationTokenSource is
    /// shared by the uninstall stop loop, every Task.Run here and the wait after a restart command,
    /// so cancelling it affects all of them.
    /// </summary>
    public sealed class BootstrapperInstallationManager : IBootstrapperInstallationManager
    {
        /// <summary>
        /// These two codes are added by the log scanners when a line carries a text marker instead
        /// of a number. Each is also in its matching list below, so InstallBootstrapper handles it
        /// like a parsed code.
        /// </summary>
        private const int RebootRequiredErrorCode = 1610;
        private const int AlreadyInstalledErrorCode = 1604;
        /// <summary>
        /// Caps the number of installer runs in InstallBootstrapper. Every pass that does not
        /// return adds one, including passes where no error code was found.
        /// </summary>
        private const int MaxRetries = 10;
        private readonly ILogContext _logger;
        private readonly ISettings _settings;
        private readonly WindowsInstaller.Services.IAgentServicesManager _agentServicesManager;
        private readonly IRestartManager _restartManager;
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly IPrivilegedInstallOperationsCmdClient _privilegedInstallOperationsCmdClient;
        private readonly IBundleCodeRetriever _bundleCodeRetriever;
        private readonly ILoggingManager _loggingManager;
        private readonly IWindowsInstallerSettings _windowsInstallerSettings;
        private readonly IPrivilegedCmdClient _privilegedCmdClient;
        /// <summary>
        /// Substrings tested against full log paths. Any path containing "rollback" is skipped by
        /// both scanners, and the two suffixes separate bootstrapper service logs from bundle logs.
        /// </summary>
        private const string RollbackFilePath = "rollback";
        private const string BootstrapperServiceLogName = "_64.log";
        private const string AutoUpdaterLogName = "_x64.log";

        /// <summary>
        /// The five recovery lists do not share any code, so each parsed code selects at most one
        /// recovery action in InstallBootstrapper.
        /// </summary>
        private readonly IList<int> _installerServiceErrorCodes = new List<int>
        {
            1500,
            1501,
            1502,
            1503,
            1618
        };
        private readonly IList<int> _configurationFailedErrorCodes = new List<int>
        {
            1729
        };
        private readonly IList<int> _rebootSoThatServicesMarkedForDeletionAreRemovedErrorCodes = new List<int>
        {
            1920,
            1921,
            1922,
            1923
        };

        private readonly IList<int> _rebootRequiredErrorCodes = new List<int>
        {
            1610,
            1611,
            1732,
            1902,
            1903,
            3010
        };

        private readonly IList<int> _alreadyInstalledErrorCodes = new List<int>
        {
            1604,
            1638
        };

        /// <summary>
        /// The filter applied to every number parsed from a log. It repeats all codes of the lists
        /// above plus 1603, which matches no recovery action; finding it only stops the pass from
        /// being treated as having no codes.
        /// </summary>
        private readonly IList<int> _allErrorCodes = new List<int>
        {
            1500, 1501, 1502, 1503, 1618,
            1729,
            1920, 1921, 1922, 1923,
            1610, 1611, 1732, 1902, 1903, 3010,
            1603, 1604, 1638
        };

        /// <summary>
        /// GetTempPath returns the temp folder of the account running this process.
        /// RestoreAgentFoundationRegistryValues imports this file only after checking who owns it.
        /// </summary>
        private readonly string _registryExportPath = System.IO.Path.GetTempPath() + "export.reg";

        /// <summary>
        /// Only privilegedCmdClient is null-checked. The members of interfaces are copied as they
        /// are.
        /// </summary>
        public BootstrapperInstallationManager(BootstrapperInstallationManagerInterfaces interfaces,
                                               CancellationTokenSource cancellationTokenSource,
                                               IPrivilegedCmdClient privilegedCmdClient)
        {
            _cancellationTokenSource = cancellationTokenSource;
            _logger = interfaces.LogContext;
            _settings = interfaces.Settings;
            _privilegedInstallOperationsCmdClient = interfaces.PrivilegedInstallOperationsCmdClient;
            _restartManager = interfaces.RestartManager;
            _agentServicesManager = interfaces.AgentServicesManager;
            _bundleCodeRetriever = interfaces.BundleCodeRetriever;
            _loggingManager = interfaces.LoggingManager;
            _windowsInstallerSettings = interfaces.WindowsInstallerSettings;
            _privilegedCmdClient = privilegedCmdClient ?? throw new ArgumentNullException(nameof(privilegedCmdClient));
        }

        /// <summary>
        /// Keeps only items with a non-blank ServiceName, the opposite of the first filter in
        /// GetProcessToKill. The result wraps a lazy Where over the original Items, so it is
        /// re-evaluated each time it is enumerated.
        /// </summary>
        public static AgentProcessesModel GetAgentServices(AgentProcessesModel agentProcessesModel)
        {
            return new AgentProcessesModel { Items = agentProcessesModel.Items.Where(item => !string.IsNullOrWhiteSpace(item.ServiceName)) };
        }

        /// <inheritdoc />
        public async Task<UpgradeResponse> UninstallBootstrapper(string installerLocation)
        {
            // A non-null response means this call must stop: either something else is installing
            // or a reboot was scheduled. The caller gets that status and no uninstall is
            // attempted.
            UpgradeResponse restartMachineUpgradeResponse = await RestartMachineIfRequired();

            if (restartMachineUpgradeResponse != null)
            {
                return restartMachineUpgradeResponse;
            }
            // The full process list is used to find standalone processes to kill. The service-only
            // subset is used both to stop services and, later, to check whether services are still
            // present after the uninstall.
            AgentProcessesModel agentProcesses = GetAgentProcesses(installerLocation);
            var serviceAgentProcesses = GetAgentServices(agentProcesses);
            // The same installation manager is used for the kill calls in the loop and for the
            // uninstall command that follows it.
            var installationManager = new InstallationManager(_logger, _privilegedInstallOperationsCmdClient);

            // We will retry kill/stop services ~3 times
            int retry = 1;
            // retry starts at 1 and the loop continues while retry < 3, so the body runs at most
            // twice: after pass one retry is 2, and after pass two it is 3. A cancellation ends
            // the loop after the first pass, but the uninstall still runs afterwards.
            do
            {
                // Checked on every pass, because another installer may start while processes are
                // being killed and services stopped.
                if (IsSomethingInstalling(out string reason))
                {
                    _logger.Log.Error(reason);
                    return new UpgradeResponse(UpgradeStatus.InstallingSomething, reason);
                }

                _logger.Log.Information(Resources.StoppingBootstrapperServicesRetry, string.Join(", ", serviceAgentProcesses.Items.Select(s => s.ServiceName)), retry, 2 - retry);

                // Standalone processes are those with no service name and not from the
                // auto-updater, and only names with a live process are returned. They are killed
                // before the services are asked to stop.
                List<string> processesToKill = GetProcessToKill(agentProcesses);
                KillProcess("kill processes before stop services", processesToKill, installationManager);
                // The list returned here is used as the set of services that did not reach
                // Stopped. Only their process names go to the second kill.
                List<WindowsInstaller.Services.AgentServiceInfo> agentServicesNotStopped = _agentServicesManager.UpdateServicesStatus(serviceAgentProcesses.Items
                                                                                            .Select(s => new WindowsInstaller.Services.AgentServiceInfo { ServiceName = s.ServiceName, ProcessName = s.ProcessName })
                                                                                            .ToList(),
                                                                                            ServiceStatusType.Stopped).ToList();

                // The outcome of either kill does not decide whether the uninstall runs;
                // UninstallBootstrapperInternal runs after the loop in every case.
                KillProcess("kill services before uninstall", agentServicesNotStopped.Select(s => s.ProcessName).ToList(), installationManager);

                // We will retry kill/stop services ~3 times
                retry++;
            }

            while (retry < 3 && !_cancellationTokenSource.IsCancellationRequested);

            // Uninstall bootstrapper msi
            return await UninstallBootstrapperInternal(serviceAgentProcesses, installationManager, _cancellationTokenSource.Token).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<UpgradeResponse> InstallBootstrapper(string installerLocation)
        {
            // Same early exit as in UninstallBootstrapper: something is installing, or a reboot is
            // scheduled before the upgrade.
            UpgradeResponse restartMachineUpgradeResponse = await RestartMachineIfRequired();

            if (restartMachineUpgradeResponse != null)
            {
                return restartMachineUpgradeResponse;
            }

            var installationManager = new InstallationManager(_logger, _privilegedInstallOperationsCmdClient);
            // Counts whole passes. Each pass that does not return adds exactly one, either in the
            // no-codes branch or at the end, so there are at most 10 installer runs.
            var retries = 0;

            while (retries < MaxRetries)
            {
                if (IsSomethingInstalling(out string reason))
                {
                    _logger.Log.Error(reason);
                    return new UpgradeResponse(UpgradeStatus.InstallingSomething, reason);
                }

                // Taken before the installer starts, so the log scanners only look at files
                // GetLatestInstallLogFiles returns for this attempt's start time.
                var installTime = DateTime.Now;
                // If the token is already cancelled, Task.Run does not start the installer and the
                // await throws OperationCanceledException.
                var installerResult = await Task.Run(() => installationManager.RunInstallCommand(installerLocation), _cancellationTokenSource.Token).ConfigureAwait(false);

                // Exit code 0 is only a success if VerifyAllServicesRunning agrees. If any of the
                // three services is missing or will not start, the method returns InstallFailed at
                // once without retrying.
                if (installerResult == 0)
                {
                    if (VerifyAllServicesRunning())
                    {
                        _logger.Log.Information("All services running. Upgrade success.");
                        return new UpgradeResponse(UpgradeStatus.Success);
                    }
                    else
                    {
                        _logger.Log.Error("One or more services either don't exist, or cannot be started.");
                        return new UpgradeResponse(UpgradeStatus.InstallFailed);
                    }
                }

                // 3010 is returned without retrying. DoAfterWindowsInstallerOperation forces a
                // restart unless DisableAutoReboot is set and maps 3010 to Success. The null
                // process list skips the services check, which only applies to uninstall.
                if (installerResult == 3010)
                {
                    var upgradeStatusResult = await DoAfterWindowsInstallerOperation(installerResult, WindowsInstallerOperation.Install, null, _cancellationTokenSource.Token);
                    return new UpgradeResponse(upgradeStatusResult);
                }

                // Both scanners read the same set of log files, split by file name. Each returns a
                // set, but a code found by both appears twice after Concat, so its recovery action
                // runs twice.
                var bundleErrorCodes = GetBundleLogErrorCodes(installTime);
                var bootstrapperErrorCodes = GetBootstrapperServiceLogErrorCodes(installTime);

                var errorCodes = bundleErrorCodes.Concat(bootstrapperErrorCodes).ToList().ToArray();

                // With no recognised code there is no recovery action; the pass just counts as a
                // retry.
                if (!errorCodes.Any())
                {
                    _logger.Log.Information("Could not find any error codes in the log files. Retrying...");
                    retries++;
                    continue;
                }

                // Codes in none of the lists, such as 1603, do nothing. The restart actions are
                // forced and wait after a successful shutdown command. If the token is cancelled
                // during that wait, the delay throws and InstallBootstrapper ends with that
                // exception.
                foreach (var errorCode in errorCodes)
                {
                    if (_installerServiceErrorCodes.Contains(errorCode))
                    {
                        RestartInstallerService();
                    }
                    if (_alreadyInstalledErrorCodes.Contains(errorCode))
                    {
                        RemoveLeftOverServices();
                    }
                    if (_configurationFailedErrorCodes.Contains(errorCode))
                    {
                        // The forced restart follows even when the restore was skipped because the
                        // export file failed the owner check.
                        RestoreAgentFoundationRegistryValues();
                        await RestartMachineIfRequired(Resources.RestartAfterRestoringRegistry, Resources.RestartAfterRestoringRegistry, _cancellationTokenSource.Token, true);
                    }
                    if (_rebootSoThatServicesMarkedForDeletionAreRemovedErrorCodes.Contains(errorCode))
                    {
                        await RestartMachineIfRequired(Resources.RestartToRemoveServicesMarkedForDeletion, Resources.RestartToRemoveServicesMarkedForDeletion, _cancellationTokenSource.Token, true);

                    }
                    if (_rebootRequiredErrorCodes.Contains(errorCode))
                    {
                        await RestartMachineIfRequired(Resources.RestartRequiredForInstall, Resources.RestartRequiredForInstall, _cancellationTokenSource.Token, true);
                    }
                }

                retries++;
            }
            // Reached only after MaxRetries passes that all failed without returning.
            return new UpgradeResponse(UpgradeStatus.InstallFailed);
        }

        /// <summary>
        /// Checks three fixed service names. A missing service is logged and counted as a failure,
        /// but the loop still tries to start the remaining ones. Because of &amp;=, the result is
        /// true only if all three exist and EnsureServiceIsStarted returns true for each.
        /// </summary>
        public bool VerifyAllServicesRunning()
        {
            var services = new[] { "ObrotroWorkspaceCloudAgentSystem", "ObrotroWorkspaceCloudAgentWatchDog", "ObrotroWorkspaceCloudAgentLogger" };
            var allServicesRunning = true;
            foreach (var service in services)
            {
                if (!_agentServicesManager.ServiceExist(service))
                {
                    _logger.Log.Error($"{service} service does not exist after attempted upgrade.");
                    allServicesRunning = false;
                    continue;
                }

                allServicesRunning &= _agentServicesManager.EnsureServiceIsStarted(service);
            }

            return allServicesRunning;
        }

        /// <inheritdoc />
        public bool NeedsUpgrade(IWindowsInstallerSettings settings, string installerLocation)
        {
            // The FileVersion string of the installer file. It is compared to each MSI
            // ProductVersion by exact string equality, so both must use the same format to count
            // as equal.
            var bundleVersion = FileVersionInfo.GetVersionInfo(installerLocation).FileVersion;
            var connectorVersion = settings.EdgeServiceVersion;

            // Same cached bundle path that RemoveLeftOverServices uses. The installed MSI list is
            // read before the connector version check below, so that query runs even when the
            // method returns true right away.
            var cachedGalnozoConnectorPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Obrotro\\WorkspaceCloud\\InstallExes\\cwcconnector.exe";
            var installedMsis = _privilegedInstallOperationsCmdClient.GetMsiProducts(InstallerType.Msi);
            var autoUpdaterBundleMsiManager = new AutoUpdaterBundleMsiManager(cachedGalnozoConnectorPath, installedMsis, this, _bundleCodeRetriever, _logger);
            var msisInstalled = autoUpdaterBundleMsiManager.RetrieveLeftoverMsis().ToArray();

            // If platform hasn't told us the connector version, upgrade is required for security reasons
            if (string.IsNullOrEmpty(connectorVersion))
            {
                return true;
            }

            // If we did not find at least one of MSIs, we need to upgrade
            if (msisInstalled.Length != autoUpdaterBundleMsiManager.GetNumberOfMsisInBundle())
            {
                return true;
            }

            // If the leftover MSIs do not have the the desired version, we need to upgrade
            foreach (var msiInstalled in msisInstalled)
            {
                // The first MSI whose version differs returns true. When all match, the result
                // comes from VersionComparison on major, minor and build, using a predicate that
                // is true when its two arguments differ.
                if (msiInstalled.ProductVersion != bundleVersion)
                {
                    return true;
                }
            }

            // Need to check agent foundation bundle msi version since previously we match against bundle version, not the product version
            // If galnozo version is not the same as the agent foundation bundle version, we need to upgrade
            return VersionComparison.Compare(connectorVersion, bundleVersion, VersionComparisonMode.MajorMinorBuild, (a, b) => a != b);
        }

        /// <inheritdoc />
        public int RunUninstallCommand(string bundleId)
        {
            // This instance is passed as a constructor argument to AutoUpdaterBundleMsiManager in
            // NeedsUpgrade and RemoveLeftOverServices.
            _logger.Log.Information($"BootstrapperInstallationManager.{nameof(RunUninstallCommand)}('{bundleId}')");
            return _privilegedInstallOperationsCmdClient.RunUninstallCommand(bundleId);
        }

        /// <summary>
        ///     Summary: removes leftoversmis
        /// </summary>
        private void RemoveLeftOverServices()
        {
            // Called for the already-installed codes. It builds the same manager as NeedsUpgrade
            // from the cached bundle path and the current MSI product list, then asks it to remove
            // the leftover MSIs.
            var cachedObrotroEdgeBootstrapperPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Obrotro\\WorkspaceCloud\\InstallExes\\cwcconnector.exe";

            var installedMsis = _privilegedInstallOperationsCmdClient.GetMsiProducts(InstallerType.Msi);
            var autoUpdaterBundleMsiManager = new AutoUpdaterBundleMsiManager(cachedObrotroEdgeBootstrapperPath, installedMsis, this, _bundleCodeRetriever, _logger);
            autoUpdaterBundleMsiManager.RemoveLeftoverMsis();
        }

        private async Task<UpgradeResponse> UninstallBootstrapperInternal(AgentProcessesModel agentProcessesModel, IInstallationManager installationManager, CancellationToken cancellationToken)
        {
            // Times the uninstall for the log. DateTime.Now minus the elapsed time also gives
            // roughly when this method started, which is used to find this run's install logs.
            var sw = Stopwatch.StartNew();
            string errorText = null;
            if (IsSomethingInstalling(out string reason))
            {
                _logger.Log.Error(reason);
                return new UpgradeResponse(UpgradeStatus.InstallingSomething, reason);
            }

            // The uninstall always targets this fixed bundle id, whatever bundles or MSIs are
            // installed.
            int exitCode = await Task.Run(() => installationManager.RunUninstallCommand("{9102F0E8-8E6B-467E-A194-2B2DFFA8857A}"), cancellationToken).ConfigureAwait(false);

            // Exit code -1 is treated as "another installation is running" (see
            // DoAfterWindowsInstallerOperation), so no duration is logged for it.
            if (exitCode != -1)
            {
                _logger.Log.Information(Resources.BootstrapperUninstallTime, sw.ElapsedMilliseconds / 1000);
            }
            // Runs before the result is logged, so a forced restart and its wait happen before the
            // success or failure line is written. The process list lets it check whether services
            // are still present.
            var uninstallUpgradeStatus = await DoAfterWindowsInstallerOperation(exitCode, WindowsInstallerOperation.Uninstall, agentProcessesModel?.Items.ToList(), cancellationToken).ConfigureAwait(false);

            // 0, -1 and 3010 are the non-failure codes. For any other code, the failure text is
            // logged and returned with the status. For example, 1603 gives UninstallFailed with
            // text, and 3010 gives Success with null text.
            if (exitCode != 0 && exitCode != -1 && exitCode != 3010)
            {
                errorText = string.Format(Resources.BootstrapperUninstallFailed, CoreConsts.BootstrapperExeName, exitCode);
                _logger.Log.Error(errorText);
            }
            else
            {
                _logger.Log.Information(Resources.BootstrapperUninstallSuccess, CoreConsts.BootstrapperExeName, string.Join(", ", _loggingManager.GetLatestInstallLogFiles(DateTime.Now - sw.Elapsed)?.Select(f => f.FullName) ?? Enumerable.Empty<string>()));
            }

            var uninstallUpgradeResponse = new UpgradeResponse(uninstallUpgradeStatus, errorText);
            return uninstallUpgradeResponse;
        }

        /// <summary>
        /// For each line, three independent tests run. A "MainEngineThread is returning 1618" line
        /// gives its last space-separated word, 1618. "is already installed" adds 1604. A "Note: 1:
        /// 1920" match gives the first run of three or four digits inside it, 1920. ReadAllLines
        /// loads each whole file; a null file list gives an empty set.
        /// </summary>
        private IEnumerable<int> GetBootstrapperServiceLogErrorCodes(DateTime installTime)
        {
            var filesWithinTime = _loggingManager.GetLatestInstallLogFiles(installTime);
            var bundleLogs = filesWithinTime?.Where(x => IsBootstrapperServiceLog(x.FullName)).Select(x => x.FullName);
            var errorCodes = new HashSet<int>();
            if (bundleLogs == null)
            {
                _logger.Log.Error("Could not find install logs.");
                return errorCodes;
            }
            foreach (var log in bundleLogs)
            {
                var lines = System.IO.File.ReadAllLines(log);
                foreach (var line in lines)
                {
                    if (line.Contains("MainEngineThread is returning"))
                    {
                        var parts = line.Split();
                        if (int.TryParse(parts[parts.Length - 1], out int errorCode) && _allErrorCodes.Contains(errorCode))
                        {
                            errorCodes.Add(errorCode);
                        }
                    }

                    if (line.Contains("is already installed"))
                    {
                        errorCodes.Add(AlreadyInstalledErrorCode);
                    }

                    var rangeMatch = McRegex.Match(line);
                    if (rangeMatch.Success)
                    {
                        var codeMatch = CodeRegex.Match(rangeMatch.Value);
                        if (codeMatch.Success && int.TryParse(codeMatch.Value, out var code) && _allErrorCodes.Contains(code))
                        {
                            errorCodes.Add(code);
                        }
                    }
                }
            }
            return errorCodes;
        }

        /// <summary>
        /// Lines are streamed, and the same code seen many times is kept once in the set. For
        /// "ErrorCode=1618, x" the digits between '=' and the next comma are parsed; with no comma,
        /// the rest of the line is used.
        /// </summary>
        private IEnumerable<int> GetBundleLogErrorCodes(DateTime installTime)
        {
            var filesWithinTime = _loggingManager.GetLatestInstallLogFiles(installTime);
            var bundleLogs = filesWithinTime?.Where(x => IsBundleLog(x.FullName)).Select(x => x.FullName);
            var errorCodes = new HashSet<int>();
            if (bundleLogs == null)
            {
                _logger.Log.Error("Could not find install logs.");
                return errorCodes;
            }
            foreach (var log in bundleLogs)
            {
                foreach (var line in System.IO.File.ReadLines(log))
                {
                    if (line.Contains("ErrorCode="))
                    {
                        var firstIndex = line.IndexOf("ErrorCode=", StringComparison.Ordinal) + "ErrorCode=".Length;
                        var lastComma = line.IndexOf(',', firstIndex);
                        if (lastComma < 0)
                        {
                            lastComma = line.Length;
                        }
                        if (int.TryParse(line.Substring(firstIndex, lastComma - firstIndex), out var errorCode))
                        {
                            if (_allErrorCodes.Contains(errorCode))
                                errorCodes.Add(errorCode);
                        }
                    }

                    // For a "result: " line, the first "0x" followed by eight non-space characters
                    // is taken and its last four are read as hex. For example, 0x00000652 gives
                    // 0652, which is 1618.
                    if (line.Contains("result: "))
                    {
                        var match = HexMcRegex.Match(line);
                        if (match.Success)
                        {
                            var resultCode = match.ToString();
                            if (int.TryParse(resultCode.Substring(resultCode.Length - 4, 4), System.Globalization.NumberStyles.HexNumber, System.Globalization.NumberFormatInfo.InvariantInfo, out var errorCode))
                            {
                                if (_allErrorCodes.Contains(errorCode))
                                    errorCodes.Add(errorCode);
                            }
                        }
                    }

                    // A pending-restart message has no number of its own, so it is recorded as
                    // RebootRequiredErrorCode to take the reboot path.
                    if (line.Contains("restart is pending"))
                    {
                        errorCodes.Add(RebootRequiredErrorCode);
                    }
                }
            }
            return errorCodes;
        }

        /// <summary>
        /// Contains is applied to the whole path, so the substrings can match in folder names too.
        /// A bundle log has the required prefix and neither suffix, nor "rollback".
        /// </summary>
        private bool IsBundleLog(string logName)
        {
            return !logName.Contains(RollbackFilePath)
                && !logName.Contains(BootstrapperServiceLogName)
                && !logName.Contains(AutoUpdaterLogName)
                && logName.Contains("GALNOZOConnector_");
        }

        /// <summary>
        /// The service-log suffixes do not overlap: "_x64.log" does not contain "_64.log". Together
        /// with IsBundleLog, this puts each non-rollback file with the prefix into exactly one
        /// scanner.
        /// </summary>
        private bool IsBootstrapperServiceLog(string logName)
        {
            return !logName.Contains(RollbackFilePath)
                && (logName.Contains(BootstrapperServiceLogName) || logName.Contains(AutoUpdaterLogName))
                && logName.Contains("GALNOZOConnector_");
        }

        /// <summary>
        /// Static and compiled, so they are shared by all instances. Each match throws
        /// RegexMatchTimeoutException if it runs longer than two seconds.
        /// </summary>
        private static readonly Regex McRegex = new Regex("Note: 1: \\d{3,4}", RegexOptions.Compiled, TimeSpan.FromMilliseconds(2000));
        private static readonly Regex CodeRegex = new Regex("\\d{3,4}", RegexOptions.Compiled, TimeSpan.FromMilliseconds(2000));
        private static readonly Regex HexMcRegex = new Regex("0x\\S{8}", RegexOptions.Compiled, TimeSpan.FromMilliseconds(2000));

        /// <summary>
        /// ServiceController accepts this display name. A restart is attempted only when CanStop is
        /// true; otherwise success is still logged if the service is already running. Timeouts from
        /// WaitForStatus and any other exception are caught and logged, so the caller never sees an
        /// error.
        /// </summary>
        private void RestartInstallerService()
        {
            try
            {
                using (var controller = new ServiceController("Windows Installer"))
                {
                    if (controller.CanStop)
                    {
                        controller.Stop();
                        controller.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromMinutes(2));
                        controller.Start();
                        controller.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromMinutes(2));
                    }

                    if (controller.Status == ServiceControllerStatus.Running)
                    {
                        _logger.Log.Information("Successfully restarted Installer service");
                        return;
                    }
                }

                _logger.Log.Error("Failed to start Windows Installer Service");
            }
            catch (Exception e)
            {
                _logger.Log.Error("Failed to start Windows Installer Service: " + e.Message);
            }
        }

        /// <summary>
        /// regedit /s imports the file without a prompt. The method waits for regedit to exit but
        /// does not read its exit code.
        /// </summary>
        private void RestoreAgentFoundationRegistryValues()
        {
            if (!IsOwnedByAdministrators(_registryExportPath))
            {
                _logger.Log.Error("Registry export file is missing or not owned by SYSTEM or Administrators. Skipping registry restore.");
                return;
            }

            var processStartInfo = new System.Diagnostics.ProcessStartInfo("regedit.exe", "/s \"" + _registryExportPath + "\"");
            var registryDeleteProcess = System.Diagnostics.Process.Start(processStartInfo);
            registryDeleteProcess?.WaitForExit();
        }

        /// <summary>
        /// The owner must be LocalSystem or BUILTIN\Administrators. A missing file or any error
        /// reading the ACL returns false, which makes the restore skip.
        /// </summary>
        private bool IsOwnedByAdministrators(string path)
        {
            try
            {
                if (!System.IO.File.Exists(path))
                {
                    return false;
                }

                var owner = System.IO.FileSystemAclExtensions.GetAccessControl(new System.IO.FileInfo(path), AccessControlSections.Owner).GetOwner(typeof(SecurityIdentifier)) as SecurityIdentifier;
                return owner != null
                    && (owner.IsWellKnown(WellKnownSidType.LocalSystemSid) || owner.IsWellKnown(WellKnownSidType.BuiltinAdministratorsSid));
            }
            catch (Exception e)
            {
                _logger.Log.Error("Failed to read owner of registry export file: " + e.Message);
                return false;
            }
        }

        private AgentProcessesModel GetAgentProcesses(string installerLocation)
        {
            var agentProcessesRetriever = new AgentProcessesRetriever(_logger);
            var agentProcessModels = agentProcessesRetriever.GetAgentProcessModels(installerLocation);
            return new AgentProcessesModel { Items = agentProcessModels };
        }

        /// <summary>
        /// IsRestartPending is evaluated even when force is true, so its reason is still logged.
        /// After a successful command the wait is MachineRestartInterval × 10,000 ms; for example,
        /// 30 gives 300,000 ms. If the command fails, there is no wait.
        /// </summary>
        private async Task RestartMachineIfRequired(string message, string logMessage, CancellationToken cancellationToken, bool force = false)
        {
            if (IsRestartPending() || force)
            {
                int failedRestartRetryInterval = _windowsInstallerSettings.MachineRestartInterval;
                int returnValue = ShutdownCommand(message, failedRestartRetryInterval);
                if (returnValue == 0)
                {
                    _logger.Log.Information($"Restarting the machine in {failedRestartRetryInterval} seconds for reason {logMessage}");
                    await Task.Run(() => Task.Delay(failedRestartRetryInterval * 1000 * 10, cancellationToken), cancellationToken).ConfigureAwait(false);
                }
                else
                {
                    _logger.Log.Information($"Restarting the machine command failed with exit code {returnValue}");
                }
            }
            else
            {
                _logger.Log.Information("Restarting the machine is not required");
            }
        }

        /// <summary>
        /// Returns 0 only when the privileged client reports success. A null message returns 1
        /// without calling the client, and an exception returns 3; the caller treats every non-zero
        /// value as failure.
        /// </summary>
        private int ShutdownCommand(string message, int secondsBeforeRestart)
        {
            if (message == null)
            {
                return 1;
            }

            try
            {
                _logger.Log.Information($"In {nameof(BootstrapperInstallationManager)} ShutdownCommand called");
                return _privilegedCmdClient.RestartCommand(message, secondsBeforeRestart);
            }
            catch (Exception ex)
            {
                _logger.Log.Error("PrivilegedCmdHandler RestartCommand failed: " + ex.Message);
                return 3;
            }
        }

        /// <summary>
        /// The reason is logged only when a restart is pending.
        /// </summary>
        private bool IsRestartPending()
        {
            var result = RegistryHelper.IsRestartPending(out var reason);
            if (result)
            {
                _logger.Log.Information("Reboot Required Reason: " + reason);
            }
            return result;
        }

        /// <summary>
        /// For example: exit 0 or -1 gives Success with no reboot. Install with 3010 reboots,
        /// unless auto reboot is disabled, and gives Success. Uninstall with 1603 while services
        /// are still present reboots and gives UninstallFailed. Install with 1603 gives
        /// InstallFailed with no reboot.
        /// </summary>
        private async Task<UpgradeStatus> DoAfterWindowsInstallerOperation(int exitCode,
                                                                           WindowsInstallerOperation operation,
                                                                           IList<AgentProcessModel> agentProcessModels,
                                                                           CancellationToken cancellationToken)
        {
            // if exit code is success(0) or some other thread is installing something(-1) then no need to restart.
            if (exitCode == 0 || exitCode == -1)
            {
                return UpgradeStatus.Success;
            }

            var needsReboot = ((exitCode == 3010)
                               || AreWindowsServicesPresentAfterUninstall(exitCode, operation, agentProcessModels));

            _logger.Log.Information($"DoAfterWindowsInstallerOperation, needsReboot={needsReboot}, exitCode={exitCode}");
            if (needsReboot && !_settings.DisableAutoReboot)
            {
                var reason = operation == WindowsInstallerOperation.Install ? Resources.RestartAfterInstall : Resources.RestartAfterUninstall;
                await RestartMachineIfRequired(reason, reason, cancellationToken, true).ConfigureAwait(false);
            }

            return exitCode == 3010 ? UpgradeStatus.Success : (operation == WindowsInstallerOperation.Install ? UpgradeStatus.InstallFailed : UpgradeStatus.UninstallFailed);
        }

        /// <summary>
        /// The services check applies only to an uninstall with a process list. Any other call logs
        /// its inputs and returns false, so it never causes a reboot by itself.
        /// </summary>
        private bool AreWindowsServicesPresentAfterUninstall(int exitCode,
                                                             WindowsInstallerOperation operation,
                                                             IList<AgentProcessModel> agentProcessModels)
        {
            //Checking the eligible stop for all three services and if anyone of the service matches still will have to hold by not to proceed with machine reboot.
            if (agentProcessModels != null && operation == WindowsInstallerOperation.Uninstall)
            {
                var services = _agentServicesManager.GetAgentServicesInfo(agentProcessModels
                    .Select(s => new WindowsInstaller.Services.AgentServiceInfo { ProcessName = s.ProcessName, ServiceName = s.ServiceName })
                    .ToList());

                return services.Any(s => s.Present);
            }

            _logger.Log.Information($"AreWindowsServicesPresentAfterUninstallFailure, {nameof(agentProcessModels)}={agentProcessModels?.Count}," +
                                    $" {nameof(exitCode)}={exitCode}, {nameof(operation)}={operation}");
            return false;
        }

        /// <summary>
        /// If the global mutex does not exist, this returns true at once. Otherwise it waits up to
        /// 15 minutes to acquire it and returns whether it did. Any exception is logged and counts
        /// as not ready.
        /// </summary>
        private bool WaitForOtherMsis()
        {
            try
            {
                return !Mutex.TryOpenExisting(@"Global\_MSIExecute", out var mutex) || mutex.WaitOne(TimeSpan.FromMinutes(15));
            }
            catch (Exception e)
            {
                _logger.Log.Error($"Error checking if other MSI/windows update are running: {e}");
                return false;
            }
        }

        /// <summary>
        /// reason is null whenever the result is false. None still waits on the installer mutex.
        /// WindowsUpdates blocks only if the query finds updates that are not installed, not hidden
        /// and not waiting for a reboot. WindowsInstaller blocks. Any other value blocks with the
        /// unexpected-error reason.
        /// </summary>
        private bool IsSomethingInstalling(out string reason)
        {
            reason = null;
            var result = _privilegedInstallOperationsCmdClient.IsWindowsUpdateRunningOrInstallingSomething();
            if (result == InstallingSomethingResult.None)
            {
                if (!WaitForOtherMsis())
                {
                    reason = "Something is being installed on the machine. Skipping install.";
                }
                return !string.IsNullOrEmpty(reason);
            }
            if (result == InstallingSomethingResult.WindowsUpdates)
            {
                var runningUpdates = _privilegedCmdClient.GetWindowsUpdates("IsInstalled=0 and IsHidden=0 and RebootRequired=0");
                if (runningUpdates != null && runningUpdates.Any())
                {
                    reason = $"Windows updates {string.Join(", ", runningUpdates.Select(u => u.KBArticleIDs))} are being installed. Skipping install.";
                    return true;
                }
                return false;
            }
            if (result == InstallingSomethingResult.WindowsInstaller)
            {
                reason = "Something is being installed on the machine. Skipping install.";
            }
            else
            {
                reason = "Encountered unexpected error. Skipping install.";
            }
            return true;
        }

        /// <summary>
        /// Null means the caller may go on. Otherwise the response says either that something is
        /// installing or that the restart manager has scheduled a reboot.
        /// </summary>
        private async Task<UpgradeResponse> RestartMachineIfRequired()
        {
            if (IsSomethingInstalling(out string reason))
            {
                _logger.Log.Error(reason);
                return new UpgradeResponse(UpgradeStatus.InstallingSomething, reason);
            }
            bool restarting = await _restartManager.RestartMachineIfRequired(Resources.RestartBeforeBootstrapperUpgrade, Resources.RestartBeforeBootstrapperUpgrade, _cancellationTokenSource.Token);
            if (restarting)
            {
                return new UpgradeResponse(UpgradeStatus.RebootScheduled, null);
            }

            return null;
        }

        /// <summary>
        /// returns the processes that should be killed which are the processes that doesnt have a service name and not AU service
        /// </summary>
        /// <param name="agentProcessesModel"></param>
        /// <param name="factory"></param>
        /// <returns></returns>
        public static List<string> GetProcessToKill(AgentProcessesModel agentProcessesModel, IProcessWrapperFactory factory = null)
        {
            var processToKillList = new List<string>();
            var processNames = agentProcessesModel.Items.Where(
                p => string.IsNullOrWhiteSpace(p.ServiceName) && !p.ProcessName.StartsWith("Obrotro.CloudServices.AutoUpdater.")).Select(p => p.ProcessName);

            var processWrapperFactory = factory ?? new ProcessWrapperFactory();

            processToKillList.AddRange(
                processNames.Where(processName => processWrapperFactory.GetProcessesByName(processName).Any()));

            return processToKillList;
        }

        /// <summary>
        /// kill process given in the list
        /// </summary>
        public void KillProcess(string message, List<string> processNames, IInstallationManager installationManager)
        {
            // An empty list does nothing. The result of KillProcesses is only logged; callers
            // continue either way.
            if (!processNames.Any())
            {
                return;
            }

            _logger.Log.Information($"{message} UninstallBootstrapper will kill the following processes : {string.Join(",", processNames)}");
            var processesKilled = installationManager.KillProcesses(processNames);
            _logger.Log.Error($"{message} UninstallBootstrapper kill processes operation {(processesKilled ? "succeeded" : "failed")} processes : {string.Join(",", processNames)}");
        }
    }
}
