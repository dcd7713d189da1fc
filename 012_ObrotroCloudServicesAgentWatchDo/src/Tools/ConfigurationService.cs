/*
 * Decides whether the watchdog may take the maintenance lock, and provides a temp-folder cleanup
 * helper. CanGrabMaintenanceLock allows the lock outright on a fresh install, or when the registry
 * settings already show maintenance. Otherwise it refuses only while the connector is in LHC mode.
 * That mode requires the configuration flag to be on, the OutageModeEntered registry value (read
 * through the privileged command client) to equal 1, and a HighAvailabilityService process to be
 * running. FileSystemUtils deletes the files directly inside the temp folder and logs failures
 * instead of throwing.
 */
using System;
using System.Diagnostics;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentFoundation.Common.Tools;
using Obrotro.CloudServices.AgentWatchDog.Settings;

namespace Obrotro.CloudServices.AgentWatchDog.Tools
{
    public sealed class ConfigurationService : IConfigurationService
    {
        private readonly ILogContext _logContext;
        private readonly IPrivilegedCmdClient _privilegedCmdClient;
        private readonly IConfiguration _configuration;
        private readonly IRegistry _registry;
        private readonly IAgentWatchDogSettings _awdSettings;

        public ConfigurationService(
            ILogContext logContext,
            IPrivilegedCmdClient privilegedCmdClient,
            IConfiguration configuration,
            IAgentWatchDogSettings awdSettings,
            IRegistry registry = null)
        {
            _logContext = logContext;
            // The log context and registry are not checked. The registry may be null and is passed
            // on to RegistryHelper.
            _privilegedCmdClient = privilegedCmdClient ?? throw new ArgumentNullException(nameof(privilegedCmdClient));
            _configuration = configuration ?? throw new ArgumentNullException(nameof(configuration));
            _awdSettings = awdSettings ?? throw new ArgumentNullException(nameof(awdSettings));
            _registry = registry;
        }

        public bool CanGrabMaintenanceLock()
        {
            var isFreshInstall = IsFreshInstall(_registry);
            var inMaintenance = _awdSettings.RegistrySettings.InMaintenance;

            if (isFreshInstall || inMaintenance)
            {
                _logContext.Log.Information($"ConfigurationService.CanGrabMaintenance: {_awdSettings.RegistrySettings.EdgeServerId} " +
                                           $"InMaintenance: {inMaintenance} and IsFreshInstallResolution: {isFreshInstall}. Returning CanGrabMaintenance: true.");
                return true;
            }

            // IsConnectorInLhcMode returns true when the lock should be refused, so its result is
            // negated here.
            return !IsConnectorInLhcMode();
        }

        private bool IsConnectorInLhcMode()
        {
            // With the feature turned off, LHC mode is never reported and the lock is allowed.
            if (!_configuration.SupportLhcModeMaintenance)
            {
                _logContext.Log.Information("ConfigurationService.IsConnectorInLhcMode: " + _awdSettings.RegistrySettings.EdgeServerId +
                                            " LHC Support is not enabled. Returning CanGrabMaintenance: true.");
                return false;
            }

            const string registryHive = "LocalMachine";
            const string key = @"Software\Obrotro\Broker\Service\State\LHC";
            const string name = "OutageModeEntered";

            var registryCommand = new RegistryCommand
            {
                RegistryHive = registryHive,
                Key = key,
                Name = name,
            };

            var outageModeEntered = false;
            // A read failure, a non-success result, or any value other than 1 leaves
            // outageModeEntered false, which allows the lock.
            var registryResult = ExecuteRegistryCommand(registryCommand);
            if (registryResult != null && registryResult.OperationResult == RegistryOperationResult.Success)
            {
                outageModeEntered = (int)registryResult.Value == 1;
            }

            const string highAvailabilityServiceProcess = "HighAvailabilityService";
            var haServiceRunning = GetProcess(highAvailabilityServiceProcess) != null;
            // Both conditions must hold. A running service without the outage flag, or the flag
            // without the service, still allows the lock.
            var processIsRunningAndOutageModeEntered = haServiceRunning && outageModeEntered;

            _logContext.Log.Information($"ConfigurationService.IsConnectorInLhcMode: {_awdSettings.RegistrySettings.EdgeServerId} " +
                                        $"LHC Support is enabled, HAService running: {haServiceRunning}, " +
                                        $"Registry value: {outageModeEntered}, Returning CanGrabMaintenance: {!processIsRunningAndOutageModeEntered}.");

            return processIsRunningAndOutageModeEntered;
        }

        private RegistryResult ExecuteRegistryCommand(RegistryCommand cmd)
        {
            RegistryResult result = null;
            try
            {
                // The call is retried using the configured count and base delay. If it still
                // throws, an Error result with value 0 is returned instead, so the exception never
                // reaches the caller.
                result = WcfRetry.Do(() => _privilegedCmdClient.ExecuteRegistryCommand(cmd), _configuration.WcfRetries, _configuration.WcfBaseDelaysInSecs, null);
            }
            catch (Exception)
            {
                result = new RegistryResult { OperationResult = RegistryOperationResult.Error, Value = 0 };
            }

            return result;
        }

        private static Process GetProcess(string process)
        {
            try
            {
                // Only whether a process with this exact name exists matters. The first match is
                // returned, and any error counts as not running.
                var processes = Process.GetProcessesByName(process);
                return processes.Length > 0 ? processes[0] : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private bool IsFreshInstall(IRegistry registry = null)
        {
            var installedVersion = RegistryHelper.GetInstalledVersion("{79591604-E9FB-4B5C-AE64-30C41AEB8AFD}", registry);

            return string.IsNullOrEmpty(installedVersion) || string.Equals("0.0.0.1", installedVersion);
        }
    }

    internal static class FileSystemUtils
    {
        public static void TryCleanTempFolder(ILogContext logContext)
        {
            try
            {
                // Only files at the top level of the temp path are deleted, and subfolders are
                // left alone. A file that fails to delete, for example because it is in use, is
                // logged and the loop moves on.
                var di = new System.IO.DirectoryInfo(System.IO.Path.GetTempPath());

                foreach (var file in di.EnumerateFiles())
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception ex)
                    {
                        logContext.Log.Error($"An error occurred deleting file {file.Name} message={ex.Message}");
                    }
                }
            }
            catch (Exception ex)
            {
                logContext.Log.Error($"An error occurred retrieving temp directory files message={ex.Message}");
            }
        }
    }
}
