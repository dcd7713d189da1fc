/*
 * One entry in a rollout: customer and id, Fqdn, upgrading and general status strings, last
 * upgrade and contact times, current bootstrapper, components and prerequisites versions, and a
 * failure reason and message.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Maintenance;

using System;

public sealed class MaintenanceRolloutDetailsModel
{
    public string CustomerId { get; set; }

    public string Id { get; set; }

    public string Fqdn { get; set; }

    public string UpgradingStatus { get; set; }

    public DateTime? LastUpgradeDate { get; set; }

    public DateTime? LastContactDate { get; set; }

    public string Status { get; set; }

    public string CurrentBootstrapper { get; set; }

    public string CurrentComponents { get; set; }

    public string CurrentPrerequisitesVersion { get; set; }

    public string FailedUpgradeReason { get; set; }

    public string Message { get; set; }
}
