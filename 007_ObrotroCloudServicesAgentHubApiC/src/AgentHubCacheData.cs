/*
 * Serializable enums for connector version, upgrade, connection, failure, notification, manifest,
 * provider and service states. Some enums pin their numbers explicitly; the rest number their
 * members from zero in declaration order. For the implicitly numbered enums, inserting, reordering
 * or removing a member changes the numeric value of every member after it.
 */
using System;
using System.Text.Json.Nodes;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    [Serializable]
    public enum VersionState
    {
        Unknown = 0,
        Outdated = 1,
        Hotfix = 2,
        Normal = 3,
        NotInstalled = 4,
        Unsupported = 5
    }

    [Serializable]
    public enum UpgradingStatus
    {
        Upgrading = 0,
        Upgraded = 1,
        Rebooting = 2,
        Rebooted = 3,
        Failed = 4,
        Scheduled = 5,
        OnHold = 6,
    }

    [Serializable]
    public enum ConnectionStatus
    {
        Connected = 0,
        Disconnected = 1,
        Unknown = 2,
    }

    /// <summary>
    /// Members take implicit values from NeedsManualReboot = 0 to BlockedForPolicyReasons = 16, so
    /// new reasons must be appended to keep existing numbers stable.
    /// </summary>
    [Serializable]
    public enum FailedUpgradeReason
    {
        NeedsManualReboot,
        DownloadsFailed,
        InstallFailed,
        InstallingSomething,
        Unknown,
        UninstallFailed,
        NoPrerequisites,
        RebootScheduled,
        InProgress,
        InLhcMode,
        InvalidState,
        CannotFindInstaller,
        InvalidPackage,
        InvalidSignature,
        NotEnoughDiskSpace,
        Timeout,
        BlockedForPolicyReasons
    }

    [Serializable]
    public enum OnHoldReason
    {
        None,
        LhcMode,
        AnotherConnectorInMaintenance
    }

    [Serializable]
    public enum AgentNotificationCategory
    {
        ConnectorDisabled,
        DownloadsFailed,
        InstallFailed,
        RebootWarning,
        UpdateFailure,
        UpdateBlockedOnDisconnectedConnectors,
        ForcedUpdateOnOutdatedConnectors,
        ForcedDeleteForOutdatedConnectors,
        ConnectorsUpdateSuccessful,
        ConnectorsUpdateSchedule,
        ConnectorsUpdateInProgress
    }

    [Serializable]
    public enum AgentNotificationSeverity
    {
        Information,
        Success,
        Warning,
        Error
    }

    [Serializable]
    public enum BundleOperation
    {
        Uninstall
    }

    [Serializable]
    public enum MsiOperation
    {
        UnInstall,
        GetProducts,
    }

    [Serializable]
    public enum ConnectorType
    {
        Windows = 0,
        Unified = 1,
        /// <summary>
        /// Undefined is pinned to int.MaxValue so it never collides with values added after
        /// Unified.
        /// </summary>
        Undefined = int.MaxValue,
    }

    [Serializable]
    public enum ManifestType
    {
        LegacyWindowsConnector,
        WindowsConnector,
        /// <summary>
        /// The obsolete members keep their slots: UnifiedConnectorProvider is 2 and
        /// UnifiedConnectorImage is 3, so ConnectorApplianceProvider stays 4. Removing them would
        /// shift it to 2.
        /// </summary>
        [Obsolete("All manifests are now ConnectorApplianceProvider")]
        UnifiedConnectorProvider,
        [Obsolete("All manifests are now ConnectorApplianceProvider")]
        UnifiedConnectorImage,
        ConnectorApplianceProvider,
        ConnectorApplianceBundle,
        Undefined = int.MaxValue,
    }

    [Serializable]
    public enum ProviderType
    {
        Provider,
        Shared,
        System,
        Undefined = int.MaxValue,
    }

    [Serializable]
    public enum ServiceStatusType
    {
        /// <summary>
        /// Values 1 to 7 use the same numbers as System.ServiceProcess.ServiceControllerStatus.
        /// None = 0 and Restarting = 8 fall outside that set.
        /// </summary>
        None = 0,
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7,
        Restarting = 8
    }

    [Serializable]
    public enum ServiceStartupType
    {
        None = 0,
        Boot = 1,
        Automatic = 2,
        Manual = 3,
        Disabled = 4,
        System = 5
    }
}
