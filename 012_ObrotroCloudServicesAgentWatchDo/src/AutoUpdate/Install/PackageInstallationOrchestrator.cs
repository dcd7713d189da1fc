/*
 * Drives package installs and uninstalls for the watchdog's auto-update and turns installer exit
 * codes into upgrade statuses. Install and Uninstall each run the installer command on a pool
 * thread and map its exit code with CalculateStatusFromExitCode. They then pass the status through
 * ProcessUpgradeStatus, which may remove leftover MSIs and ask the restart manager for a restart.
 * Uninstall first stops the package's services, killing processes that do not stop, before the
 * uninstall command runs. Bundle checks and leftover removal build a BundleMsiManager from an
 * installer file on disk and the MSI list fetched over the privileged command client.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.Common.Tools;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentWatchDog.Properties;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Tools;
using Obrotro.CloudServices.WindowsInstaller.AutoUpdate;
using Obrotro.CloudServices.WindowsInstaller.AutoUpdate.Install;
using Obrotro.CloudServices.WindowsInstaller.Bundle;
using Obrotro.CloudServices.WindowsInstaller.Registry;
using Obrotro.CloudServices.WindowsInstaller.Services;
using Obrotro.CloudServices.AgentWatchDog.Core;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install
{
    public sealed class PackageInstallationOrchestrator : IPackageInstallationOrchestrator
    {
        private readonly ILogContext _logger;
        private readonly ISettings _settings;
        private readonly IInstallationManager _installationManager;
        private readonly IRestartManager _restartManager;
        private readonly IPrivilegedCmdClient _privilegedCmdClient;
        private readonly IConfiguration _configuration;
        private readonly IAgentServicesManager _agentServicesManager;
        /// <summary>
        /// Used only to build ProductCodeHelper instances for bundle MSI lookups; a RegistryWrap is
        /// created when none is injected.
        /// </summary>
        private readonly IRegistry _registry;

        public PackageInstallationOrchestrator(
            ILogContext logger,
            ISettings settings,
            IInstallationManager installationManager,
            IRestartManager restartManager,
            IPrivilegedCmdClient privilegedCmd,
            IConfiguration configuration,
            IAgentServicesManager agentServicesManager,
            IRegistry registry = null)
        {
            _logger = logger;
            _settings = settings;
            _restartManager = restartManager;
            _installationManager = installationManager;
            _privilegedCmdClient = privilegedCmd;
            _configuration = configuration;
            _agentServicesManager = agentServicesManager;
            _registry = registry ?? new RegistryWrap();
        }

        /// <summary>
        /// Service stopping runs synchronously on the caller's thread, so services are stopped or
        /// their processes killed before the uninstall command starts; a cancelled token ends the
        /// stop loop after its first pass.
        /// </summary>
        public Task<UpgradeResponse> Uninstall(IContext context, PackageDescriptor descriptor, CancellationToken cancellationToken)
        {
            StopServices(descriptor.AgentProcessModels, cancellationToken);

            return UninstallInternal(context, descriptor, cancellationToken);
        }

        /// <summary>
        /// Runs one uninstall of a fixed MSI product code with an empty name and maps the exit code
        /// like other uninstalls. It skips service stopping and ProcessUpgradeStatus, so no restart
        /// or leftover cleanup follows.
        /// </summary>
        public UpgradeStatus UninstallConnector()
        {
            _logger.Log.Information(Resources.UninstallRetry, 1);
            var exitCode = _installationManager.RunUninstallCommand(string.Empty,
                "{9102F0E8-8E6B-467E-A194-2B2DFFA8857A}", PackageType.Msi);
            return CalculateStatusFromExitCode(exitCode, WindowsInstallerOperation.Uninstall);
        }

        public async Task<UpgradeResponse> Install(IContext context, string installerLocation,
            PackageDescriptor descriptor, CancellationToken cancellationToken)
        {
            // The version only feeds the log lines below: for an MSI it is read from the installer
            // file's version resource, and for other types the descriptor's expected version is
            // used.
            string version = descriptor.Type == PackageType.Msi
                ? FileVersionInfo.GetVersionInfo(installerLocation).FileVersion
                : descriptor.ExpectedVersion;
            var watch = Stopwatch.StartNew();
            // The token only stops Task.Run from starting the command when it is already
            // cancelled; a running install is awaited to completion.
            var exitCode =
               await
                    Task.Run(() => _installationManager.RunInstallCommand(descriptor.Name, installerLocation, descriptor.Type), cancellationToken)
                        .ConfigureAwait(false);

            // Elapsed time is logged in whole seconds by integer division, so 2999 ms logs 2.
            _logger.Log.Information(Resources.InstallTime, watch.ElapsedMilliseconds / 1000, descriptor.Name);

            // Exit 3010 becomes SuccessRebootRequired here and takes the success log branch below;
            // only InstallFailed is logged as an error.
            var status = CalculateStatusFromExitCode(exitCode, WindowsInstallerOperation.Install);
            if (status == UpgradeStatus.InstallFailed)
            {
                _logger.Log.Error(Resources.InstallFailed, version, exitCode, descriptor.Name);
            }
            else
            {
                _logger.Log.Information(Resources.InstallSuccess, version, exitCode, descriptor.Name);
            }

            // Post-processing can change the status, for example SuccessRebootRequired becomes
            // RebootScheduled once a restart is scheduled.
            status = await ProcessUpgradeStatus(context, status, descriptor, exitCode, WindowsInstallerOperation.Install, cancellationToken).ConfigureAwait(false);
      
           
            // The message carries the raw exit code even when post-processing changed the status.
            return new UpgradeResponse(status, $"Package {descriptor.Kind}:{descriptor.Name} install operation finished, exit code {exitCode}");
        }
       
        public UpgradeStatus BootstrapperUpgrade(string bootstrapperInstallerFullPath,  string backupBootstrapperInstallerFullPath,
                string logQueueConnectionString, string logQueueName, bool disableVersionCompare)
        {
            // The backup path, log queue settings and version-compare flag go straight to the
            // installation manager; no post-processing, retry or restart is added here.
            var exitCode = _installationManager.BootStrapperUpgrade(bootstrapperInstallerFullPath, backupBootstrapperInstallerFullPath,
                logQueueConnectionString, logQueueName, disableVersionCompare);
            // Only exit code 0 counts as success here; 3010 and every other code give InstallFailed.
            return exitCode == 0 ? UpgradeStatus.Success : UpgradeStatus.InstallFailed;
        }

        /// <summary>
        /// Runs synchronously and, like BootstrapperUpgrade, maps only exit code 0 to Success with
        /// no restart handling.
        /// </summary>
        public UpgradeStatus InPlaceUpgrade(string installerPath, CancellationToken cancellationToken)
        {
            var exitCode = _installationManager.InPlaceUpgrade(installerPath);
            return exitCode == 0 ? UpgradeStatus.Success : UpgradeStatus.InstallFailed;
        }

        /// <summary>
        /// Unknown is returned when the installer file is missing or any step throws, so callers
        /// get a three-way result instead of an exception.
        /// </summary>
        public BundleInstallationStatus GetBundleInstallationStatus(PackageKind packageKind, IEnumerable<MsiProduct> installedMsis)
        {
            try
            {
                // For a kind outside the three mapped ones the file name is empty and Path.Combine
                // yields the base path itself. File.Exists is false for a directory, so that case
                // logs the warning and ends as Unknown.
                string installerLocation = Path.Combine(_configuration.InstallersBasePath, GetBundleFileName(packageKind));
                if (File.Exists(installerLocation))
                {
                    var productCodeHelper = new ProductCodeHelper(_registry);
                    var bundleCodeRetriever = new BundleCodeRetriever(_logger);
                    // The helpers are built on each call, so nothing is cached between status
                    // checks.
                    var bundleMsiManager = new BundleMsiManager(installerLocation, installedMsis, _logger, _installationManager, productCodeHelper, bundleCodeRetriever);  
                    
                    return bundleMsiManager.IsBundleInstalled(packageKind)
                        ? BundleInstallationStatus.Installed
                        : BundleInstallationStatus.NotInstalled;
                }
                else
                {
                    _logger.Log.Warning($"Bundle file not found for bundle type = {packageKind}, location={installerLocation}");
                }
            }
            catch (IOException ioe)
            {
                // An IOException also triggers an attempt to clean the temp folder before logging;
                // other exceptions are only logged.
                FileSystemUtils.TryCleanTempFolder(_logger);
                _logger.Log.Error("An IO error occurred retrieving bundle installation status, message=" + ioe.Message);
            }
            catch (Exception ex)
            {
                _logger.Log.Error("An error occurred retrieving bundle installation status, message=" + ex.Message);
            }

            return BundleInstallationStatus.Unknown;
        }

        public IList<MsiProduct> GetMsiProducts()
        {
            try
            {
                // WcfRetry repeats the remote call using the retry count and base delay from
                // configuration; a failure that remains lands in the catch below.
                return WcfRetry.Do(() => _privilegedCmdClient.GetMsiProducts(InstallerType.Msi), _configuration.WcfRetries, _configuration.WcfBaseDelaysInSecs);
            }
            catch (Exception ex)
            {
                // Failure is logged with the base exception and yields an empty list, so callers
                // cannot tell no installed MSIs apart from a failed query.
                _logger.Log.Error(Resources.FailedToGetMsiProducts, ex.GetBaseException());
                return Enumerable.Empty<MsiProduct>().ToList();
            }
        }
        /// <summary>
        /// Makes at most two passes: each pass asks for the services to be Stopped and kills the
        /// processes of any that still report back. An empty status list ends the loop early.
        /// </summary>
        private void StopServices(IList<AgentProcessModel> agentProcessModels, CancellationToken cancellationToken)
        {
            //retry 2 times to stop all services
            int retryCount = 1;
            // A null or empty model list returns before any stop attempt, so no processes are
            // killed.
            if (agentProcessModels == null || !agentProcessModels.Any())
            {
                _logger.Log.Information("There is no agent processes related to the bundle. So ignoring the stop service step.");
                return;
            }
            do
            {
                _logger.Log.Information(Resources.StoppingServicesRetry, retryCount);
                // Each pass rebuilds the service list from the models and asks for Stopped; the
                // entries returned are the ones whose processes are then killed.
                var statuses =
                    _agentServicesManager.UpdateServicesStatus(agentProcessModels.Select(s=>new AgentServiceInfo{ ServiceName = s.ServiceName, ProcessName = s.ProcessName}).ToList(),
                        AgentFoundation.Common.Models.ServiceStatusType.Stopped).ToList();
                // An empty result ends the loop before any kill, even on the first pass.
                if (statuses.Count == 0)
                {
                    break;
                }
                _logger.Log.Error("UninstallComponents will kill the following processes : " + string.Join(",", statuses.Select(r => r.ProcessName)));
                // A failed kill is only logged, and the loop goes on to the next pass regardless.
                var processesKilled = _installationManager.KillProcesses(statuses.Select(a => a.ProcessName).ToList());
                _logger.Log.Error("UninstallComponents kill processes operation " + (processesKilled ? "succeeded" : "failed") + " processes : " + string.Join(",", statuses.Select(r => r.ProcessName)));
                // retryCount goes from 1 to 2 after the first pass, which passes the check, and
                // reaches 3 after the second, which ends the loop; cancellation is checked only
                // between passes.
                retryCount++;
            }
            while (retryCount < 3 && !cancellationToken.IsCancellationRequested);
        }

        /// <summary>
        /// Uninstalls by the descriptor's upgrade code and sends the result through the same
        /// post-processing as Install.
        /// </summary>
        private async Task<UpgradeResponse> UninstallInternal(IContext context, PackageDescriptor descriptor, CancellationToken cancellationToken)
        {
            var watch = Stopwatch.StartNew();
            var exitCode =
                await
                    Task.Run(() => { return _installationManager.RunUninstallCommand(descriptor.Name, descriptor.UpgradeCode, descriptor.Type); },
                            cancellationToken)
                        .ConfigureAwait(false);
            // Exit code -1 skips the timing log but still maps to Success below.
            if (exitCode != -1)
            {
                // successful completion time
                _logger.Log.Information(Resources.UninstallTime, watch.ElapsedMilliseconds / 1000);
            }

            var status = CalculateStatusFromExitCode(exitCode, WindowsInstallerOperation.Uninstall);
            status = await ProcessUpgradeStatus(context, status, descriptor, exitCode, WindowsInstallerOperation.Uninstall, cancellationToken).ConfigureAwait(false);
            return new UpgradeResponse(status, $"Package {descriptor.Kind}:{descriptor.Name} uninstall operation finished, exit code {exitCode}");
        }
        
        /// <summary>
        /// Adjusts the status after install or uninstall. Leftover MSIs are removed on a
        /// Components retry, or when services survive a successful uninstall. A restart is
        /// attempted on InstallFailed, UninstallFailed, SuccessRebootRequired or surviving services.
        /// </summary>
        private async Task<UpgradeStatus> ProcessUpgradeStatus(IContext context, UpgradeStatus state, PackageDescriptor descriptor, int exitCode, WindowsInstallerOperation operation, CancellationToken cancellationToken)
        {
            // Computed before both branches because both use it, and it can only be true after an
            // uninstall mapped to Success. For example, an uninstall exits 0 but a service still
            // reports present: leftover MSIs are removed, a restart is attempted, and if it starts
            // the status becomes UninstallFailed.
            var servicesPresent = AreWindowsServicesPresentAfterSuccessfulUninstall(descriptor, exitCode, operation, state);
            if ((state == UpgradeStatus.UninstallFailed
                 && descriptor.Kind == PackageKind.Components)
                || servicesPresent)
            {
                // Removal uses the descriptor's local installer path, and its result is only
                // logged, never folded into the returned status.
                var success = await RemoveLeftOverMsis(descriptor.LocalPath, cancellationToken).ConfigureAwait(false);
                _logger.Log.Information($"RemoveLeftOverMsis result={success}");
            }

            // With auto-reboot disabled, TryScheduleReboot returns false, so every status passes
            // through unchanged, SuccessRebootRequired included.
            if ((state == UpgradeStatus.InstallFailed || state == UpgradeStatus.UninstallFailed || state == UpgradeStatus.SuccessRebootRequired)
                || servicesPresent)
            {
                _logger.Log.Information($"TryApplyReboot, WindowsServicesPresent={servicesPresent}, ExitCode={exitCode}, DisableAutoReboot={_settings.DisableAutoReboot}, " +
                                        $"CurrentRetryCount={context.RetryInformation?.Count}, MaxRetryCount={context.RetryInformation?.Max}");

                // The restart is requested with force, so no pending-reboot flag is needed; with
                // the RestartManager in this document, true means the restart command exited with
                // 0.
                bool rebooted = TryScheduleReboot(operation);
                // InstallFailed and UninstallFailed are kept as they are even when a restart was
                // started.
                if (rebooted && state == UpgradeStatus.SuccessRebootRequired)
                {
                    // adjust status if reboot started successfully
                    state = UpgradeStatus.RebootScheduled;
                }

                // A successful uninstall that still needed a restart because services were left is
                // turned into UninstallFailed, so the caller treats it as not finished.
                if (rebooted && operation == WindowsInstallerOperation.Uninstall && state == UpgradeStatus.Success)
                {
                    // adjust status to behave as failure
                    state = UpgradeStatus.UninstallFailed;
                }
            }

            return state;
        }

        /// <summary>
        /// Both -1 and 0 map to Success, and 3010 maps to SuccessRebootRequired. Any other code is InstallFailed
        /// for an install but UninstallFailed for an uninstall.
        /// </summary>
        private static UpgradeStatus CalculateStatusFromExitCode(int exitCode, WindowsInstallerOperation operation)
        {
            switch (exitCode)
            {
                // -1 is treated like 0; in this class only UninstallInternal separates them, by
                // skipping its timing log.
                case -1:
                case 0:
                    return UpgradeStatus.Success;
                // For example, install exit 3010 gives SuccessRebootRequired, which
                // ProcessUpgradeStatus turns into RebootScheduled once the restart starts.
                case 3010:
                    return UpgradeStatus.SuccessRebootRequired;
                default:
                    return operation == WindowsInstallerOperation.Install ? UpgradeStatus.InstallFailed : UpgradeStatus.UninstallFailed;
            }
        }

        /// <summary>
        /// Removes MSIs left over from a previous failed installation.
        /// </summary>
        private async Task<bool> RemoveLeftOverMsis(string installerLocation, CancellationToken cancellationToken)
        {
            try
            {
                // A missing installer file returns false without logging, so the caller logs
                // result=False with no reason.
                if (!File.Exists(installerLocation))
                {
                    return false;
                }
                
                var productCodeHelper = new ProductCodeHelper(_registry);
                var bundleCodeRetriever = new BundleCodeRetriever(_logger);
                // The MSI list is fetched fresh here, and a failed fetch gives an empty list
                // rather than an exception.
                var msis = GetMsiProducts();
                var bundleMsiManager = new BundleMsiManager(installerLocation, msis, _logger, _installationManager, productCodeHelper, bundleCodeRetriever);
                return await bundleMsiManager.RemoveLeftOverMsis(cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Any exception, including one from the async removal, is logged and reported as
                // false, so post-processing keeps going.
                _logger.Log.Error($"Exception thrown removing leftover msis, exception={ex.GetBaseException()}");
                return false;
            }
        }

        /// <summary>
        /// Maps a bundle kind to its installer file name under the configured installers path;
        /// other kinds yield an empty name, which GetBundleInstallationStatus reports as Unknown.
        /// </summary>
        private string GetBundleFileName(PackageKind packageKind)
        {
            switch (packageKind)
            {
                case PackageKind.Prerequisites:
                    return "cwcconnectorprerequisites.exe";
                case PackageKind.Bootstrapper:
                    return "cwcconnector.exe";
                case PackageKind.Components:
                    return "cwcconnectorcomponents.exe";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Method to do the reboot of the machine.
        /// </summary>
        private bool TryScheduleReboot(WindowsInstallerOperation operation)
        {
            // DisableAutoReboot short-circuits to false without contacting the restart manager.
            if (!_settings.DisableAutoReboot)
            {
                var rebootLogMessage = operation == WindowsInstallerOperation.Install ? Resources.RestartAfterInstall : Resources.RestartAfterUninstall;
                // The same resource text serves as both shutdown message and log reason. The delay
                // is half of MachineRestartInterval by integer division, so 601 gives 300, and
                // force is true so no pending-restart check applies.
                return _restartManager.RestartMachineIfRequired(rebootLogMessage, rebootLogMessage, RegistryHelper.MachineRestartInterval / 2, true);
            }
            return false;
        }

        private bool AreWindowsServicesPresentAfterSuccessfulUninstall(PackageDescriptor descriptor, int exitCode, WindowsInstallerOperation operation, UpgradeStatus state)
        {
            // The null-conditional guards a null descriptor, and the query runs only for an
            // uninstall mapped to Success, so 3010 and failures skip it.
            if (descriptor?.AgentProcessModels != null 
                && operation == WindowsInstallerOperation.Uninstall 
                && state == UpgradeStatus.Success)
            {
                // A single service reporting Present is enough to make the result true.
                return _agentServicesManager.GetAgentServicesInfo(descriptor.AgentProcessModels.Select(s => new AgentServiceInfo
                {
                    ServiceName = s.ServiceName, ProcessName = s.ProcessName
                }).ToList()).Any(s => s.Present);
            }
            // This log is written on every call that does not qualify, installs included.
            _logger.Log.Information("Skipping AreWindowsServicesPresentAfterSuccessfulUninstall, " +
                                    $" exitCode={exitCode}, operation={operation}, state={state}");
            return false;
        }
        
    }
}
