/*
 * Lets code that takes IRegistryHelperWrapper reach the static RegistryHelper through an instance.
 * Most members forward their arguments unchanged to the matching RegistryHelper member, including
 * optional IRegistry values that default to null. A few members instead return fixed values
 * defined here: upgrade codes, registry key paths, a default version string and a query interval.
 */
using System;

using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AutoUpdater.Core.Interfaces;

using Microsoft.Win32;

namespace Obrotro.CloudServices.AutoUpdater.Core.Tools
{
    public class RegistryHelperWrapper : IRegistryHelperWrapper
    {
        /// <summary>
        /// Identical to the upgrade code that WindowsInstallerSettings.EdgeServiceVersion passes to
        /// RegistryHelper, so the two must be changed together.
        /// </summary>
        public string EdgeServiceUpgradeCode => "{9102F0E8-8E6B-467E-A194-2B2DFFA8857A}";

        /// <summary>
        /// These key paths carry no hive; callers supply the hive separately to GetValue, SetValue,
        /// DeleteValue or DeleteKey.
        /// </summary>
        public string AgentAdministrationRegistry => "SOFTWARE\\Obrotro\\CloudServices\\AgentAdministration";

        public string AgentFoundationRegistry => "SOFTWARE\\Obrotro\\CloudServices\\AgentFoundation";

        public string AgentHubServiceName => RegistryHelper.AgentHubServiceName;

        public string EdgeServiceComponentsDefaultVersion => "0.0.0.1";

        public string EdgeServiceComponentsUpgradeCode => "{79591604-E9FB-4B5C-AE64-30C41AEB8AFD}";

        public string EdgeServicePrerequisitesUpgradeCode => "{FAF41F87-FC6C-4EA8-A50E-5811BAB9198A}";

        public string TrustServiceName => RegistryHelper.TrustServiceName;

        public string MessagingServiceName => RegistryHelper.MessagingServiceName;

        public int MachineRestartInterval => RegistryHelper.MachineRestartInterval;

        public int ApiQueryIntervalTime => 30000;

        public int KeyRotationRetryCount => RegistryHelper.KeyRotationRetryCount;

        public TimeSpan TrustPollingIntervalForKeyRotation => RegistryHelper.TrustPollingIntervalForKeyRotation;

        public TimeSpan LocalHostIntervalInMinutes => RegistryHelper.LocalHostIntervalInMinutes;

        public TimeSpan ProxySettingReportInterval => RegistryHelper.ProxySettingReportInterval;

        /// <summary>
        /// The out reason is whatever RegistryHelper assigns; this wrapper adds nothing to it.
        /// </summary>
        public bool IsRestartPending(out string reason) => RegistryHelper.IsRestartPending(out reason);

        public string GetUninstallString(string upgradeCode, string version = null, IRegistry registry = null)
            => RegistryHelper.GetUninstallString(upgradeCode, version, registry);

        public bool DisableVersionCompare(IRegistry registry = null) => RegistryHelper.DisableVersionCompare(registry);

        public string GetInstalledVersion(string upgradeCode, IRegistry registry = null)
            => RegistryHelper.GetInstalledVersion(upgradeCode, registry);

        public string GetAgentWatchDogVersion(IRegistry registry = null) => RegistryHelper.GetAgentWatchDogVersion(registry);

        public bool NewUpgradeDisabled(IRegistry registry = null) => RegistryHelper.NewUpgradeDisabled(registry);

        /// <summary>
        /// The four value and key operations return the helper's RegistryResult unchanged and do
        /// not catch or translate any failure themselves.
        /// </summary>
        public RegistryResult GetValue(RegistryHive hive, string key, string name, IRegistry registry = null) => RegistryHelper.GetValue(hive, key, name, registry);

        public RegistryResult SetValue(RegistryHive hive, string key, string name, RegistryValueKind valueKind, object value, IRegistry registry = null)
            => RegistryHelper.SetValue(hive, key, name, valueKind, value, registry);

        public RegistryResult DeleteValue(RegistryHive hive, string key, string name, IRegistry registry = null) => RegistryHelper.DeleteValue(hive, key, name, registry);

        public RegistryResult DeleteKey(RegistryHive hive, string key, IRegistry registry = null) => RegistryHelper.DeleteKey(hive, key, registry);
    }
}
