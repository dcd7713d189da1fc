using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Obrotro.CloudServices.AgentFoundation.Common.Registry
{
    /// <summary>
    /// Registry-related constants and static functions for accessing the Edge
    /// Service settings and uninstalling the instances on the machine.
    /// </summary>
    public static class RegistryHelper
    {
        /// <summary>
        /// Root key for AF AgentFoundation registry entries
        /// </summary>
        public const string AgentFoundationRegistry = @"SOFTWARE\Obrotro\CloudServices\AgentFoundation";

        public const string AgentFoundationInstallRegistry = @"SOFTWARE\Obrotro\CloudServices\Install\AgentFoundation\";

        public const string AgentDiscoveryRegistry = @"SOFTWARE\Obrotro\CloudServices\AgentDiscovery\";

        /// <summary>
        /// Root key for AF AgentAdministration registry entries
        /// </summary>
        public const string AgentAdministrationRegistry = @"SOFTWARE\Obrotro\CloudServices\AgentAdministration";

        /// <summary>
        /// AF Logger registry entries
        /// </summary>
        public const string AgentLoggerRegistry = @"SOFTWARE\Obrotro\CloudServices\AgentLogger\";

        /// <summary>
        /// Uninstall registry key of the installed bundles
        /// </summary>
        public const string BundleUninstallKey =
            @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// AF WatchDog install registry entries
        /// </summary>
        public const string AgentWatchDogInstallRegistry =
            @"SOFTWARE\Obrotro\CloudServices\Install\AgentWatchDog\";

        /// <summary>
        /// Static and mutable, unlike the constants around it, so any caller can change it for the
        /// whole process.
        /// </summary>
        public static string AgentHubServiceName = "agenthub";

        /// <summary>
        /// Upgrade code for the Edge Service MSI
        /// </summary>
        public const string EdgeServiceUpgradeCode = @"{9102F0E8-8E6B-467E-A194-2B2DFFA8857A}";

        /// <summary>
        /// Upgrade code for the Edge Service Components MSI
        /// </summary>
        public const string EdgeServiceComponentsUpgradeCode = @"{79591604-E9FB-4B5C-AE64-30C41AEB8AFD}";

        /// <summary>
        /// Upgrade code for the Edge Service Prerequisites MSI
        /// </summary>
        public const string EdgeServicePrerequisitesUpgradeCode = @"{FAF41F87-FC6C-4EA8-A50E-5811BAB9198A}";

        /// <summary>
        /// Reconfigure switch to prevent reloading of the configuration when not required
        /// </summary>
        public const string ReconfigureFalse = "Reconfigure:false";

        /// <summary>
        /// The string to use to query the registry for the quiet uninstall string for a MSI.
        /// </summary>
        public const string QuietUninstallString = "QuietUninstallString";

        public const string BundleVersion = "BundleVersion";

        /// <summary>
        /// Default version for the Components MSI.  In the case that the components MSI is uninstalled independently (which should never happen),
        /// we clear the version from the components MSI, and apply this value instead.  We can't actually clear the installed version until
        /// the bundle uninstall is complete.  Otherwise, bootstrapper would try to reinstall the component.
        /// </summary>
        public const string EdgeServiceComponentsDefaultVersion = @"0.0.0.1";

        /// <summary>
        /// Trust service key rotation polling interval
        /// </summary>
        public static TimeSpan TrustPollingIntervalForKeyRotation = TimeSpan.FromDays(1);

        public static int KeyRotationRetryCount = 3;

        public static TimeSpan ProxySettingReportInterval = TimeSpan.FromHours(6);

        /// <summary>
        /// Time interval to report local host uri
        /// </summary>
        public static TimeSpan LocalHostIntervalInMinutes = TimeSpan.FromMinutes(1);

        public static TimeSpan AgentHubServiceBusRetryInterval = TimeSpan.FromMinutes(2);

        /// <summary>
        /// Time interval after which the registration key should be set unconditionally
        /// </summary>
        public const int ApiQueryIntervalTime = 30000;

        /// <summary>
        /// Machine restart flag time interval
        /// </summary>
        public static int MachineRestartInterval = 60;

        public static string TrustServiceName = "trust";

        public static string MessagingServiceName = "messaging";

        public static string RegistryServiceName = "registry";

        private const string BundleUninstallKeyFieldDisplayVersion = "DisplayVersion";

        private const string BundleUninstallKeyFieldBundleUpgradeCode = "BundleUpgradeCode";


        /// <summary>
        /// The enum value's name becomes the key, e.g. AgentAdministration gives
        /// SOFTWARE\Obrotro\CloudServices\AgentAdministration\.
        /// </summary>
        public static string GetAgentPath(SettingSection location)
        {
            return $@"SOFTWARE\Obrotro\CloudServices\{location}\";
        }

        public static string GetAgentWatchDogVersion(IRegistry? registry = null)
        {
            return GetRegistryValue(AgentWatchDogInstallRegistry, "ProductVersion", string.Empty, registry);
        }

        /// <summary>
        /// Gets the value for the given setting from the registry for the given section.
        /// If the setting is not found, the default value is returned.
        /// </summary>
        /// <typeparam name="T">Object type for the value returned</typeparam>
        /// <param name="location">Section to read the setting from</param>
        public static T GetSetting<T>(SettingSection location, string name, T defaultValue, IRegistry? registry = null)
        {
            return GetRegistryValue(GetAgentPath(location), name, defaultValue, registry);
        }


        /// <summary>
        /// Returns true if upgrade is disabled based on registry NewUpgradeDisabled value
        /// </summary>
        public static bool NewUpgradeDisabled(IRegistry? registry = null)
        {
            // Only a stored value of 1 counts; any other value, or a value that is not an int,
            // counts as enabled.
            return GetRegistryValue(GetAgentPath(SettingSection.AgentAdministration), "NewUpgradeDisabled", 0, registry) == 1;
        }

        /// <summary>
        /// Returns true if new download is disabled based on registry NewDownloadDisabled value
        /// </summary>
        public static bool NewDownloadDisabled(IRegistry? registry = null)
        {
            return GetRegistryValue(GetAgentPath(SettingSection.AgentAdministration), "NewDownloadDisabled", 0, registry) == 1;
        }

        /// <summary>
        /// Returns true if Version comparison should be disabled.
        /// </summary>
        public static bool DisableVersionCompare(IRegistry? registry = null)
        {
            return GetRegistryValue(GetAgentPath(SettingSection.AgentAdministration), "DisableVersionCompare", 0, registry) == 1;
        }

        /// <summary>
        /// Gets the version of an installed bundle.
        /// </summary>
        /// <param name="upgradeCode">The upgrade code that uniquely identifies a bundle to Bootstrapper</param>
        /// <param name="registry">Registry wrapper constructed by the caller</param>
        /// <returns>Installed version, or an empty string if the bundle is not installed.</returns>
        public static string GetInstalledVersion(string upgradeCode, IRegistry? registry = null)
        {
            // Passing null as the version matches the first bundle with this upgrade code,
            // whatever its version.
            return GetBundleProperty(upgradeCode, BundleVersion, null, registry);
        }

        /// <summary>
        /// Gets the uninstall string for an installed bundle.
        /// </summary>
        /// <param name="upgradeCode">The upgrade code that uniquely identifies a bundle to Bootstrapper</param>
        /// <param name="registry">Registry wrapper constructed by the caller</param>
        /// <param name="version">Specific version of the bundle to uninstall</param>
        public static string GetUninstallString(string upgradeCode, string? version = null, IRegistry? registry = null)
        {
            return GetBundleProperty(upgradeCode, QuietUninstallString, version, registry);
        }

        /// <summary>
        /// Gets the given property of an installed bundle.
        /// </summary>
        /// <param name="upgradeCode">The upgrade code that uniquely identifies a bundle to Bootstrapper</param>
        /// <param name="propertyName">The name of the bundle property to retrieve</param>
        /// <param name="targetVersion">Specific version of the bundle to query</param>
        /// <param name="registry">Registry wrapper constructed by the caller</param>
        public static string GetBundleProperty(string upgradeCode, string propertyName, string? targetVersion, IRegistry? registry)
        {
            // An empty string is returned when the uninstall key is missing, no bundle matches, or
            // reading fails.
            var propertyValue = string.Empty;
            registry ??= new RegistryWrap();
            try
            {
                using var uninstallKey = registry.LocalMachine.OpenSubKey(BundleUninstallKey);

                if (uninstallKey == null)
                    return propertyValue;

                foreach (var subKey in uninstallKey.GetSubKeyNames())
                {
                    using var productKey = uninstallKey.OpenSubKey(subKey);

                    if (productKey == null)
                        continue;

                    try
                    {
                        // Only the first entry of the multi-string upgrade-code value is compared;
                        // a value of another type throws and that subkey is skipped after tracing.
                        var bundleUpgradeCodes = (string[]?)productKey.GetValue(BundleUninstallKeyFieldBundleUpgradeCode);
                        if (bundleUpgradeCodes == null)
                            continue;

                        var bundleUpgradeCode = bundleUpgradeCodes.Length == 0 ? null : bundleUpgradeCodes[0];
                        if (bundleUpgradeCode == null || !upgradeCode.Equals(bundleUpgradeCode, StringComparison.OrdinalIgnoreCase))
                            continue;

                        if (targetVersion != null)
                        {
                            var displayVersion = (string)productKey.GetValue(BundleUninstallKeyFieldDisplayVersion);
                            // Compared with DisplayVersion, ignoring case; a subkey without
                            // DisplayVersion never matches a given version.
                            if (!targetVersion.Equals(displayVersion, StringComparison.OrdinalIgnoreCase))
                                continue;
                        }

                        // Stops at the first match even when the property is absent there, in
                        // which case the result is null.
                        propertyValue = (string)productKey.GetValue(propertyName);
                        break;
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError("Edge Service Registry Get Value failed: " + ex.Message);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("Edge Service Registry Get failed: " + ex.Message);
            }

            return propertyValue;
        }

        /// <summary>
        /// Gets the given property of an installed bundle by specific productCode.
        /// </summary>
        /// <param name="productCode">The identifier about the registry GUID of the product</param>
        /// <param name="propertyName">The name of the bundle property to retrieve</param>
        /// <param name="registry">Registry wrapper constructed by the caller</param>
        /// <returns>Registry value result from GetValue operation</returns>
        public static RegistryResult GetBundlePropertyByProductId(string productCode,
                                                                string propertyName, IRegistry? registry)
        {
            var bundleKeyPath = $@"{BundleUninstallKey}\{productCode}";

            return GetValue(RegistryHive.LocalMachine, bundleKeyPath, propertyName, registry);
        }

        /// <summary>
        /// Uses a direct cast, not a conversion, so the registry type must match T exactly
        /// (REG_DWORD for int); a mismatch returns the default.
        /// </summary>
        private static T GetRegistryValue<T>(string keyName, string propertyName, T defaultValue, IRegistry? registry)
        {
            var reg = registry ?? new RegistryWrap();
            using var key = reg.LocalMachine.OpenSubKey(keyName);

            var value = defaultValue;
            try
            {
                var regValue = key?.GetValue(propertyName);
                if (regValue != null)
                    value = (T) regValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }

            return value;
        }

        /// <summary>
        /// Determine if the machine is awaiting a restart to complete an operation
        /// </summary>
        /// <param name="reason">If the machine is awaiting a restart, describes the <paramref name="reason"/>; otherwise <see cref="null" />.</param>
        /// <returns><see cref="true" /> if the the machine is awaiting a restart; otherwise <see cref="false" />.</returns>
        public static bool IsRestartPending(out string reason)
        {
            return IsRestartPending(null, out reason);
        }

        /// <summary>
        /// Determine if the machine is awaiting a restart to complete an operation
        /// </summary>
        /// <param name="registry"><see cref="IRegistry" /> to use to open the registry keys.</param>
        /// <param name="reason">If the machine is awaiting a restart, describes the <paramref name="reason"/>; otherwise <see cref="null" />.</param>
        /// <returns><see cref="true" /> if the the machine is awaiting a restart; otherwise <see cref="false" />.</returns>
        public static bool IsRestartPending(IRegistry? registry, out string reason)
        {
            registry ??= new RegistryWrap();
            // Checked in order; the first signal found is the reason reported, and later sources
            // are not read.
            using (var registryKey = registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\Component Based Servicing\RebootPending"))
            {
                if (registryKey is not null)
                {
                    reason = @"HKLM\Software\Microsoft\Windows\CurrentVersion\Component Based Servicing\RebootPending";
                    return true;
                }
            }

            using (var registryKey = registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired"))
            {
                if (registryKey is not null)
                {
                    reason = @"HKLM\Software\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\RebootRequired";
                    return true;
                }
            }

            using (var registryKey = registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Updates\UpdateExeVolatile"))
            {
                // Only a nonzero DWORD counts; a missing key or value gives the default 0.
                var value = registryKey?.GetValue("Flags", 0);
                if (value is int && (int)value != 0)
                {
                    reason = $"HKLM\\Software\\Microsoft\\Updates\\UpdateExeVolatile[Flags={value}]";
                    return true;
                }
            }

            using (var registryKey = registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager"))
            {
                var value = registryKey?.GetValue("PendingFileRenameOperations");
                var isPending = ArePendingMoveOperationsScheduled(value, out reason);
                // The pending pair is wrapped in the full key path, e.g. "\??\C:\a|\??\C:\b" gives
                // "...[PendingFileRenameOperations = '\??\C:\a|\??\C:\b']".
                reason = isPending ? @$"HKLM\SYSTEM\CurrentControlSet\Control\Session Manager[PendingFileRenameOperations = '{reason}']" : null;
                return isPending;
            }
        }

        /// <inheritdoc cref="IsRestartPending" />
        private static bool ArePendingMoveOperationsScheduled(object value, out string reason)
        {
            if (value is not string[] arrValue)
            {
                reason = null;
                return false;
            }

            // The message should be a list of pairs of null-terminated strings (pairs that start with '\??\')
            // If the strings are correctly paired, our scan should come out clean (no partials)
            string currentSource = null;
            string pendingMove = null;

            foreach (var strValue in arrValue)
            {
                // Entries starting with \??\ are paths; the empty entry after a source means
                // delete, which resets the pairing.
                var softHasMatch = strValue.StartsWith(@"\??\");
                if (currentSource is not null)
                {
                    if (softHasMatch)
                    {
                        pendingMove = strValue;
                        // Stops at the first source followed by a target, so only one rename pair
                        // is reported.
                        break;
                    }
                    
                    // A source followed by an entry not starting with \??\ is a delete rather than
                    // a move and is dropped.
                    currentSource = null;
                }
                else if (softHasMatch == true)
                {
                    currentSource = strValue;
                }
            }

            var result = currentSource is not null && pendingMove is not null;
            reason = result ? $"{currentSource}|{pendingMove}" : null;
            return result;
        }

        /// <summary>
        /// Builds an ACL that drops inherited rules and gives full control to Administrators,
        /// Creator Owner, Local System and Network Service only, applied to subkeys as well.
        /// </summary>
        public static RegistrySecurity GetRegistrySecurity()
        {
            var registrySecurity = new RegistrySecurity();

            // Blocks inheritance from the parent, so only the four rules below apply to the new
            // key.
            registrySecurity.SetAccessRuleProtection(isProtected: true, preserveInheritance: false);

            var securityIdentifiers = new[]
            {
                new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null),
                new SecurityIdentifier(WellKnownSidType.CreatorOwnerSid, null),
                new SecurityIdentifier(WellKnownSidType.LocalSystemSid, null),
                new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null)
            }.Select(securityIdentifier => new RegistryAccessRule(
                identity: securityIdentifier,
                registryRights: RegistryRights.FullControl,
                inheritanceFlags: InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                propagationFlags: PropagationFlags.None,
                type: AccessControlType.Allow));

            foreach (var securityIdentifier in securityIdentifiers)
                registrySecurity.SetAccessRule(securityIdentifier);

            return registrySecurity;
        }

        /// <summary>
        /// Get value to locally selected RegistryKey
        /// </summary>
        /// <param name="strHive">Hive Key base</param>
        /// <param name="key">Key</param>
        /// <param name="name">Value name</param>
        /// <param name="registry">Injected registry</param>
        /// <returns>Object as registry value</returns>
        public static RegistryResult GetValue(string strHive, string key, string name, IRegistry? registry = null)
        {
            try
            {
                // Hive names are parsed ignoring case, e.g. "localmachine" gives
                // RegistryHive.LocalMachine; an unknown name returns an exception result.
                var hive = ParseEnum<RegistryHive>(strHive);
                return GetValue(hive, key, name, registry);
            }
            catch (Exception e)
            {
                return new RegistryResult
                {
                    Value = e.Message,
                    OperationResult = RegistryOperationResult.Error
                };
            }
        }

        /// <summary>
        /// Get value to locally selected RegistryKey
        /// </summary>
        /// <param name="hive">Hive Key base</param>
        /// <param name="key">Key</param>
        /// <param name="name">Value name</param>
        /// <param name="registry">Injected registry</param>
        /// <returns>Object as registry value</returns>
        public static RegistryResult GetValue(RegistryHive hive, string key, string name, IRegistry? registry = null)
        {
            registry ??= new RegistryWrap();
            // The 64-bit view is always used, so on 64-bit Windows keys are not redirected to
            // Wow6432Node.
            using var regKey = registry.OpenBaseKey(hive, RegistryView.Registry64).OpenSubKey(key);
            try
            {
                if (regKey == null)
                {
                    return new RegistryResult
                    {
                        Value = "Key do not exist", 
                        OperationResult = RegistryOperationResult.KeyNotFound
                    };
                }

                var value = regKey.GetValue(name);
                // A missing value gives ValueNotFound with a message string in Value, so callers
                // must check OperationResult before using Value.
                return value != null? new RegistryResult()
                {
                    Value = value,
                    OperationResult = RegistryOperationResult.Success
                } : new RegistryResult()
                {
                    Value = "Value do not exist", 
                    OperationResult = RegistryOperationResult.ValueNotFound
                };
            }
            catch (Exception e)
            {
                return new RegistryResult()
                {
                    Value = e.Message,
                    OperationResult = RegistryOperationResult.Error
                };
            }
        }

        /// <summary>
        /// Set value to locally selected RegistryKey, create in case of non existent
        /// </summary>
        /// <param name="strHive">Local Machine hive or Current user hive</param>
        /// <param name="key">Registry Key</param>
        /// <param name="name">Value name</param>
        /// <param name="strValueKind">type of registry value</param>
        /// <param name="value">Value</param>
        /// <param name="registry">Injected registry</param>
        /// <returns>Result of operation <see cref="RegistryResult"/></returns>
        public static RegistryResult SetValue(string strHive, string key, string name, string strValueKind,
            object value, IRegistry? registry = null)
        {
            try
            {
                var hive = ParseEnum<RegistryHive>(strHive);
                var hiveType = ParseEnum<RegistryValueKind>(strValueKind);
                return SetValue(hive, key, name, hiveType, value, registry);
            }
            catch (Exception e)
            {
                return new RegistryResult
                {
                    Value = e.Message,
                    OperationResult = RegistryOperationResult.Error
                };
            }
        }

        /// <summary>
        /// Set value to locally selected RegistryKey, create in case of non existent
        /// </summary>
        /// <param name="hive">Local Machine hive or Current user hive</param>
        /// <param name="key">Registry Key</param>
        /// <param name="name">Value name</param>
        /// <param name="valueKind">type of registry value</param>
        /// <param name="value">Value</param>
        /// <param name="registry">Injected registry</param>
        /// <returns>Result of operation <see cref="RegistryResult"/></returns>
        public static RegistryResult SetValue(RegistryHive hive, string key, string name, RegistryValueKind valueKind,
            object value, IRegistry? registry = null)
        {
            registry ??= new RegistryWrap();
            // CreateSubKey opens the key or creates it with default security, so a set never fails
            // just because the key is missing.
            using var regKey =
                registry.OpenBaseKey(hive, RegistryView.Registry64).CreateSubKey(
                    key,
                    RegistryKeyPermissionCheck.ReadWriteSubTree);
            try
            {
                if (regKey == null)
                {
                    return new RegistryResult
                    {
                        Value = "Unable to open or create key",
                        OperationResult = RegistryOperationResult.Error
                    };
                }

                regKey.SetValue(name, value, valueKind);
                return new RegistryResult
                {
                    Value = "Registry value set",
                    OperationResult = RegistryOperationResult.Success
                };
            }
            catch (Exception e)
            {
                return new RegistryResult
                {
                    Value = e.Message,
                    OperationResult = RegistryOperationResult.Error
                };
            }
        }

        /// <summary>
        /// Deletes the specified value from locally selected opened <see cref="RegistryKey"/>
        /// </summary>
        /// <param name="strHive">Local Machine hive or Current user hive</param>
        /// <param name="key">Registry Key</param>
        /// <param name="name">Value name</param>
        /// <param name="registry">Injected registry</param>
        /// <returns>Result of operation</returns>
        public static RegistryResult DeleteValue(string strHive, string key, string name, IRegistry? registry = null)
        {
            try
            {
                var hive = ParseEnum<RegistryHive>(strHive);
                return DeleteValue(hive, key, name, registry);
            }
            catch (Exception e)
            {
                return new RegistryResult
                {
                    Value = e.Message,
                    OperationResult = RegistryOperationResult.Error
                };
            }
        }


        /// <summary>
        /// Deletes the specified value from locally selected opened <see cref="RegistryKey"/>
        /// </summary>
        /// <param name="hive">Local Machine hive or Current user hive</param>
        /// <param name="key">Registry Key</param>
        /// <param name="name">Value name</param>
        /// <param name="registry">Injected registry</param>
        /// <returns>Result of operation</returns>
        public static RegistryResult DeleteValue(RegistryHive hive, string key, string name, IRegistry? registry = null)
        {
            registry ??= new RegistryWrap();
            using var regKey =
                registry.OpenBaseKey(hive, RegistryView.Registry64).OpenSubKey(key, RegistryKeyPermissionCheck.ReadWriteSubTree);
            try
            {
                if (regKey == null)
                {
                    return new RegistryResult
                    {
                        Value = "Unable to open key", 
                        OperationResult = RegistryOperationResult.KeyNotFound
                    };
                }

                // Deleting a value that does not exist throws, so it is reported as
                // Error rather than ValueNotFound.
                regKey.DeleteValue(name);
                return new RegistryResult()
                {
                    Value = "Registry value deleted", 
                    OperationResult = RegistryOperationResult.Success
                };
            }
            catch (Exception e)
            {
                return new RegistryResult
                {
                    Value = e.Message,
                    OperationResult = RegistryOperationResult.Error
                };
            }
        }

        /// <summary>
        /// Deletes the selected registry tree <see cref="RegistryKey"/>
        /// </summary>
        /// <param name="strHive">Local Machine hive or Current user hive</param>
        /// <param name="key">Registry Key</param>
        /// <param name="registry">Injected registry</param>
        /// <returns>Result of operation</returns>
        public static RegistryResult DeleteKey(string strHive, string key, IRegistry? registry = null)
        {
            try
            {
                var hive = ParseEnum<RegistryHive>(strHive);
                return DeleteKey(hive, key, registry);
            }
            catch (Exception e)
            {
                return new RegistryResult
                {
                    Value = e.Message,
                    OperationResult = RegistryOperationResult.Error,
                };
            }
        }

        /// <summary>
        /// Deletes the selected registry tree <see cref="RegistryKey"/>
        /// </summary>
        /// <param name="hive">Local Machine hive or Current user hive</param>
        /// <param name="key">Registry Key</param>
        /// <param name="registry">Injected registry</param>
        /// <returns>Result of operation</returns>
        public static RegistryResult DeleteKey(RegistryHive hive, string key, IRegistry? registry = null)
        {
            registry ??= new RegistryWrap();
            // The key is opened outside the try, so a failure opening the base key propagates
            // instead of becoming a result.
            using var regKey = registry.OpenBaseKey(hive, RegistryView.Registry64);
            try
            {
                // Removes the key with all its subkeys; a missing key throws and comes back as
                // Error.
                regKey.DeleteSubKeyTree(key);
                return new RegistryResult()
                {
                    Value = "Registry key deleted",
                    OperationResult = RegistryOperationResult.Success
                };
            }
            catch (Exception e)
            {
                return new RegistryResult
                {
                    Value = e.Message,
                    OperationResult = RegistryOperationResult.Error,
                };
            }
        }

        /// <summary>
        /// Get the list of sub keys located at the specific key
        /// </summary>
        /// <param name="strHive">Local Machine hive or Current user hive</param>
        /// <param name="key">Registry Key</param>
        /// <param name="maxDepth">Maximal depth of the retrieved items</param>
        /// <param name="registry">Injected registry</param>
        /// <returns>Result of operation</returns>
        public static RegistrySubKeyResult GetSubKeys(string strHive, string key, int maxDepth,
            IRegistry? registry = null)
        {
            try
            {
                var hive = ParseEnum<RegistryHive>(strHive);
                return GetSubKeys(hive, key, maxDepth, registry);
            }
            catch (Exception e)
            {
                return new RegistrySubKeyResult
                {
                    OperationMessage = e.Message, 
                    OperationResult = RegistryOperationResult.Error,
                    Value = null
                };
            }
        }

        /// <summary>
        /// Get the list of sub keys located at the specific key
        /// </summary>
        /// <param name="hive">Local Machine hive or Current user hive</param>
        /// <param name="key">Registry Key</param>
        /// <param name="maxDepth">Maximal depth of the retrieved items</param>
        /// <param name="registry">Injected registry</param>
        /// <returns>Result of operation</returns>
        public static RegistrySubKeyResult GetSubKeys(RegistryHive hive, string key, int maxDepth,
            IRegistry? registry = null)
        {
            registry ??= new RegistryWrap();
            try
            {
                // Depth starts at 1, so maxDepth 1 lists only direct subkeys and leaves their
                // SubKeys null; maxDepth 0 or less gives null as the value.
                var subKeys = IterateSubKeys(key, hive, 1, maxDepth, registry);
                return new RegistrySubKeyResult
                {
                    OperationMessage = "Success",
                    OperationResult = RegistryOperationResult.Success, 
                    Value = subKeys
                };
            }
            catch (Exception e)
            {
                return new RegistrySubKeyResult
                {
                    OperationMessage = e.Message,
                    OperationResult = RegistryOperationResult.Error,
                    Value = null
                };
            }
        }

        /// <summary>
        /// Recursively iterates all sub keys located at the specific key
        /// </summary>
        /// <param name="path">Key we are checking on</param>
        /// <param name="hive">Hive Key base</param>
        /// <param name="currentDepth">Current iteration depth</param>
        /// <param name="maxDepth">Maximal iteration depth</param>
        /// <param name="registry">Injected registry</param>
        /// <returns>List of selected sub keys in depth <= <paramref name="maxDepth"/> from <paramref name="path"/> of base key</returns>
        private static List<RegistrySubKeyItems>? IterateSubKeys(string path, RegistryHive hive, int currentDepth,
            int maxDepth, IRegistry registry)
        {
            // Beyond the limit null is returned, not an empty list, so leaves at the limit and
            // empty keys can be told apart.
            if (currentDepth > maxDepth)
                return null;

            var retList = new List<RegistrySubKeyItems>();

            // Every level reopens the base key, so a deep tree opens one base handle per visited
            // key.
            using var regKey = registry.OpenBaseKey(hive, RegistryView.Registry64);
            using var subKeyRootKey = regKey.OpenSubKey(path);
            // A missing path makes the whole listing fail, which GetSubKeys turns into
            // Error.
            if (subKeyRootKey == null)
                throw new Exception($@"Invalid registry path {path} ");

            foreach (var subKeyName in subKeyRootKey.GetSubKeyNames())
            {
                // The hive handle passed here is unused; the key is reopened from hiveType, and a
                // subkey deleted meanwhile yields null, which is still added to the list.
                var itemInstance = GetKeyValues(regKey, path, subKeyName, hive, registry);
                retList.Add(itemInstance);

                // Recursion here dereferences the item, so a subkey removed between listing and
                // reading throws and fails the whole listing.
                itemInstance.SubKeys = IterateSubKeys($@"{path}\{subKeyName}", hive, currentDepth + 1, maxDepth, registry);
            }

            return retList;
        }

        /// <summary>
        /// Get all values stored for specific registry path
        /// </summary>
        /// <param name="hive">Hive Key base</param>
        /// <param name="path">Subkey path we are checking on</param>
        /// <param name="keyName">Key name</param>
        /// <param name="hiveType">Hive type</param>
        /// <param name="registry">Injected registry</param>
        /// <returns>All values of <paramref name="keyName"/> at  <paramref name="path"/> of base key in <paramref name="hive"/></returns>
        public static RegistrySubKeyItems? GetKeyValues(IRegistryKey hive, string path, string keyName, RegistryHive hiveType, IRegistry registry)
        {
            var retObj = new RegistrySubKeyItems()
            {
                Key = keyName
            };
            var newKey = $@"{path}\{keyName}";

            using var regKey = registry.OpenBaseKey(hiveType, RegistryView.Registry64);
            using var subRegKey = regKey.OpenSubKey(newKey);
            if (subRegKey == null)
                return null;

            var valueNames = subRegKey.GetValueNames();

            foreach (var valueName in valueNames)
            {
                var value = subRegKey.GetValue(valueName);
                // Values are raw registry objects, e.g. an int for REG_DWORD or a string array for
                // REG_MULTI_SZ.
                var item = new KeyValuePair<string, object>(valueName, value);
                retObj.Values.Add(item);
            }

            return retObj;
        }

        public static T ParseEnum<T>(string value)
        {
            // Ignores case; a numeric string parses as that underlying value even when it names no
            // defined member.
            return (T)Enum.Parse(typeof(T), value, ignoreCase: true);
        }
    }
}
