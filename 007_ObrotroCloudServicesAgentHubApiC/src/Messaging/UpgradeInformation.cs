/*
 * Describes an upgrade: expected bootstrapper, components and prerequisites versions, failure and
 * hold reasons, an error message, per-package details, and the package kinds listed as upgrade
 * reasons.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

using System.Collections.Generic;
using System.Text.Json.Serialization;

public sealed class UpgradeInformation
{
    public string ExpectedBootstrapperVersion { get; set; }

    public string ExpectedComponentsVersion { get; set; }

    public string ExpectedPrerequisitesVersion { get; set; }

    /// <summary>
    /// Both reasons are read and written as enum name strings. FailedReason may be null and
    /// HoldReason may not.
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public FailedUpgradeReason? FailedReason { get; set; }

    [JsonConverter(typeof(JsonStringEnumConverter))]
    public OnHoldReason HoldReason { get; set; }

    public string ErrorMessage { get; set; }

    public PackageInformation BootstrapperInformation { get; set; }

    public PackageInformation ComponentsInformation { get; set; }

    public PackageInformation PrerequisitesInformation { get; set; }

    public IList<PackageKind> UpgradeReasons { get; set; }

    public IList<PackageInformation> Packages { get; set; }
}
