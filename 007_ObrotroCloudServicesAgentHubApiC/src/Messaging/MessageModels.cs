/*
 * Enums for messaging: message types and states, package types and kinds, and edge server message
 * status.
 */
using System;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Obrotro.CloudServices.AgentHub.ApiClient.Messaging
{
    public enum MessageType
    {
        /// <summary>
        /// Empty is 0, the default; Undefined below is pinned at int.MaxValue apart from the
        /// implicit values.
        /// </summary>
        Empty,
        GetServiceBusConnection,
        Reboot,
        Upgrade,
        Outdated,
        Configuration,
        Undefined = int.MaxValue
    }

    public enum MessageState
    {
        Expired,
        RemoteProcessing,
        Succeeded,
        Unprocessed,
        Failed
    }

    public enum PackageType
    {
        Bundle,
        Msi,
        Undefined = int.MaxValue
    }

    /// <summary>
    /// Enum to store edge server message status.
    /// </summary>
    public enum EdgeServerMessageStatus
    {
        /// <summary>
        /// Failed is 0 here, so a default status reads as Failed rather than InProgress.
        /// </summary>
        Failed,
        Succeeded,
        InProgress,
    }

    public enum PackageKind
    {
        Prerequisites,
        Bootstrapper,
        Components,
        Provider,
        FullPackage,
        DeltaPackage,
        RecoveryDpv,
        RecoveryLpv,
        Undefined = int.MaxValue
    }
}
