/*
 * Runs privileged host operations for the agent: installing and uninstalling MSI packages and
 * bundles, scheduling self-upgrades, restarting the machine, changing Windows services, querying
 * Windows Update, and serving registry, event log, file system and health-metric commands. The
 * file-based install entry points first require an absolute path and a valid signature, then call
 * DoBeforeAnyInstallOrUninstallOperation, then launch the installer through RunCommand, which
 * waits for exit and returns the exit code. The in-place upgrade and one connector uninstall route
 * instead write a temporary batch script that stops the agent services, runs the installer and
 * deletes itself. That script is launched without waiting, and the shared CancellationTokenSource
 * is cancelled. The bootstrapper upgrade registers a scheduled task that runs an updater copied to
 * a temp folder. Many public methods open a log transaction and turn exceptions into numeric codes
 * or result objects rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Obrotro.CloudServices.AgentFoundation.Common;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.EventViewer;
using Obrotro.CloudServices.AgentFoundation.Common.FileSystem;
using Obrotro.CloudServices.AgentFoundation.Common.Install;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.MsiProducts;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData;
using Obrotro.CloudServices.AgentFoundation.Common.Models.WindowsUpdates;
using Obrotro.CloudServices.AgentSystem.HealthData;
using Obrotro.CloudServices.AgentSystem.Properties;
using Obrotro.CloudServices.WindowsInstaller.Tools;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using Newtonsoft.Json;
using Obrotro.CloudServices.SetupTools.Security.Cryptography;
using System.Text.RegularExpressions;
using Obrotro.CloudServices.AgentSystem.Tools.HealthData;
using Obrotro.CloudServices.AgentSystem.Tools.HealthData.Models.PerformanceCounter;
using Obrotro.CloudServices.AgentSystem.FileSystem;
using Obrotro.CloudServices.AgentSystem.TaskScheduler;

namespace Obrotro.CloudServices.AgentSystem.Contracts
{
    /// <summary>
    /// Optional process, service and registry collaborators fall back to real implementations, so
    /// fakes can be injected. The registry is the exception: it stays null until
    /// GetAgentFoundationFullRegKeyPath needs one, and it is passed to RegistryHelper calls as is.
    /// </summary>
    internal sealed class PrivilegedCmdProvider : IPrivilegedCmdProvider
    {
        private const string QuietReconfigureFalseArguments = "/q /Reconfigure:false /norestart";
        /// <summary>
        /// Shared with the hosting service. RunCommandFromFile cancels it after launching an
        /// uninstall or upgrade batch, so the running agent shuts down while the batch works. It
        /// may be null, which the null-conditional call there tolerates.
        /// </summary>
        private readonly CancellationTokenSource _cancellationTokenSource;
        private readonly ILogContext _logContext;
        private readonly IProcessWrapperFactory _processWrapperFactory;
        /// <summary>
        /// Not readonly because GetAgentFoundationFullRegKeyPath replaces a null value with a
        /// RegistryWrap on first use. Before that, RegistryHelper receives null from every call
        /// that passes this field.
        /// </summary>
        private IRegistry _registry;
        private readonly IServiceControllerFactory _serviceControllerFactory;
        private readonly ISettings _settings;
        /// <summary>
        /// Supplies the per-process metrics that GetMetricsHealthData appends after filtering the
        /// requested agent processes against the processes actually running.
        /// </summary>
        private readonly IProcessMetricsContainer _processMetricsContainer;
        /// <summary>
        /// Built in the constructor rather than injected. RestartCommand asks it before every
        /// reboot and returns -1 without rebooting once the limit is reported reached.
        /// </summary>
        private readonly RebootLimitCheck _rebootCheck;

        // After installing the new MSI, both the ConnectorWatchDogService OnStart and OnStop() methods will be called,
        // which will uninstall the current connector and corrupt the install.  OnStop() will run first because both logger and connector services
        // will have different service names after the install.  So by stopping the old services now, we then restart those old services
        // after the new MSI is installed by the in-place upgrade batch script
        private static readonly string[] InPlaceUpgradeStopServiceNames = new[]
        {
            "ObrotroWorkspaceCloudAgentWatchDog",
            "ObrotroWorkspaceCloudAgentLogger",
            "ObrotroWorkspaceCloudAgentSystem"
        };

        /// <summary>
        /// Computed once per instance. Plain concatenation works because Path.GetTempPath returns a
        /// path ending in a separator. ExportRegistryKey deletes and rewrites this file on each
        /// bootstrapper upgrade.
        /// </summary>
        private readonly string _registryExportPath = Path.GetTempPath() + "export.reg";
        /// <summary>
        /// Relative to HKLM and ending in a backslash. BootstrapperUpgradeWorker reads its Location
        /// value to find the folder it copies into the temp directory.
        /// </summary>
        private const string AutoUpdaterInstallRegistry = @"SOFTWARE\Obrotro\CloudServices\Install\AutoUpdater\";
        /// <summary>
        /// FileSystemHelper resolves every delete, content and permission request from
        /// ExecuteFileSystemApiCommand against this root.
        /// </summary>
        private const string FileSystemRootPath = @"C:\ProgramData\Obrotro\WorkspaceCloud";

        /// <summary>
        /// RunUninstallCommand compares ids against this product code. A match is routed through
        /// UninstallConnectorWorker's batch script instead of launching the uninstaller directly.
        /// </summary>
        private const string ConnectorProductCodeNonUpgradeable = "{9102F0E8-8E6B-467E-A194-2B2DFFA8857A}";
        /// <summary>
        /// Value names read from a product's Uninstall registry key. In GetInstalledProducts, a
        /// non-null BundleUpgradeCode is what marks an entry as a bundle, and DisplayName doubles
        /// as the product name.
        /// </summary>
        private const string BundleUninstallKeyFieldBundleUpgradeCode = "BundleUpgradeCode";
        private const string BundleUninstallKeyFieldBundleVersion = "BundleVersion";
        private const string BundleDisplayName = "DisplayName";
        /// <summary>
        /// The updater executable is expected inside an Updater subfolder of the copied AutoUpdater
        /// directory. Both task names are deleted before upgrades, and only AutoUpdaterTaskName is
        /// registered again by BootstrapperUpgradeWorker.
        /// </summary>
        private const string AutoUpdaterExeName = "Obrotro.CloudServices.AutoUpdater.Updater.exe";
        private const string AutoUpdaterTaskName = "AutoUpdateTask";
        private const string AutoUpdateLoggerTaskName = "AutoUpdateLoggerTask";
        private const string UpdaterFolderName = "Updater";
        
        /// <summary>
        /// Accepts only braced GUID key names, case-insensitively, so
        /// {0a1b2c3d-1111-2222-3333-444455556666} matches while unbraced or descriptive Uninstall
        /// key names are skipped by GetInstalledProducts. Each match is bounded by a two-second
        /// timeout.
        /// </summary>
        private static readonly Regex SubKeyRegex = new Regex("^\\{[A-F0-9]{8}-(?:[A-F0-9]{4}-){3}[A-F0-9]{12}\\}$", RegexOptions.Compiled|RegexOptions.IgnoreCase, TimeSpan.FromMilliseconds(2000));

        /// <summary>
        /// Only logContext is null-checked; a null value throws before any field is set. The
        /// process and service factories default to real implementations, a null registry stays
        /// null, and the reboot check always uses a new RegistryHelperWrapper.
        /// </summary>
        public PrivilegedCmdProvider(ILogContext logContext, CancellationTokenSource cancellationTokenSource, ISettings settings, IProcessMetricsContainer processMetricsContainer, IProcessWrapperFactory processWrapperFactory = null, IRegistry registry = null, IServiceControllerFactory serviceControllerFactory = null)
        {
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            _cancellationTokenSource = cancellationTokenSource;
            _logContext = logContext;
            _settings = settings;
            _processWrapperFactory = processWrapperFactory ?? new ProcessWrapperFactory();
            _registry = registry;
            _serviceControllerFactory = serviceControllerFactory ?? new ServiceControllerFactory();
            _processMetricsContainer = processMetricsContainer;
            _rebootCheck = new RebootLimitCheck(logContext, new RegistryHelperWrapper());
        }

        /// <summary>
        /// Runs a signed bundle executable with the quiet switches and returns its exit code. A
        /// relative path makes IsPathRooted throw, and the catch returns 1603 because result is
        /// still 0. An unsigned or unreadable file also returns 1603, before mmc.exe is killed or
        /// anything is started.
        /// </summary>
        public int RunInstallCommand(string path)
        {
            using (_logContext.Transaction.Start())
            {
                _logContext.Log.Information("PrivilegedCmdProvider.RunInstallCommand('" + path + "')");
                var result = 0;
                try
                {
                    var filePath = IsPathRooted(path);
                    if (!IsFileSignatureValid(filePath))
                    {
                        return 1603;
                    }

                    // Reached only after path and signature checks pass, so a rejected file never
                    // triggers the taskkill.
                    DoBeforeAnyInstallOrUninstallOperation();
                    _logContext.Log.Information("Use command " + filePath + $":{QuietReconfigureFalseArguments}");
                    result = RunCommand(filePath, QuietReconfigureFalseArguments);
                    _logContext.Log.Information(string.Format("Install returns code {0}", result));

                    return result;
                }
                catch (Exception ex)
                {
                    _logContext.Log.Error("PrivilegedCmdProvider.RunInstallCommand Error: " + ex.Message);
                    // If RunCommand already returned a non-zero code before the exception, that
                    // code is kept; otherwise the failure is reported as 1603. The same pattern is
                    // used by the other install and uninstall methods.
                    return result != 0 ? result : 1603;
                }
            }
        }

        /// <summary>
        /// Accepts a product code or a bundle id and picks one of three routes. The listed
        /// connector code goes through a self-deleting batch script. An unbraced GUID goes to
        /// MsiExec /x. A braced id uses the executable quoted in its registry uninstall string,
        /// with /uninstall and the quiet switches. A missing uninstall string or an unparsable id
        /// returns -1 without running anything.
        /// </summary>
        public int RunUninstallCommand(string bundleId)
        {
            using (_logContext.Transaction.Start())
            {
                _logContext.Log.Information("PrivilegeCmdProvider.RunUninstallCommand('" + bundleId + "')");
                var result = 0;
                try
                {
                    // The comparison ignores case, so a lower-case spelling of the connector code
                    // also takes the batch-script route.
                    if (string.Equals(bundleId, ConnectorProductCodeNonUpgradeable, StringComparison.OrdinalIgnoreCase))
                    {
                        // For the connector, the whole uninstall string, arguments included, is
                        // written unchanged into the batch script. The null version lets
                        // RegistryHelper choose the entry.
                        var uninstallerCmd = RegistryHelper.GetUninstallString(bundleId, null, _registry);

                        if (string.IsNullOrEmpty(uninstallerCmd))
                        {
                            _logContext.Log.Information("Did not find uninstall string from registry: {0}", bundleId);
                            return -1;
                        }

                        DoBeforeAnyInstallOrUninstallOperation();
                        result = UninstallConnectorWorker(uninstallerCmd);
                    }
                    else
                    {
                        string uninstaller, switches;

                        // An id counts as unbraced only when it neither starts with '{' nor ends
                        // with '}'. An empty or null id throws on this index and comes back as
                        // 1603 through the catch.
                        if (bundleId[0] != '{' && bundleId[bundleId.Length - 1] != '}')
                        {
                            if (!Guid.TryParse(bundleId, out var productGuid))
                            {
                                return -1;
                            }

                            uninstaller = "MsiExec.exe";
                            // The B format puts braces back around the parsed GUID, so input
                            // 0a1b2c3d-1111-2222-3333-444455556666 becomes /x
                            // {0a1b2c3d-1111-2222-3333-444455556666} /qn.
                            switches = $"/x {productGuid:B} /qn";
                        }
                        else
                        {
                            var uninstallerCmd = RegistryHelper.GetUninstallString(bundleId, null, _registry);

                            if (string.IsNullOrEmpty(uninstallerCmd))
                            {
                                _logContext.Log.Information("Did not find uninstall string from registry: {0}", bundleId);
                                return -1;
                            }

                            // Takes the text between the first pair of double quotes, so
                            // "C:\Cache\setup.exe" /uninstall yields C:\Cache\setup.exe, and the
                            // registry's own arguments are dropped. A string with no quote has no
                            // element 1, throws, and returns 1603.
                            uninstaller = uninstallerCmd.Split('\"')[1];
                            switches = $"/uninstall {QuietReconfigureFalseArguments}";
                        }

                        if (string.IsNullOrWhiteSpace(uninstaller) || string.IsNullOrWhiteSpace(switches))
                        {
                            return -1;
                        }

                        DoBeforeAnyInstallOrUninstallOperation();
                        result = RunCommand(uninstaller, switches);
                    }
                    _logContext.Log.Information(string.Format("Uninstall returns code {0}", result));

                    return result;
                }
                catch (Exception ex)
                {
                    _logContext.Log.Error("PrivilegeCmdProvider.RunUninstallCommand Error: " + ex.Message);
                    return result != 0 ? result : 1603;
                }
            }
        }

        /// <summary>
        /// Runs msiexec /I on a signed MSI and writes a verbose log under the configured
        /// install-log folder. The log name comes from productName, or from the file name without
        /// extension when productName is null. For example, C:\pkgs\Agent Setup.msi with no product
        /// name gives a log name ending in _Agent_Setup.log.
        /// </summary>
        public int InstallMsi(string path, string productName)
        {
            using (_logContext.Transaction.Start())
            {
                _logContext.Log.Information("PrivilegedCmdProvider.InstallMsi('" + path + "')");
                var result = 0;

                try
                {
                    path = IsPathRooted(path);
                    var logPath = GetLogPath(productName ?? Path.GetFileNameWithoutExtension(path));
                    // The package and log paths are quoted so spaces survive, and /L*V asks
                    // msiexec for a verbose log of every message type.
                    var arg = $"/I \"{path}\" /qn /L*V \"{logPath}\"";
                    if (!IsFileSignatureValid(path))
                    {
                        return 1603;
                    }
                    DoBeforeAnyInstallOrUninstallOperation();
                    _logContext.Log.Information("InstallMsi using MsiExec.exe:" + arg);
                    result = RunCommand("MsiExec.exe", arg);
                    _logContext.Log.Information(string.Format("InstallMsi returns code {0}", result));
                    return result;
                }
                catch (Exception ex)
                {
                    _logContext.Log.Error("PrivilegedCmdProvider.InstallMsi Error: " + ex.Message);
                    return result != 0 ? result : 1603;
                }
            }
        }

        /// <summary>
        /// Removes an MSI by product code through msiexec /x with a verbose log, and unlike
        /// InstallMsi it checks no signature. productName must be non-null because GetLogPath
        /// splits it. A null name throws inside the try and returns 1603 before mmc.exe is killed.
        /// </summary>
        public int UninstallMsi(Guid productCode, string productName)
        {
            using (_logContext.Transaction.Start())
            {
                _logContext.Log.Information($"PrivilegeCmdProvider.UninstallMsi('{productCode}')");
                var result = 0;

                try
                {
                    var logPath = GetLogPath(productName);
                    var arg = $"/x {productCode:B} /qn /L*V {logPath}";

                    DoBeforeAnyInstallOrUninstallOperation();
                    result = RunCommand("MsiExec.exe", arg);
                    _logContext.Log.Information(string.Format("Uninstall MSI returns code {0}", result));

                    return result;
                }
                catch (Exception ex)
                {
                    _logContext.Log.Error("PrivilegeCmdProvider.UninstallMsi Error: " + ex.Message);
                    return result != 0 ? result : 1603;
                }
            }
        }

        /// <summary>
        /// Executes a bundle
        /// </summary>
        /// <param name="command">Bundle Command</param>
        /// <returns> Bundle Operation Result </returns>
        public BundleOperationResult ExecuteBundleOperationCommand(BundleOperationCommand command)
        {
            // Operation is fixed to Uninstall, and this object is returned on every path. Failures
            // set ExitCode to -1 or 1603 and usually fill Message; otherwise ExitCode holds the
            // uninstaller's exit code.
            var result = new BundleOperationResult { Operation = BundleOperation.Uninstall };

            using (_logContext.Transaction.Start())
            {
                _logContext.Log.Information("PrivilegeCmdProvider.ExecuteBundleOperationCommand('" + command?.BundleUpgradeCode + "')");

                var returncode = 0;
                try
                {
                    // With a product code, the bundle upgrade code (a string array, whose first
                    // entry is used) and the version are read from that product's uninstall key.
                    // Without one, the command's own BundleUpgradeCode and Version are used. A
                    // null command leaves both null, so the validation below throws and the result
                    // gets 1603.
                    var bundleId = string.IsNullOrEmpty(command?.ProductCode) ? command?.BundleUpgradeCode : ((string[])RegistryHelper.GetBundlePropertyByProductId(command.ProductCode, BundleUninstallKeyFieldBundleUpgradeCode, _registry).Value)[0] ?? "";
                    var bundleVersion = string.IsNullOrEmpty(command?.ProductCode) ? command?.Version : $"{RegistryHelper.GetBundlePropertyByProductId(command.ProductCode, BundleUninstallKeyFieldBundleVersion, _registry).Value}";

                    // Throws when the target matches the installed watchdog version and the
                    // current connector display name, so the API call cannot remove that bundle.
                    // The exception message becomes the result Message, with ExitCode 1603.
                    ValidateCurrentBootstrapperUninstall(bundleId, bundleVersion);

                    var uninstallerCmd = RegistryHelper.GetUninstallString(bundleId, bundleVersion, _registry);

                    if (string.IsNullOrEmpty(uninstallerCmd))
                    {
                        _logContext.Log.Information("Did not find uninstall string from registry: {0}", command?.BundleUpgradeCode);
                        result.ExitCode = -1;
                        result.Message = "Did not find uninstall string from registry: " + command?.BundleUpgradeCode;
                    }
                    else
                    {
                        // Uses the same quote splitting as RunUninstallCommand. The registry's
                        // switches are replaced by /uninstall plus the quiet switches.
                        var uninstaller = uninstallerCmd.Split('\"')[1];
                        var switches = $"/uninstall {QuietReconfigureFalseArguments}";

                        if (string.IsNullOrWhiteSpace(uninstaller) || string.IsNullOrWhiteSpace(switches))
                        {
                            result.ExitCode = -1;
                        }

                        DoBeforeAnyInstallOrUninstallOperation();
                        returncode = RunCommand(uninstaller, switches);
                        _logContext.Log.Information(string.Format("Uninstall returns code {0}", returncode));
                        result.ExitCode = returncode;
                    }
                }
                catch (Exception ex)
                {
                    _logContext.Log.Error("PrivilegeCmdProvider.RunUninstallCommand Error: " + ex.Message);
                    result.ExitCode = returncode != 0 ? returncode : 1603;
                    result.Message = ex.Message;
                }
            }
            return result;
        }

        /// <summary>
        /// Schedules a forced reboot through shutdown.exe unless the reboot limit has been reached.
        /// In that case it returns -1 without running anything. Otherwise it returns shutdown.exe's
        /// exit code, or an exception's HResult, with -1 when that is zero.
        /// </summary>
        public int RestartCommand(string message, int secondsBeforeRestart)
        {
            using (_logContext.Transaction.Start())
            {
                try
                {
                    _logContext.Log.Information("InAgentSystem PrivilegedCmdProvider RestartCommand called");
                    if (_rebootCheck.RebootLimitReached())
                    {
                        _logContext.Log.Information("In AgentSystem PrivilegedCmdProvider reboot limit reached");
                        return -1;
                    }

                    // P:4:2 - Reason graph for shutdown. Using following configuration to show "Other(Planned): Patch" as reason on Os.
                    // Major Reason (4) = Other (Planned)
                    // Minor Reason (2) = Patch
                    // https://docs.microsoft.com/en-us/previous-versions/windows/desktop/eventlogprov/win32shutdowntracker
                    var safeMessage = message?.Replace("\"", "'");
                    // /r restarts, /f closes applications without prompting, and /t sets the
                    // delay. For example, message Patch "A" with 60 seconds gives /r /f /c "Patch
                    // 'A'" /t 60 /d P:4:2.
                    return RunCommand("shutdown.exe", $"/r /f /c \"{safeMessage}\" /t {secondsBeforeRestart} /d P:4:2");
                }
                catch (Exception ex)
                {
                    _logContext.Log.Error("PrivilegeCmdProvider.RestartCommand Error: " + ex.Message);
                    return ex.HResult != 0 ? ex.HResult : -1;
                }
            }
        }

        /// <summary>
        /// Validates the installer, kills mmc.exe, deletes both auto-update tasks and hands off to
        /// InplaceUpgradeWorker. An empty name returns 1 and a bad signature returns 1603. On
        /// success the value is 0 from launching the batch, or 3 if the batch could not start; the
        /// installer's own outcome is not reported here, because it runs after this call returns.
        /// </summary>
        public int InPlaceUpgrade(string fileName)
        {
            using (_logContext.Transaction.Start())
            {
                _logContext.Log.Information("PrivilegedCmdProvider.InPlaceUpgrade('" + fileName + "')");

                if (string.IsNullOrEmpty(fileName))
                {
                    return 1;
                }

                if (!IsFileSignatureValid(fileName))
                {
                    return 1603;
                }

                try
                {
                    DoBeforeAnyInstallOrUninstallOperation();
                    TaskSchedulerOperations.DeleteTask(AutoUpdaterTaskName, _logContext);
                    TaskSchedulerOperations.DeleteTask(AutoUpdateLoggerTaskName, _logContext);

                    return InplaceUpgradeWorker(fileName);
                }
                catch (Exception ex)
                {
                    _logContext.Log.Error("PrivilegedCmdProvider.InPlaceUpgrade failed: " + ex.Message);
                    return ex.HResult != 0 ? ex.HResult : -1;
                }
            }
        }

        /// <summary>
        /// Uses the same name and signature checks and mmc.exe kill as InPlaceUpgrade, but
        /// schedules the updater instead of running the installer. 0 means the task was already
        /// enabled or was registered; 3 means scheduling failed.
        /// </summary>
        public int BootstrapperUpgrade(string bootstrapperInstallerFullPath, string backupBootstrapperInstallerFullPath, string logQueueConnectionString, string logQueueName, bool disableVersionCompare)
        {
            using (_logContext.Transaction.Start())
            {
                _logContext.Log.Information("PrivilegedCmdProvider.BootstrapperUpgrade('" + bootstrapperInstallerFullPath + "')");

                if (string.IsNullOrEmpty(bootstrapperInstallerFullPath))
                {
                    return 1;
                }

                if (!IsFileSignatureValid(bootstrapperInstallerFullPath))
                {
                    return 1603;
                }

                try
                {
                    DoBeforeAnyInstallOrUninstallOperation();
                    return BootstrapperUpgradeWorker(bootstrapperInstallerFullPath, backupBootstrapperInstallerFullPath, logQueueConnectionString, logQueueName, disableVersionCompare);
                }
                catch (Exception ex)
                {
                    _logContext.Log.Error("PrivilegedCmdProvider.BootstrapperUpgrade failed: " + ex.Message);
                    return ex.HResult != 0 ? ex.HResult : -1;
                }
            }
        }

        /// <summary>
        /// Returns true both when the task was deleted and when no task of that name existed; only
        /// an exception from Task Scheduler gives false. Only AutoUpdaterTaskName is removed here,
        /// whereas InPlaceUpgrade also deletes the logger task.
        /// </summary>
        public bool UnscheduleAutoUpdater()
        {
            try
            {
                using (var taskService = new TaskService())
                {
                    var autoUpdaterTask = taskService.GetTask(AutoUpdaterTaskName);
                    if (autoUpdaterTask == null)
                    {
                        return true;
                    }
                    taskService.RootFolder.DeleteTask(AutoUpdaterTaskName, true);
                    return true;
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("PrivilegedCmdProvider.UnscheduleAutoUpdater failed: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Searches through the Windows Update Agent COM API with the caller's criteria string and
        /// maps each hit to a WindowsUpdate. Any failure is logged, and the updates mapped so far
        /// are returned. An empty list can therefore mean either no match or an error.
        /// </summary>
        public IList<WindowsUpdate> GetWindowsUpdates(string criteria)
        {
            _logContext.Log.Information("PrivilegedCmdProvider.GetWindowsUpdates('" + criteria + "')");
            WUApiLib.UpdateSession updateSession = null;
            WUApiLib.IUpdateSearcher updateSearcher = null;
            WUApiLib.ISearchResult searchResult = null;

            var updates = new List<WindowsUpdate>();

            try
            {
                updateSession = new WUApiLib.UpdateSession();
                updateSearcher = updateSession.CreateUpdateSearcher();
                searchResult = updateSearcher.Search(criteria);

                // Each update's COM reference is released in its own finally right after mapping,
                // so a failure while mapping one entry still releases it before the outer catch
                // runs.
                for (var i = 0; i < searchResult.Updates.Count; i++)
                {
                    WUApiLib.IUpdate update = null;
                    try
                    {
                        update = searchResult.Updates[i];

                        // SupportUrl prefers the first MoreInfoUrls entry and falls back to
                        // SupportUrl. Categories and KB ids are joined with comma and space, so
                        // ids 5001 and 5002 become "5001, 5002". IsPresent and RebootRequired need
                        // the IUpdate2 interface and default to false without it.
                        updates.Add(new WindowsUpdate
                        {
                            Id = update.Identity.UpdateID,
                            Title = update.Title,
                            Description = update.Description,
                            Categories = string.Join(", ", from WUApiLib.ICategory c in update.Categories select c.Name),
                            SupportUrl = update.MoreInfoUrls.Cast<string>().FirstOrDefault() ?? update.SupportUrl,
                            KBArticleIDs = string.Join(", ", update.KBArticleIDs?.Cast<string>() ?? Enumerable.Empty<string>()),
                            MsrcSeverity = update.MsrcSeverity,
                            IsDownloaded = update.IsDownloaded,
                            IsPresent = (update as WUApiLib.IUpdate2)?.IsPresent ?? false,
                            RebootRequired = (update as WUApiLib.IUpdate2)?.RebootRequired ?? false
                        });
                    }
                    finally
                    {
                        if (update != null && Marshal.IsComObject(update))
                        {
                            Marshal.ReleaseComObject(update);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("PrivilegeCmdProvider.GetWindowsUpdates failed: " + ex.Message);
            }
            finally
            {
                // Released in reverse order of creation. Each release is guarded by a null check,
                // so a failure part way only releases the objects that were actually created.
                if (searchResult != null && Marshal.IsComObject(searchResult))
                {
                    Marshal.ReleaseComObject(searchResult);
                }
                if (updateSearcher != null && Marshal.IsComObject(updateSearcher))
                {
                    Marshal.ReleaseComObject(updateSearcher);
                }
                if (updateSession != null && Marshal.IsComObject(updateSession))
                {
                    Marshal.ReleaseComObject(updateSession);
                }
            }
            return updates;
        }

        /// <summary>
        /// Reads the whole history in one QueryHistory call, from index 0 for GetTotalHistoryCount
        /// entries, and skips entries with an empty title. Errors are logged and the entries
        /// gathered so far are returned.
        /// </summary>
        public IList<WindowsUpdateHistoryEntry> GetWindowsUpdatesHistory()
        {
            WUApiLib.UpdateSession updateSession = null;
            WUApiLib.IUpdateSearcher updateSearcher = null;
            WUApiLib.IUpdateHistoryEntryCollection updateHistory = null;
            var updates =
                new List<WindowsUpdateHistoryEntry>();

            try
            {
                updateSession = new WUApiLib.UpdateSession();
                updateSearcher = updateSession.CreateUpdateSearcher();
                var historyCount = updateSearcher.GetTotalHistoryCount();
                updateHistory = updateSearcher.QueryHistory(0, historyCount);

                for (var i = 0; i < historyCount; i++)
                {
                    WUApiLib.IUpdateHistoryEntry history = null;
                    try
                    {
                        history = updateHistory[i];

                        if (string.IsNullOrEmpty(history.Title))
                        {
                            continue;
                        }
                        // Operation and ResultCode are cast straight to the local enums, so those
                        // enums' numeric values must line up with the COM ones. Categories comes
                        // from IUpdateHistoryEntry2 and is an empty string without it.
                        updates.Add(new WindowsUpdateHistoryEntry
                        {
                            Id = history.UpdateIdentity.UpdateID,
                            Title = history.Title,
                            Description = history.Description,
                            SupportUrl = history.SupportUrl,
                            Categories = string.Join(", ", (history as WUApiLib.IUpdateHistoryEntry2)?.Categories.Cast<WUApiLib.ICategory>().Select(c => c.Name) ?? Enumerable.Empty<string>()),
                            Operation = (UpdateOperation)history.Operation,
                            Status = (OperationResultCode)history.ResultCode,
                            Date = history.Date
                        });

                    }
                    finally
                    {
                        if (history != null && Marshal.IsComObject(history))
                        {
                            Marshal.ReleaseComObject(history);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("PrivilegeCmdProvider.GetWindowsUpdatesHistory failed: " + ex.Message);
            }
            finally
            {
                if (updateHistory != null && Marshal.IsComObject(updateHistory))
                {
                    Marshal.ReleaseComObject(updateHistory);
                }
                if (updateSearcher != null && Marshal.IsComObject(updateSearcher))
                {
                    Marshal.ReleaseComObject(updateSearcher);
                }
                if (updateSession != null && Marshal.IsComObject(updateSession))
                {
                    Marshal.ReleaseComObject(updateSession);
                }
            }
            return updates;
        }

        /// <summary>
        /// Reports an install in progress when the TrustedInstaller service, checked first, or the
        /// msiserver service is running and reports CanStop as false. TrustedInstaller wins when
        /// both are busy. A missing service or an access error is logged and yields Error.
        /// </summary>
        public InstallingSomethingResult IsWindowsUpdateRunningOrInstallingSomething()
        {
            try
            {
                using (var trustedInstallerService = new ServiceController("TrustedInstaller"))
                {
                    if (trustedInstallerService.Status == ServiceControllerStatus.Running && !trustedInstallerService.CanStop)
                    {
                        return InstallingSomethingResult.WindowsUpdates;
                    }
                }
                using (var trustedInstallerService = new ServiceController("msiserver"))
                {
                    if (trustedInstallerService.Status == ServiceControllerStatus.Running && !trustedInstallerService.CanStop)
                    {
                        return InstallingSomethingResult.WindowsInstaller;
                    }
                }
                return InstallingSomethingResult.None;
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("PrivilegedCmdProvider.IsWindowsUpdateRunningOrInstallingSomething failed: " + ex.Message);
                return InstallingSomethingResult.Error;
            }
        }

        /// <summary>
        /// Checks the pending-restart markers through RegistryHelper first and asks the Windows
        /// Update Agent only when none is found; the reason string is ignored. Any exception is
        /// logged and reported as no reboot required.
        /// </summary>
        public bool IsSystemRebootRequired()
        {
            WUApiLib.SystemInformation systemInformation = null;
            try
            {
                string rebootReason;
                if (RegistryHelper.IsRestartPending(null, out rebootReason))
                {
                    return true;
                }

                systemInformation = new WUApiLib.SystemInformation();
                return systemInformation.RebootRequired;
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("PrivilegedCmdProvider.IsSystemRebootRequired failed: " + ex.Message);
                return false;
            }
            finally
            {
                if (systemInformation != null && Marshal.IsComObject(systemInformation))
                {
                    Marshal.ReleaseComObject(systemInformation);
                }
            }
        }

        /// <summary>
        /// Finds the service by case-insensitive name and applies the requested startup type and
        /// status. AutomaticDelayedStart always stops the service, whatever ServiceStatus says, and
        /// then sets the type. Other type changes set the type first and then the requested status.
        /// With no change, or with type None, only the status is applied. An unlisted service
        /// returns false.
        /// </summary>
        public bool UpdateServiceCommand(ServiceModel serviceModel, ServiceStatusType currentServiceStatus, ServiceStartupType currentServiceStartupType, TimeSpan timeout)
        {
            using (_logContext.Transaction.Start())
            {
                var service = _serviceControllerFactory.GetServices().FirstOrDefault(x => string.Equals(x.ServiceName, serviceModel.ServiceName, StringComparison.InvariantCultureIgnoreCase));

                if (service != null)
                {
                    if (serviceModel.Startuptype == ServiceStartupType.AutomaticDelayedStart)
                    {
                        // Both steps run even when the first fails, because each result is kept
                        // and combined only afterwards.
                        var changeStatusResult = ChangeServiceStatus(service, service.ServiceName,ServiceStatusType.Stopped, timeout);
                        var changeStartupResult = ChangeServiceStartupType(service, ServiceStartupType.AutomaticDelayedStart);

                        _logContext.Log.Information(changeStartupResult
                            ? "Service startup type changed successfully"
                            : "Service startup type did not change");

                        return changeStatusResult && changeStartupResult;
                    }

                    // For example, current Manual and requested Automatic with Running makes
                    // ChangeStartMode receive Automatic and then starts the service. If Manual is
                    // requested while the current type is already Manual, only the status step
                    // runs.
                    if (currentServiceStartupType != serviceModel.Startuptype &&
                        serviceModel.Startuptype != ServiceStartupType.None)
                    {
                        var changeStartupResult = ChangeServiceStartupType(service, serviceModel.Startuptype);
                        var changeStatusResult = ChangeServiceStatus(service, service.ServiceName,serviceModel.ServiceStatus, timeout);

                        _logContext.Log.Information(changeStartupResult
                             ? "Service startup type changed successfully"
                             : "Service startup type did not change");

                        return changeStatusResult && changeStartupResult;
                    }

                    return ChangeServiceStatus(service, service.ServiceName, serviceModel.ServiceStatus, timeout);
                }

                _logContext.Log.Error("No service is installed with the name or service is disabled : " + serviceModel.ServiceName);
                return false;
            }
        }

        /// <summary>
        /// Drives a service to Stopped or Running, or restarts it, waiting up to the timeout for
        /// each transition. The early return compares after casting ServiceStatusType to
        /// ServiceControllerStatus, so it matches only where the two enums share numeric values.
        /// Restarting from Stopped only starts the service; from any other state it stops and then
        /// starts it. Any exception is logged and returns false; an unhandled status value returns
        /// true without acting.
        /// </summary>
        internal bool ChangeServiceStatus(IServiceControllerWrapper service, string serviceName, ServiceStatusType serviceStatus, TimeSpan timeout)
        {
            try
            {
                if (service.Status == (ServiceControllerStatus)serviceStatus)
                {
                    return true;
                }

                if (serviceStatus == ServiceStatusType.Stopped)
                {
                    _logContext.Log.Information($"Stopping service {serviceName}");
                    service.Stop();
                    service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    _logContext.Log.Information("Stopping service complete");
                }
                else if (serviceStatus == ServiceStatusType.Running)
                {
                    _logContext.Log.Information($"Starting service {serviceName}");
                    service.Start();
                    service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    _logContext.Log.Information("Starting service complete");
                }
                else if(serviceStatus == ServiceStatusType.Restarting)
                {
                    if (service.Status == ServiceControllerStatus.Stopped)
                    {
                        _logContext.Log.Information($"Restarting service {serviceName}");

                        service.Start();
                        service.WaitForStatus(ServiceControllerStatus.Running, timeout);

                        _logContext.Log.Information("Restarting service complete");
                    }
                    else
                    {
                        _logContext.Log.Information($"Restarting service {serviceName}");

                        service.Stop();
                        service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);

                        // Increasing wait time after the service is stopped and before the service is started again. Fixes logging service restart issue. 
                        timeout = TimeSpan.FromSeconds(20);

                        service.Start();
                        service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                        _logContext.Log.Information("Restarting service complete");
                    }
                }

                return true; 
            }
            catch (Exception ex)
            {
                _logContext.Log.Error($"Failed to change the service status : {ex.Message}");

                return false;
            }
        }

        /// <summary>
        /// Changes the start mode through WMI's Win32_Service.ChangeStartMode on the local machine,
        /// passing the enum name as the mode string. AutomaticDelayedStart is sent as Automatic,
        /// and then the service's DelayedAutostart DWORD is set to 1. A non-zero WMI return value,
        /// a missing service key or any exception returns false.
        /// </summary>
        internal bool ChangeServiceStartupType(IServiceControllerWrapper service, ServiceStartupType startUpType)
        {
            var servicePath = new ManagementPath
            {
                Server = Environment.MachineName,
                NamespacePath = "root\\CIMV2",
                RelativePath = $"Win32_Service.Name='{service.ServiceName}'"
            };

            try
            {
                _logContext.Log.Information($"Changing Service {service.ServiceName} Startup type to {startUpType}");

                using (ManagementObject ManagementObjectService = new ManagementObject(servicePath))
                {

                    ManagementBaseObject InParam = ManagementObjectService.GetMethodParameters("ChangeStartMode");

                    // Add the input parameters.
                    InParam["startmode"] = startUpType == ServiceStartupType.AutomaticDelayedStart ? "Automatic" : startUpType.ToString();

                    // A null out-parameter converts to 0 through Convert.ToUInt32 and is treated
                    // as success, just like a WMI return value of 0.
                    ManagementBaseObject OutParam = ManagementObjectService.InvokeMethod("ChangeStartMode", InParam, null);
                    var returnValue = Convert.ToUInt32(OutParam?["ReturnValue"]);
                    if (returnValue != 0)
                    {
                        _logContext.Log.Error($"Failed to change the startup type. ChangeStartMode returned {returnValue}.");
                        return false;
                    }

                    if (startUpType == ServiceStartupType.AutomaticDelayedStart)
                    {
                        // Opened writable under HKLM\SYSTEM\CurrentControlSet\Services. The value
                        // is written only after WMI has already set Automatic, so a failure here
                        // leaves the service Automatic without the delay flag.
                        using (var serviceKey = Registry.LocalMachine.OpenSubKey($@"SYSTEM\CurrentControlSet\Services\{service.ServiceName}", true))
                        {
                            if (serviceKey == null)
                            {
                                _logContext.Log.Error("Failed to change the startup type. Service registry key not found.");
                                return false;
                            }
                            serviceKey.SetValue("DelayedAutostart", 1, RegistryValueKind.DWord);
                        }
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Error($"Failed to change the startup type. Failed with the exception {ex.Message}.");
            }

            return false;
        }

        ///<inheritdoc />
        public string DataProtectorDecrypt(string encryptedSigningKey)
        {
            using (_logContext.Transaction.Start())
            {
                // Null or empty input returns null without calling DataProtector, and a null
                // DataProtector result also yields null through ?.Data. The encrypt method below
                // follows the same rules.
                if (string.IsNullOrEmpty(encryptedSigningKey))
                {
                    return null;
                }

                return DataProtector.Decrypt(encryptedSigningKey)?.Data;
            }
        }

        ///<inheritdoc />
        public string DataProtectorEncrypt(string signingKey)
        {
            using (_logContext.Transaction.Start())
            {
                if (string.IsNullOrEmpty(signingKey))
                {
                    return null;
                }

                return DataProtector.Encrypt(signingKey)?.Data;
            }
        }

        /// <summary>
        /// Kills every process matching each name. Names with no running process are only logged
        /// and do not count as failures. A process that throws or does not exit in time makes the
        /// result false, but the loop still continues with the rest. A null list throws at the
        /// string.Join in the first log line.
        /// </summary>
        public bool KillProcesses(List<string> processesToKill)
        {
            using (_logContext.Transaction.Start())
            {
                var isSuccessful = true;
                _logContext.Log.Information("PrivilegedCmdProvider.KillProcesses(" + string.Join(",", processesToKill) + ")");

                foreach (string name in processesToKill)
                {
                    var processes = _processWrapperFactory.GetProcessesByName(name);
                    if (processes.Length == 0)
                    {
                        _logContext.Log.Information("PrivilegedCmdProvider.KillProcesses Not found:" + name);
                    }
                    else
                    {
                        foreach (var p in processes)
                        {
                            try
                            {
                                _logContext.Log.Information(string.Format("PrivilegedCmdProvider.KillProcesses Name:{0}, Id:{1}", p.ProcessName, p.Id));
                                p.Kill();
                                // Kill only requests termination; success is decided by the
                                // five-second wait, and a process still alive afterwards marks the
                                // whole call unsuccessful.
                                if (!p.WaitForExit(TimeSpan.FromSeconds(5)))
                                {
                                    _logContext.Log.Information(string.Format("PrivilegedCmdProvider.KillProcesses failed Name:{0}, Id:{1}, WaitForExit failed", p.ProcessName, p.Id));
                                    isSuccessful = false;
                                }
                            }
                            catch (Exception ex)
                            {
                                _logContext.Log.Information(string.Format("PrivilegedCmdProvider.KillProcesses failed Name:{0}, Id:{1}, Exception:{2}", p.ProcessName, p.Id, ex.Message));
                                isSuccessful = false;
                            }
                        }
                    }
                }

                return isSuccessful;
            }
        }

        /// <summary>
        /// Dispatches to RegistryHelper with a null registry argument, so each call uses
        /// RegistryHelper's own default access. SetValue first converts the value with
        /// AdjustValueBasedOnKind. An unknown operation returns an Error result with a message
        /// instead of throwing.
        /// </summary>
        public RegistryResult ExecuteRegistryCommand(RegistryCommand command)
        {
            switch (command.Operation)
            {
                case RegistryOperation.GetValue:
                    return RegistryHelper.GetValue(command.RegistryHive, command.Key, command.Name, null);

                case RegistryOperation.SetValue:
                    return RegistryHelper.SetValue(command.RegistryHive, command.Key, command.Name, command.ValueKind, AdjustValueBasedOnKind(command.Value, command.ValueKind), null);

                case RegistryOperation.DeleteValue:
                    return RegistryHelper.DeleteValue(command.RegistryHive, command.Key, command.Name, null); ;

                case RegistryOperation.DeleteKey:
                    return RegistryHelper.DeleteKey(command.RegistryHive, command.Key, null);

                default:
                    return new RegistryResult { Value = "Registry operation not supported", OperationResult = RegistryOperationResult.Error };
            }
        }

        public RegistrySubKeyResult ExecuteRegistrySubKeyCommand(RegistryCommand command)
        {
            return RegistryHelper.GetSubKeys(command.RegistryHive, command.Key, command.MaxDepth, null);
        }

        /// <summary>
        /// MultiString values arrive as JSON array text and become a string array, so ["a","b"]
        /// becomes { "a", "b" }; every other kind passes through unchanged. If the kind, the cast
        /// to string or the JSON fails, the original value is returned untouched.
        /// </summary>
        private static object AdjustValueBasedOnKind(object value, string strKind)
        {
            try
            {
                var kind = RegistryHelper.ParseEnum<RegistryValueKind>(strKind);
                return kind == RegistryValueKind.MultiString
                    ? JsonConvert.DeserializeObject<List<string>>((string)value).ToArray()
                    : value;
            }
            catch (Exception)
            {
                return value;
            }
        }

        /// <summary>
        /// Only GetValue and SetValue are handled, and RegistryHelper-style null is passed as the
        /// second argument. Any other operation returns null.
        /// </summary>
        public EventViewerResult ExecuteEventViewerCommand(EventViewerCommand command)
        {
            EventViewerResult result = null;

            if (command.Operation == EventViewerOperation.GetValue)
            {
                result = EventViewerHelper.GetEventViewerEntries(command, null);
            }

            if (command.Operation == EventViewerOperation.SetValue)
            {
                result = EventViewerHelper.SetEventViewerEntries(command, null);
            }

            return result;
        }
        
        /// <summary>
        /// Reads an XML-serialized RestartState from the temp folder and deletes the file after
        /// reading, so a saved state can be loaded only once. The reader is closed before the
        /// delete. A missing or malformed file, or a failed delete, is logged and returns null.
        /// </summary>
        public RestartState LoadRestartState(string fileName)
        {
            using (_logContext.Transaction.Start())
            {
                try
                {
                    var path = Path.Combine(Path.GetTempPath(), fileName);
                    var xmlSerializer = new XmlSerializer(typeof(RestartState));
                    RestartState result;
                    using (var reader = new StreamReader(path))
                    {
                        result = (RestartState)xmlSerializer.Deserialize(reader);
                    }
                    _logContext.Log.Information("PrivilegedCmdProvider.LoadState: Delete State File " + path);
                    File.Delete(path);
                    return result;
                }
                catch (Exception ex)
                {
                    _logContext.Log.Information($"PrivilegedCmdProvider.LoadState: Error: {ex}");
                    return null;
                }
            }
        }

        /// <summary>
        /// No registry is passed, so GetInstalledProducts creates a fresh RegistryWrap for this
        /// call.
        /// </summary>
        public IList<MsiProduct> GetMsiProducts(InstallerType installer = InstallerType.All)
        {
            using (_logContext.Transaction.Start())
            {
                return GetInstalledProducts(_logContext, installer: installer);
            }
        }

        public HealthDataOperationResult<IList<MetricData>> GetMetricsHealthData(TimeSpan timeInterval, IEnumerable<AgentProcess> agentProcesses)
        {
            return GetMetricsHealthData(timeInterval, agentProcesses, null);
        }

        /// <summary>
        /// Collects performance-counter metrics, from the supplied helpers or, when null, from the
        /// default counter definitions, and then appends process metrics for the requested agent
        /// processes. Any exception gives IsSuccess false with the exception message.
        /// </summary>
        public HealthDataOperationResult<IList<MetricData>> GetMetricsHealthData(TimeSpan timeInterval, IEnumerable<AgentProcess> agentProcesses, List<PerformanceCounterHelper> performanceCounterHelpers)
        {
            var result = new HealthDataOperationResult<IList<MetricData>>();

            try
            {
                List<MetricData> metrics = (performanceCounterHelpers ?? 
                    PerformanceCounterDefinitions.GetDefaultPerformanceCounters(_settings, _logContext).Select(p => new PerformanceCounterHelper(p, _logContext))
                    .ToList()).SelectMany(p => p.GetLatestHealthMetrics(timeInterval)).ToList();

                if (agentProcesses != null)
                {
                    List<AgentProcess> agentProcessList = agentProcesses.ToList();

                    if (agentProcessList.Count > 0)
                    {
                        var allLocalProcessNames = new HashSet<string>();
                        foreach (var processData in GetProcessesHealthData().ResultObject)
                        {
                            allLocalProcessNames.Add(processData.Name);
                        }

                        // We want to use only the processes we can find over the list of all processes on the host
                        agentProcessList = agentProcessList
                            .Where(p => allLocalProcessNames.Contains(p.ProcessName))
                            .GroupBy(p => p.Name)
                            .Select(g => g.First())
                            .ToList();

                        // Only agent processes whose ProcessName is currently running are kept,
                        // and the first entry per Name wins. For example, {A, agent}, {A, agent2}
                        // and {B, missing} with agent and agent2 running leave only the first A
                        // entry.
                        var processMetrics = _processMetricsContainer.Get(agentProcessList, timeInterval);

                        metrics.AddRange(processMetrics);
                    }
                }

                result.ResultObject = metrics;
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                _logContext.Log.Warning($"PrivilegedCmdProvider.GetMetricsHealthData: Error: {ex}");
                result.IsSuccess = false;
                result.ErrorMessage = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Copies the helper's list into a new List, so callers get their own collection. A failure
        /// is logged as a warning and reported through IsSuccess and ErrorMessage.
        /// </summary>
        public HealthDataOperationResult<IList<ProcessData>> GetProcessesHealthData()
        {
            var result = new HealthDataOperationResult<IList<ProcessData>>();

            try
            {
                IList<ProcessData> healthData = HealthDataHelper.GetLatestProcessesData();
                result.ResultObject = healthData.ToList();
                result.IsSuccess = true;
            }
            catch (Exception ex)
            {
                _logContext.Log.Warning($"PrivilegedCmdProvider.GetProcessesHealthData: Error: {ex}");
                result.IsSuccess = false;
                result.ErrorMessage = ex.Message;
            }

            return result;
        }

        /// <summary>
        /// Supports only moving and copying a file, creating the destination folder first. Copy
        /// overwrites an existing target; Move throws if the target exists, and that exception
        /// becomes an Error result with its message. The folder is created before the operation is
        /// checked, so an unsupported operation can still leave a new directory behind.
        /// </summary>
        public FileSystemResult ExecuteFileSystemCommand(FileSystemCommand command)
        {
            var result = new FileSystemResult
            {
                OperationResult = FileSystemOperationResult.Success,
                Message = Resources.FileSystemCommandOperationSucceeded
            };

            try
            {
                if (!string.IsNullOrEmpty(command.DestFileName))
                {
                    var destDir = Path.GetDirectoryName(command.DestFileName);
                    if (destDir != null)
                    {
                        Directory.CreateDirectory(destDir);
                    }
                }

                switch (command.Operation)
                {
                    // Supported file system operations
                    // Move
                    case FileSystemOperation.FileMove:
                        File.Move(command.SourceFileName, command.DestFileName);
                        break;

                    // Copy
                    case FileSystemOperation.FileCopy:
                        File.Copy(command.SourceFileName, command.DestFileName, true);
                        break;

                    default:
                        result.Message = Resources.FileSystemCommandOperationNotSupported;
                        result.OperationResult = FileSystemOperationResult.Error;
                        break;
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Warning($"PrivilegedCmdProvider.ExecuteFileSystemCommand: Error: {ex}");
                result.Message = ex.Message;
                result.OperationResult = FileSystemOperationResult.Error;
            }

            return result;
        }

        /// <summary>
        /// Resolves every path against FileSystemRootPath through FileSystemHelper. Content reads
        /// default to text and to a Maxsize of 1 when the command leaves those unset. Unsupported
        /// operations and exceptions produce an Error result whose Message is a one-element list.
        /// </summary>
        public async System.Threading.Tasks.Task<FileSystemApiResult> ExecuteFileSystemApiCommand(FileSystemCommand command)
        {
            var result = new FileSystemApiResult();

            try
            {
                switch (command.Operation)
                {
                    // Supported file system operations
                    // Delete file
                    case FileSystemOperation.Delete:
                        result = FileSystemHelper.Delete(FileSystemRootPath, command.SourceFileName);
                        break;
                    //Get file content
                    case FileSystemOperation.ListContents:
                        result = await FileSystemHelper.GetContent(FileSystemRootPath, command.SourceFileName, command.IsBinary.GetValueOrDefault(), command.Maxsize.GetValueOrDefault(1)).ConfigureAwait(false);
                        break;
                    //List permissions
                    case FileSystemOperation.ListPermissions:
                        result = FileSystemHelper.ListPermissions(FileSystemRootPath, command.SourceFileName);
                        break;
                    default:
                        result.Message = new List<object> { Resources.FileSystemCommandOperationNotSupported };
                        result.OperationResult = FileSystemOperationResult.Error;
                        break;
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Warning($"PrivilegedCmdProvider.ExecuteFileSystemCommand: Error: {ex}");
                result.Message = new List<object> { ex.Message };
                result.OperationResult = FileSystemOperationResult.Error;
            }

            return result;
        }

        /// <summary>
        /// Starts the command with a hidden window, waits without a timeout and returns the process
        /// exit code. A null command returns 1. A Win32Exception, for example from an executable
        /// that cannot be started, returns its ErrorCode; other exceptions return their HResult, or
        /// -1 when that is zero.
        /// </summary>
        private int RunCommand(string command, string argument)
        {
            _logContext.Log.Information("PrivilegedCmdProvider.RunCommand('" + command + "', '" + argument + "')");

            if (command == null)
            {
                return 1;
            }

            using (var process = _processWrapperFactory.Create())
            {
                try
                {
                    process.StartInfo = new ProcessStartInfo
                    {
                        WindowStyle = ProcessWindowStyle.Hidden,
                        FileName = command,
                        Arguments = argument
                    };

                    process.Start();
                    // Blocks the caller until the installer, msiexec or shutdown.exe exits, with
                    // no upper bound.
                    process.WaitForExit();

                }
                catch (Win32Exception ex)
                {
                    _logContext.Log.Error("PrivilegedCmdProvider.RunCommand failed: " + ex.Message);
                    return ex.ErrorCode;
                }
                catch (Exception ex)
                {
                    _logContext.Log.Error("PrivilegedCmdProvider.RunCommand failed: " + ex.Message);
                    return ex.HResult != 0 ? ex.HResult : -1;
                }
                // ExitCode is read inside the using block, before the process object is disposed.
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Loads the signer certificate embedded in the file's Authenticode signature, and
        /// AuthenticationManager judges the file together with that certificate. An unsigned or
        /// unreadable file makes the constructor throw, which returns false.
        /// </summary>
        private bool IsFileSignatureValid(string fileName)
        {
            try
            {
                using (var cert = new X509Certificate2(fileName))
                {
                    var authenticationManager = new AuthenticationManager(_logContext, _settings);
                    return authenticationManager.ValidateExtensions(fileName, cert);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Starts the file without waiting for it and disposes the process object right away, so
        /// the script keeps running independently and 0 only means it was launched. When
        /// isUninstall is set, the shared token is cancelled afterwards. An empty name returns 1
        /// and a start failure returns 3.
        /// </summary>
        private int RunCommandFromFile(string fileName, bool isUninstall)
        {
            _logContext.Log.Information("PrivilegedCmdProvider.RunCommandFromFile('" + fileName + "')");

            if (string.IsNullOrEmpty(fileName))
            {
                return 1;
            }

            try
            {
                using (var process = _processWrapperFactory.Create())
                {
                    process.StartInfo = new ProcessStartInfo
                    {
                        FileName = fileName,
                        WindowStyle = ProcessWindowStyle.Hidden
                    };

                    process.Start();
                }

                if (isUninstall)
                {
                    // Ask connector.cs to stop the service so the batch file eventually completes.
                    _cancellationTokenSource?.Cancel();
                }

                return 0;
            }
            catch (Exception ex)
            {
                _logContext.Log.Error("PrivilegedCmdProvider.RunCommandFromFile failed: " + ex.Message);
                return 3;
            }
        }

        /// <summary>
        /// Writes a uniquely named .cmd file in %temp% that stops the three agent services, runs
        /// the installer and waits for it, starts the services again in reverse order, and finally
        /// deletes itself. The file is closed before it is launched. For C:\x\setup.exe the install
        /// line is Start "" /b /wait "C:\x\setup.exe" /q /Reconfigure:false /norestart.
        /// </summary>
        private int InplaceUpgradeWorker(string exeName)
        {
            var cmdLine = Environment.CommandLine;
            var currDir = Environment.CurrentDirectory;

            // A new GUID per call keeps scripts from overlapping calls apart, and %temp% expands
            // for the account this process runs under.
            var batchCmd = Environment.ExpandEnvironmentVariables($@"%temp%\{Guid.NewGuid()}.cmd");
            
            var installCommand = "\"" + exeName + $"\" {QuietReconfigureFalseArguments}";

            _logContext.Log.Information("PrivilegedCmdProvider.InplaceUpgradeWorker: Generating MSI batch in " + Path.GetFullPath(batchCmd));
            using (var tw = new StreamWriter(batchCmd))
            {
                var stopServiceNames = InPlaceUpgradeStopServiceNames.ToList();
                foreach (var serviceName in stopServiceNames.Where(serviceName => !string.IsNullOrEmpty(serviceName)))
                {
                    tw.WriteLine("net stop \"" + serviceName + "\" /Y");
                }

                // start treats the first quoted argument as a window title, so the empty title
                // keeps the quoted installer path from being taken as one. /wait holds the restart
                // lines until the installer exits.
                tw.WriteLine("Start \"\" /b /wait " + installCommand);

                if (stopServiceNames.Any())
                {
                    // Reversing the list turns the stop order into a start order, so the last
                    // service stopped is the first one started again.
                    stopServiceNames.Reverse();
                    foreach (var serviceName in stopServiceNames.Where(serviceName => !string.IsNullOrEmpty(serviceName)))
                    {
                        tw.WriteLine("net start \"" + serviceName + "\"");
                    }
                }
                else
                {
                    //The install failed/succeeded. Restart the agent process, which was killed by the installer
                    tw.WriteLine("cd " + currDir);
                    tw.WriteLine(cmdLine);
                }
                
                // The script deletes itself as its final line.
                tw.WriteLine("del /f /s \"" + batchCmd + "\"");
            }

            _logContext.Log.Information("PrivilegedCmdProvider.InplaceUpgradeWorker: Going to execute batch: " + batchCmd);
            return RunCommandFromFile(batchCmd, true);
        }

        /// <summary>
        /// Returns 0 immediately if the auto-update task is already enabled. Otherwise it clears
        /// both tasks, copies the AutoUpdater install folder into a temp directory and exports the
        /// agent registry key to export.reg. It then registers a task that runs as SYSTEM at
        /// highest run level, starts the copied updater after AutoUpdaterStartDelay minutes and
        /// repeats every AutoUpdaterRunFrequency minutes. Any exception returns 3.
        /// </summary>
        private int BootstrapperUpgradeWorker(string bootstrapperInstallerFullPath, string backupBootstrapperInstallerFullPath, string logQueueConnectionString, string logQueueName, bool disableVersionCompare)
        {
            try
            {
                //Schedule a AutoUpdateTask to trigger the Upgrader Exe.
                if (TaskSchedulerOperations.IsTaskEnabled(AutoUpdaterTaskName))
                {
                    _logContext.Log.Information("AutoUpdate Task is enabled.");
                    return 0;
                }

                //If AutoUpdateTask is not Enabled
                TaskSchedulerOperations.DeleteTask(AutoUpdaterTaskName, _logContext);
                TaskSchedulerOperations.DeleteTask(AutoUpdateLoggerTaskName, _logContext);

                //Copying Upgrader Exe from AutoUpdater location to System Temp.
                var autoUpdaterRootPath = $"{RegistryHelper.GetValue(RegistryHive.LocalMachine, AutoUpdaterInstallRegistry, "Location", null)?.Value}";
                var systemTempDirectory = FileSystemOperations.GetTempDirectoryName();
                // Assumes the copied folder contains the updater inside an Updater subfolder,
                // giving <temp dir>\Updater\<updater exe>.
                var upgraderWorkerFullPath = Path.Combine(systemTempDirectory,$@"{UpdaterFolderName}\{AutoUpdaterExeName}"); 
                FileSystemOperations.DirectoryCopy(autoUpdaterRootPath, systemTempDirectory, true);

                //Exporting AgentFoundation registry key
                ExportRegistryKey(_registryExportPath, GetAgentFoundationFullRegKeyPath());
                
                using (var taskService = new TaskService())
                {
                    var task = taskService.NewTask();
                    task.RegistrationInfo.Description = Resources.AutoUpdaterTaskDescription;

                    var now = DateTime.Now;
                    using (var trigger = new TimeTrigger(now.AddMinutes(_settings.AutoUpdaterStartDelay)))
                    {
                        // A zero duration makes the repetition run indefinitely, and false means a
                        // running instance is not stopped when the repetition ends.
                        using (var repetition = new RepetitionPattern(TimeSpan.FromMinutes(_settings.AutoUpdaterRunFrequency), 
                            TimeSpan.Zero, false))
                        {
                            trigger.Repetition = repetition;
                            task.Triggers.Add(trigger);
                        }
                    }

                    // RestartCount 999 retries failed runs, StartWhenAvailable runs a missed start
                    // as soon as possible, and IgnoreNew skips a trigger while a run is still
                    // active.
                    task.Settings.RestartCount = 999;
                    task.Settings.StartWhenAvailable = true;
                    task.Settings.MultipleInstances = TaskInstancesPolicy.IgnoreNew;

                    // Arguments are positional: both installer paths quoted, then the connection
                    // string and queue name unquoted, the flag as True or False, and the current
                    // transaction id. For example, a.exe, b.exe, conn, q and false give "a.exe"
                    // "b.exe" conn q False followed by the id.
                    var args =
                        "\"" + bootstrapperInstallerFullPath + "\"" +
                        " \"" + backupBootstrapperInstallerFullPath + "\"" +
                        " " + logQueueConnectionString +
                        $" {logQueueName} {disableVersionCompare} {_logContext.Transaction.Id}";

                    task.Actions.Add(new ExecAction(upgraderWorkerFullPath,args,null));
                    task.Principal.RunLevel = TaskRunLevel.Highest;
                    taskService.RootFolder.RegisterTaskDefinition(AutoUpdaterTaskName, task, TaskCreation.CreateOrUpdate, "SYSTEM",
                        null, TaskLogonType.ServiceAccount, null);
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Error(
                    "PrivilegedCmdProvider.BootstrapperUpgradeWorker failed to schedule task: " + ex.Message);
                return 3;
            }

            return 0;
        }

        /// <summary>
        /// Deletes any earlier export so regedit writes a fresh file, then runs regedit /e and
        /// waits for it. A failure to start regedit is logged rather than thrown, so the upgrade
        /// goes on without an export.
        /// </summary>
        private void ExportRegistryKey(string exportPath, string registryPath)
        {
            if (File.Exists(exportPath))
            {
                File.Delete(exportPath);//Deleting existing file to make sure export works.
            }

            //Add quotes to make sure we are taking care of spaces in path if any.
            var quoteExportPath = "\"" + exportPath + "\""; 
            var quoteRegistryPath = "\"" + registryPath + "\"";
            
            try
            {
                using (var exportProcess = Process.Start("regedit.exe", $"/e {quoteExportPath} {quoteRegistryPath}"))
                {
                    exportProcess?.WaitForExit();
                }
            }
            catch (Exception ex)
            {
                _logContext.Log.Error($"Failed to export registry: {ex}");
            }
        }

        /// <summary>
        /// Creates a RegistryWrap on first use when none was injected, and prefixes the hive name
        /// reported by its LocalMachine key to the AgentFoundation subkey path.
        /// </summary>
        private string GetAgentFoundationFullRegKeyPath()
        {
            if (_registry == null)
            {
                _registry = new RegistryWrap();
            }

            return $"{_registry.LocalMachine.Name}\\SOFTWARE\\Obrotro\\CloudServices\\AgentFoundation";
        }

        /// <summary>
        /// Builds the same kind of self-deleting batch as InplaceUpgradeWorker. It stops the agent
        /// services, removes two values from the AgentFoundation key with reg delete, and runs the
        /// full uninstall string and waits for it. The services are not started again. The script
        /// is launched without waiting, and the shared token is cancelled.
        /// </summary>
        private int UninstallConnectorWorker(string uninstallerCmd)
        {
            var batchCmd = Environment.ExpandEnvironmentVariables($@"%temp%\{Guid.NewGuid()}.cmd");

            _logContext.Log.Information("PrivilegedCmdProvider.UninstallConnectorWorker: Generating MSI batch in " + Path.GetFullPath(batchCmd));
            using (var tw = new StreamWriter(batchCmd))
            {
                var stopServiceNames = InPlaceUpgradeStopServiceNames.ToList();
                foreach (var serviceName in stopServiceNames.Where(serviceName => !string.IsNullOrEmpty(serviceName)))
                {
                    tw.WriteLine("net stop \"" + serviceName + "\" /Y");
                }

                // Registry.LocalMachine.Name is HKEY_LOCAL_MACHINE, so reg receives
                // HKEY_LOCAL_MACHINE\SOFTWARE\...\AgentFoundation, and /f suppresses the
                // confirmation prompt.
                tw.WriteLine($@"reg delete {Path.Combine(Registry.LocalMachine.Name, @"SOFTWARE\Obrotro\CloudServices\AgentFoundation")} /v EncryptedAuthenticationPrivateKey /f");
                tw.WriteLine($@"reg delete {Path.Combine(Registry.LocalMachine.Name, @"SOFTWARE\Obrotro\CloudServices\AgentFoundation")} /v EdgeServerId /f");
                tw.WriteLine("Start \"\" /b /wait " + uninstallerCmd);
                tw.WriteLine("del /f /s \"" + batchCmd + "\"");
            }

            _logContext.Log.Information("PrivilegedCmdProvider.UninstallConnectorWorker: Going to execute batch: " + batchCmd);
            return RunCommandFromFile(batchCmd, true);
        }
        
        /// <summary>
        /// Returns the setup-log folder under the temp path. Session 0 and below use the temp path
        /// directly. In other sessions, when the temp folder's last segment equals the session id,
        /// its parent is used instead. For example, session 2 with temp ...\Local\Temp\2\ yields a
        /// folder under ...\Local\Temp\.
        /// </summary>
        private string InstallLogDirectoryPath()
        {
            var result = Path.GetTempPath();
            var currentSessionId = Process.GetCurrentProcess().SessionId;
            if (currentSessionId <= 0)
            {
                return Path.Combine(result, @"ObrotroLogs\CloudServicesSetup\");
            }

            var drive = new DirectoryInfo(result).Name;

            if (!string.IsNullOrEmpty(drive) &&
                string.CompareOrdinal(currentSessionId.ToString(CultureInfo.CurrentCulture), drive) == 0)
            {

                var directoryInfo = new DirectoryInfo(result);
                if (directoryInfo.Parent != null) result = directoryInfo.Parent.FullName;
            }

            var installLogsFileLocation = Path.Combine(result, @"ObrotroLogs\CloudServicesSetup\");
            _logContext.Log.Information("Log folder for installation:" + installLogsFileLocation);

            return installLogsFileLocation;
        }

        /// <summary>
        /// Lists setup logs in that folder whose names start with the connector or edge service
        /// prefixes and were last written after dateTime, oldest first. A missing folder or any
        /// other error is logged and yields an empty list.
        /// </summary>
        public IList<FileInfo> GetLatestInstallLogFiles(DateTime dateTime)
        {
            using (_logContext.Transaction.Start())
            {
                try
                {
                    _logContext.Log.Information("PrivilegedCmdProvider.GetLatestInstallLogFiles('" + dateTime.ToLongDateString() + "')");
                    var installLogsDirectory = InstallLogDirectoryPath();
                    _logContext.Log.Information("Searching for install logs in " + installLogsDirectory);
                    var di = new DirectoryInfo(installLogsDirectory);

                    var files = di.GetFiles().Where(f => f.Name.StartsWith("GALNOZOConnector") || f.Name.StartsWith("EdgeService") || f.Name.StartsWith("GALNOZOConnectorComponents")).Where(f => f.LastWriteTime > dateTime).OrderBy(f => f.LastWriteTime).ToList();
                    _logContext.Log.Information($"Found {files.Count} log files");

                    return files;
                }
                catch (Exception ex)
                {
                    _logContext.Log.Error($"Exception thrown executing PrivilegedCmdProvider.GetLatestInstallLogFiles, exception = {ex}");
                    return new List<FileInfo>();
                }
            }
        }

        /// <summary>
        /// Returns the path unchanged when Path.IsPathRooted accepts it and otherwise throws.
        /// Install callers rely on the throw reaching their catch, which returns 1603. A
        /// drive-relative form such as \setup.exe counts as rooted and passes.
        /// </summary>
        private static string IsPathRooted(string path)
        {
            if (!Path.IsPathRooted(path))
            {
                throw new Exception("Installer path is not an absolute path: " + path);
            }
            return path;
        }

        /// <summary>
        /// Drops standalone hyphen words, joins the rest with underscores and adds a UTC stamp to
        /// the second. For example, "Agent - Core" becomes Agent_Core. Two calls for the same name
        /// within one second get the same file name.
        /// </summary>
        private string GetLogPath(string productName)
        {
            var safeProductName = string.Join("_", productName.Split(' ').Where(x => x != "-"));
            var logName = $"GALNOZOConnectorProvider_{DateTime.UtcNow:yyyyMMddHHmmss}_{safeProductName}.log";

            return Path.Combine(_settings.InstallLogsFileLocation, logName);
        }

        /// <summary>
        /// Throws when either identifier is null. It also throws when the bundle's display name
        /// equals the current connector name and its version equals the installed watchdog version,
        /// both compared case-insensitively. Any other bundle passes, including another version of
        /// the connector.
        /// </summary>
        private void ValidateCurrentBootstrapperUninstall(string upgradeCode, string version)
        {
            if (upgradeCode == null || version == null)
            {
                throw new Exception("Could not validate the bundle.");
            }
            var bundleName = RegistryHelper.GetBundleProperty(upgradeCode, BundleDisplayName, version, _registry);
            var isCurrentVersion = string.Equals(RegistryHelper.GetAgentWatchDogVersion(_registry), version, StringComparison.OrdinalIgnoreCase);
            var isCurrentName = string.Equals("Obrotro Cloud Connector", bundleName, StringComparison.OrdinalIgnoreCase);

            if (isCurrentVersion && isCurrentName)
            {
                throw new Exception("Cannot uninstall the current bootstrapper via the API call.");
            }
        }

        /// <summary>
        /// Scans the Uninstall keys of both the 32- and 64-bit HKLM views and keeps braced-GUID
        /// subkeys that have both DisplayName and DisplayVersion, filtered by installer type.
        /// Bundles are entries with a BundleUpgradeCode. An entry visible in both views is added
        /// twice. Errors in one subkey are logged and skipped; other errors end the scan and return
        /// what was collected.
        /// </summary>
        internal static IList<MsiProduct> GetInstalledProducts(ILogContext logContext, IRegistry registry = null, InstallerType installer = InstallerType.All)
        {
            var products = new List<MsiProduct>();

            try
            {
                if (registry == null)
                {
                    registry = new RegistryWrap();
                }

                // Reading both views covers entries written by 32-bit installers, which 64-bit
                // Windows keeps under WOW6432Node, as well as native 64-bit entries.
                var registryViews = new List<RegistryView> { RegistryView.Registry32, RegistryView.Registry64 };
                foreach (var view in registryViews)
                {   
                    using (var localMachineView = registry.OpenBaseKey(RegistryHive.LocalMachine, view))
                    {
                        if (localMachineView == null)
                        {
                            continue;
                        }

                        using (var msiKey = localMachineView.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall"))
                        {
                            if (msiKey == null)
                            {
                                continue;
                            }

                            foreach (var subKeyName in msiKey.GetSubKeyNames().Where(k => SubKeyRegex.IsMatch(k)))
                            {
                                try {
                                    using (var uninstallKeyForProduct = msiKey.OpenSubKey(subKeyName))
                                    {

                                        var productName = uninstallKeyForProduct.GetValue(BundleDisplayName);
                                        var productVersion = uninstallKeyForProduct.GetValue("DisplayVersion");
                                        
                                        bool isBundle = uninstallKeyForProduct.GetValue(BundleUninstallKeyFieldBundleUpgradeCode) != null;

                                        Guid? upgradeCode = null;

                                        if (uninstallKeyForProduct.GetValue(BundleUninstallKeyFieldBundleUpgradeCode) != null )
                                        {
                                            // A bundle's upgrade code is stored as a multi-string,
                                            // and only its first entry is used. For plain MSIs,
                                            // the product code comes from the key name and
                                            // MsiProductsHelper looks up its upgrade code. A value
                                            // that is not a GUID throws and drops that entry, even
                                            // before the name and version check.
                                            upgradeCode = Guid.Parse(((string[])uninstallKeyForProduct.GetValue(BundleUninstallKeyFieldBundleUpgradeCode))[0]);
                                        }
                                        else
                                        {
                                            upgradeCode = MsiProductsHelper.GetUpgradeCode(Guid.Parse(uninstallKeyForProduct.Name.Split('\\').Last()));
                                        }
                                        
                                        if (productName != null && productVersion != null)
                                        {
                                            // filter msi products based on the installer
                                            if (installer == InstallerType.All ||
                                                (!isBundle && installer == InstallerType.Msi) ||
                                                (isBundle && installer == InstallerType.Bundle))
                                            {
                                                products.Add(new MsiProduct
                                                {
                                                    ProductName = productName.ToString(),
                                                    ProductCode = uninstallKeyForProduct.Name.Split('\\').Last(),
                                                    ProductVersion = productVersion.ToString(),
                                                    Publisher = uninstallKeyForProduct.GetValue("Publisher")?.ToString(),
                                                    IsBundle = isBundle,
                                                    UpgradeCode = upgradeCode
                                                });
                                            }
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    logContext.Log.Error($"Exception thrown executing PrivilegedCmdProvider.GetInstalledProducts sub-key operation, exception = {ex}");
                                }
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                logContext.Log.Error($"Exception thrown executing PrivilegedCmdProvider.GetInstalledProducts, exception = {ex}");
            }

            return products;
        }

        /// <summary>
        /// Runs before each install, uninstall and upgrade launch. taskkill's exit code is ignored,
        /// so having no mmc.exe running does not stop the operation.
        /// </summary>
        private void DoBeforeAnyInstallOrUninstallOperation()
        {
            RunCommand("taskkill", "/F /IM mmc.exe"); // Need to kill mmc, which hold all logging objects in memory.
        }
    }
}
