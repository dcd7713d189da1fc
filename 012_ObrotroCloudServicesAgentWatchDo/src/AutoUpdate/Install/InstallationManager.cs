/*
 * Forwards install, uninstall, process-kill and upgrade requests to the privileged command client.
 * Each call goes through WcfRetry.Do with the retry count and base delays from configuration. Any
 * exception that escapes is caught and turned into a fixed result instead of being thrown: 1603
 * for install and uninstall, 3 for the two upgrades, and false for the boolean operations. The
 * package type picks between the MSI and bundle variants of install and uninstall.
 */
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Tools;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install
{
    public sealed class InstallationManager : IInstallationManager
    {
        private readonly ILogContext _logger;
        private readonly IPrivilegedCmdClient _privilegedCmdClient;
        private readonly IConfiguration _configuration;

        public InstallationManager(ILogContext logger, IPrivilegedCmdClient privilegedCmdClient, IConfiguration configuration)
        {
            _logger = logger;
            _privilegedCmdClient = privilegedCmdClient;
            _configuration = configuration;
        }

        /// <summary>
        /// Msi packages go to InstallMsi with path and product name, and Bundle packages go to
        /// RunInstallCommand with the path alone. Undefined and any other value return -1 without
        /// contacting the client.
        /// </summary>
        public int RunInstallCommand(string productName, string path, PackageType packageType)
        {
            _logger.Log.Information("InstallManager.RunInstallCommand('" + path + "')");
            try
            {
                switch (packageType)
                {
                    case PackageType.Msi:
                        return WcfRetry.Do(
                            () => _privilegedCmdClient.InstallMsi(path, productName),
                            _configuration.WcfRetries,
                            _configuration.WcfBaseDelaysInSecs
                            );

                    case PackageType.Bundle:
                        return WcfRetry.Do(
                            () => _privilegedCmdClient.RunInstallCommand(path),
                            _configuration.WcfRetries,
                            _configuration.WcfBaseDelaysInSecs
                            );
                    case PackageType.Undefined:
                        return -1;
                    default:
                        return -1;
                }
            }
            catch (Exception exception)
            {
                // The innermost exception's message is logged; the caller sees only the code 1603.
                _logger.Log.Error("InstallManager.RunInstallCommand Error: " + exception.GetBaseException().Message);
                return 1603;
            }
        }

        /// <summary>
        /// Works like RunInstallCommand but is keyed by upgrade code instead of path, with the same
        /// -1 and 1603 results.
        /// </summary>
        public int RunUninstallCommand(string productName, string upgradeCode, PackageType packageType)
        {
            _logger.Log.Information("InstallManager.RunUninstallCommand('" + upgradeCode + "')");
            try
            {
                switch (packageType)
                {
                    case PackageType.Msi:
                        // For Msi the upgrade code must parse as a Guid. A malformed code makes
                        // Guid.Parse throw FormatException inside the retried delegate, and if
                        // that leaves WcfRetry.Do the catch below returns 1603.
                        return WcfRetry.Do(
                            () => _privilegedCmdClient.UninstallMsi(Guid.Parse(upgradeCode), productName),
                            _configuration.WcfRetries,
                            _configuration.WcfBaseDelaysInSecs
                            );

                    case PackageType.Bundle:
                        // Bundles receive the upgrade code as a plain string, with no parsing.
                        return WcfRetry.Do(
                            () => _privilegedCmdClient.RunUninstallCommand(upgradeCode),
                            _configuration.WcfRetries,
                            _configuration.WcfBaseDelaysInSecs
                            );
                    case PackageType.Undefined:
                        return -1;
                    default:
                        return -1;
                }
            }
            catch (Exception exception)
            {
                _logger.Log.Error("InstallManager.RunUninstallCommand Error: " + exception.GetBaseException().Message);
                return 1603;
            }
        }

        /// <summary>
        /// The list is passed as given; the result is the client's answer, or false when an
        /// exception escapes.
        /// </summary>
        public bool KillProcesses(List<string> processesToKill)
        {
            try
            {
                return WcfRetry.Do(
                    () => _privilegedCmdClient.KillProcesses(processesToKill),
                    _configuration.WcfRetries,
                    _configuration.WcfBaseDelaysInSecs
                    );
            }
            catch (Exception exception)
            {
                _logger.Log.Error("PrivilegedCmdClient KillProcesses failed: " + exception.GetBaseException().Message);
                return false;
            }
        }

        public int InPlaceUpgrade(string fileName)
        {
            // A null or empty name returns 1 without calling the client, which keeps it apart from
            // 3, the failure code below.
            if (string.IsNullOrEmpty(fileName))
            {
                return 1;
            }

            try
            {
                return WcfRetry.Do(
                    () => _privilegedCmdClient.InPlaceUpgrade(fileName),
                    _configuration.WcfRetries,
                    _configuration.WcfBaseDelaysInSecs
                    );
            }
            catch (Exception exception)
            {
                // Unlike the install and uninstall methods, this logs the outer exception's
                // message, not the innermost one.
                _logger.Log.Error($"PrivilegedCmdClient InPlaceUpgrade failed: {exception.Message}");
                return 3;
            }
        }

        /// <summary>
        /// All five arguments are passed through unchanged. Only the installer path is checked, and
        /// a null or empty one returns 1 without a call; exceptions yield 3.
        /// </summary>
        public int BootStrapperUpgrade(string bootstrapperInstallerFullPath, string backupBootstrapperInstallerFullPath, string logQueueConnectionString, string logQueueName, bool disableVersionCompare)
        {
            if (string.IsNullOrEmpty(bootstrapperInstallerFullPath))
            {
                return 1;
            }

            try
            {
                return WcfRetry.Do(
                    () => _privilegedCmdClient.BootstrapperUpgrade(bootstrapperInstallerFullPath, backupBootstrapperInstallerFullPath, logQueueConnectionString, logQueueName, disableVersionCompare),
                    _configuration.WcfRetries,
                    _configuration.WcfBaseDelaysInSecs
                    );
            }
            catch (Exception exception)
            {
                _logger.Log.Error($"PrivilegedCmdClient BootstrapperUpgrade failed: {exception.Message}");
                return 3;
            }
        }

        /// <summary>
        /// Returns the client's answer, or false when an exception escapes, so a failed call reads
        /// the same as an unsuccessful unschedule.
        /// </summary>
        public bool UnscheduleAutoUpdater()
        {
            try
            {
                return WcfRetry.Do(
                    () => _privilegedCmdClient.UnscheduleAutoUpdater(),
                    _configuration.WcfRetries,
                    _configuration.WcfBaseDelaysInSecs
                    );
            }
            catch (Exception exception)
            {
                _logger.Log.Error($"PrivilegedCmdClient UnscheduleAutoUpdater failed: {exception.Message}");
                return false;
            }
        }
    }
}
