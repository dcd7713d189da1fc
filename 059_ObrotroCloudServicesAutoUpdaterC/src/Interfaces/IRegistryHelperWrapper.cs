/*
 * Declares a contract for reading, writing and deleting Windows registry values and keys, and for
 * exposing configuration values: names, upgrade codes, counts and intervals. Most methods take an
 * optional IRegistry that defaults to null when omitted. Value and key operations return a
 * RegistryResult rather than a raw value.
 */
using System;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Microsoft.Win32;

namespace Obrotro.CloudServices.AutoUpdater.Core.Interfaces
{
    public interface IRegistryHelperWrapper
    {
        string EdgeServiceUpgradeCode { get; }

        string AgentAdministrationRegistry { get; }

        string AgentFoundationRegistry { get; }

        string AgentHubServiceName { get; }

        string EdgeServiceComponentsDefaultVersion { get; }

        string EdgeServiceComponentsUpgradeCode { get; }

        string EdgeServicePrerequisitesUpgradeCode { get; }

        string TrustServiceName { get; }

        string MessagingServiceName { get; }

        int MachineRestartInterval { get; }

        int ApiQueryIntervalTime { get; }

        int KeyRotationRetryCount { get; }

        /// <summary>
        /// These three intervals are TimeSpan values, while MachineRestartInterval and
        /// ApiQueryIntervalTime above are plain ints whose unit the contract does not state.
        /// </summary>
        TimeSpan TrustPollingIntervalForKeyRotation { get; }

        TimeSpan LocalHostIntervalInMinutes { get; }

        TimeSpan ProxySettingReportInterval { get; }

        /// <summary>
        /// Returns whether a restart is pending and passes back a reason string through the out
        /// parameter.
        /// </summary>
        bool IsRestartPending(out string reason);

        /// <summary>
        /// Looks up an uninstall string by upgrade code; version defaults to null when not
        /// supplied.
        /// </summary>
        string GetUninstallString(string upgradeCode, string version = null, IRegistry registry = null);

        bool DisableVersionCompare(IRegistry registry = null);

        string GetInstalledVersion(string upgradeCode, IRegistry registry = null);

        string GetAgentWatchDogVersion(IRegistry registry = null);

        bool NewUpgradeDisabled(IRegistry registry = null);

        /// <summary>
        /// Hive, key path and value name together address one registry value.
        /// </summary>
        RegistryResult GetValue(RegistryHive hive, string key, string name, IRegistry registry = null);

        /// <summary>
        /// valueKind sets how the value is stored, for example RegistryValueKind.DWord for an int.
        /// </summary>
        RegistryResult SetValue(RegistryHive hive, string key, string name, RegistryValueKind valueKind, object value, IRegistry registry = null);

        RegistryResult DeleteValue(RegistryHive hive, string key, string name, IRegistry registry = null);

        /// <summary>
        /// Removes a whole key, whereas DeleteValue removes one named value.
        /// </summary>
        RegistryResult DeleteKey(RegistryHive hive, string key, IRegistry registry = null);
    }
}
