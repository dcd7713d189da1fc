/*
 * Holds the registry paths, upgrade codes, service names and event provider names shared by the
 * setup actions, plus two helpers. GetBundleProperty scans the product subkeys under
 * EdgeServiceUninstallString and reads one value from the bundle that matches an upgrade code.
 * GetReconfigureInformation turns the Reconfigure property into the bool that the actions use to
 * decide whether to do their work.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Obrotro.CloudServices.SetupTools.CustomActions.Utilities;

namespace Obrotro.CloudServices.SetupTools.CustomActions.Core
{
    using System.Linq;
    using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;

    public class CwsConfiguration
    {
        public const string ConfiguredSubKey = "Configured";
        public const string ImmediateUpgradeSubKey = "ImmediateUpgrade";
        public const string EdgeServerIdSubKey = "EdgeServerId";
        public const string EdgeServiceUninstallString = @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        // Path to this section must be kept up-to-date with the path to the above key 'EdgeServiceUninstallString'
        public const string CurrentUserInstallSubKey = @"Software\Obrotro\CloudServices\Install";

        // Paths to the CloudServices subkeys
        public const string AgentFoundationSubKey = @"Software\Obrotro\CloudServices\AgentFoundation";
        public const string CloudServicesSubKey = @"Software\Obrotro\CloudServices";
        public const string EdgeServiceUpgradeCode = "{9102F0E8-8E6B-467E-A194-2B2DFFA8857A}";
        public const string EdgeServiceComponentsUpgradeCode = "{79591604-E9FB-4B5C-AE64-30C41AEB8AFD}";
        public const string EdgeServiceName = "EdgeService";
        public const string RegisteredServiceNameKey = "RegisteredServiceName";

        /// <summary>
        /// Returns a new array on each call, so a caller that changes the array does not affect
        /// later callers.
        /// </summary>
        public static string[] GetLogTraceProviders
        {
            get
            {
                // These are the 'Controls' for the Obrotro Service Runtime logs. By adding the manifest properly, these can be turned on via wevutil.exe
                return new string[] { "Obrotro-WEMConnectorProvider-Application" };
            }
        }

        /// <summary>
        /// Uses the same fresh-array pattern as GetLogTraceProviders and returns eight provider
        /// names.
        /// </summary>
        public static string[] GetSerilogProviders
        {
            get
            {
                // These come from other modules that use serilog
                return new string[] { "Obrotro-CloudServicesAgent-Application",
                                      "Obrotro-CloudServicesAgent-Performance",
                                      "Obrotro-CloudServicesAgentDiscovery-Application",
                                      "Obrotro-CloudServicesAgentLogger-Application",
                                      "Obrotro-CloudServicesAgentSystem-Application",
                                      "Obrotro-CloudServicesAgentWatchDog-Application",
                                      "Obrotro-CloudServicesCredentialProvider-Application",
                                      "Obrotro-CloudServicesWebRelayAgent-Application" };
            }
        }

        public const int ApiQueryIntervalTime = 30000;
        public const string AgentWatchDogServiceName = "ObrotroWorkspaceCloudAgentWatchDog";

        /// <summary>
        /// Returns the propertyName value from the first product subkey whose first
        /// BundleUpgradeCode entry equals upgradeCode, ignoring case. It returns an empty string
        /// when the uninstall key is missing, nothing matches or opening the key fails.
        /// </summary>
        internal static string GetBundleProperty(ILog log, string upgradeCode, string propertyName)
        {
            string result = string.Empty;

            try
            {
                var reg = new RegistryHelper();

                using (var regKey = reg.OpenLocalMachineKey(EdgeServiceUninstallString))
                {
                    if (regKey == null)
                    {
                        return result;
                    }

                    foreach (var productKeyName in regKey.GetSubKeyNames())
                    {
                        using (var productKey = regKey.OpenSubKey(productKeyName))
                        {
                            if (productKey == null)
                                continue;

                            try
                            {
                                // The value is read as a multi-string; a value of another type
                                // makes the cast throw, and the inner catch logs that before
                                // moving on to the next subkey.
                                var bundleUpgradeCode = (string[])productKey.GetValue("BundleUpgradeCode");

                                if (bundleUpgradeCode == null)
                                    continue;

                                // Only the first entry is compared; an empty array is treated like
                                // a missing value.
                                var installedUpgradeCode = bundleUpgradeCode.Length > 0 ? bundleUpgradeCode[0] : null;

                                if (installedUpgradeCode == null || !upgradeCode.Equals(installedUpgradeCode, StringComparison.OrdinalIgnoreCase))
                                    continue;

                                // If the matched subkey has no such value, result becomes null and
                                // the scan still stops here, so callers can receive null as well
                                // as an empty string.
                                result = (string)productKey.GetValue(propertyName);
                                break;
                            }
                            catch (Exception ex)
                            {
                                log.Write(Common.LogEntryType.Error, "Edge Service Registry Get Value failed: " + ex.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures opening or enumerating the uninstall key go to Trace rather than the
                // passed log, and the method then returns result.
                Trace.TraceError("Edge Service Registry Get failed: " + ex.Message);
            }

            return result;
        }

        /// <summary>
        /// Gets the reconfigure information.
        /// </summary>
        /// <param name="log">The log.</param>
        /// <param name="properties">The properties.</param>
        /// <returns>True if a reconfigure operation, false otherwise.</returns>
        internal static bool GetReconfigureInformation(ILog log, IDictionary<string, string> properties)
        {
            // A missing key gives false; otherwise bool.TryParse decides, so 'True' gives true
            // while '1', 'yes' or an empty string give false.
            if (!properties.ContainsKey("Reconfigure"))
            {
                log.Write(Common.LogEntryType.Information, "Reconfigure flag not set.");
                return false;
            }

            var reconfigure = properties["Reconfigure"];

            log.Write(Common.LogEntryType.Information, "Reconfigure flag : {0}", reconfigure);

            return bool.TryParse(reconfigure, out var result) && result;
        }
    }
}
