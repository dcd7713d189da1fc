/*
 * Reads two installed version strings from the local machine registry. Neither method throws: on
 * any failure they return an empty string (or the given default) and trace the error. Callers can
 * pass an IRegistry; otherwise a RegistryWrap is created.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using System;
using System.Diagnostics;

namespace Obrotro.CloudServices.AgentSystem
{
    internal static class Configuration
    {
        internal static string EdgeServiceVersion(IRegistry registry = null)
            => GetBundleProperty("{9102F0E8-8E6B-467E-A194-2B2DFFA8857A}", "BundleVersion", registry); // upgrade code for bundle

        internal static string AgentSystemVersion(IRegistry registry = null)
            => GetRegistryValue(
                "SOFTWARE\\Obrotro\\CloudServices\\Install\\AgentSystem\\",
                "ProductVersion", string.Empty, registry);

        /// <summary>
        /// Scans every subkey of the 32-bit Uninstall key and returns the named property from the
        /// first entry whose first bundle upgrade code matches, ignoring case.
        /// </summary>
        private static string GetBundleProperty(string upgradeCode, string propertyName, IRegistry registry)
        {
            registry = registry ?? new RegistryWrap();

            var retVal = string.Empty;

            try
            {
                // A missing Uninstall key gives an empty string.
                using (var keyParent = registry.LocalMachine.OpenSubKey("Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall"))
                {
                    if (keyParent == null)
                    {
                        return retVal;
                    }

                    foreach (var keyParentName in keyParent.GetSubKeyNames())
                    {
                        using (var keyChild = keyParent.OpenSubKey(keyParentName))
                        {
                            if (keyChild == null)
                            {
                                continue;
                            }

                            try
                            {
                                // Failures inside one entry, such as a value that is not a string
                                // array, are caught per entry so the scan goes on.
                                var upgradeCodes = (string[])keyChild.GetValue("BundleUpgradeCode", null);

                                if (upgradeCodes == null)
                                {
                                    continue;
                                }

                                // Only the first element is compared; for ["A","B"], only "A" can
                                // match.
                                string receivedUpgradeCode = (upgradeCodes.Length == 0) ? null : upgradeCodes[0];

                                if (receivedUpgradeCode == null ||
                                    !upgradeCode.Equals(receivedUpgradeCode, StringComparison.OrdinalIgnoreCase))
                                {
                                    continue;
                                }

                                retVal = (string)keyChild.GetValue(propertyName);
                                break;
                            }
                            catch (Exception e)
                            {
                                Trace.TraceError("Edge Service Registry Get Value failed: " + e.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Trace.TraceError("Edge Service Registry Get failed: " + e.Message);
            }

            return retVal;
        }

        /// <summary>
        /// Returns defaultValue when the key or value is missing, or when the stored value cannot
        /// be cast to T.
        /// </summary>
        private static T GetRegistryValue<T>(string keyName, string propertyName, T defaultValue, IRegistry registry)
        {
            registry = registry ?? new RegistryWrap();

            var returnValue = defaultValue;

            try
            {
                using (var subKey = registry.LocalMachine.OpenSubKey(keyName))
                {
                    var value = subKey?.GetValue(propertyName);
                    if (value != null)
                    {
                        returnValue = (T)value;
                    }
                }
            }
            catch (Exception)
            {
                return defaultValue;
            }
            return returnValue;
        }
    }
}
