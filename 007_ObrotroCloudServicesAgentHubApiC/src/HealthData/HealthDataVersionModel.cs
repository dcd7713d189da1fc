/*
 * Holds maintenance and upgrade state from health data: history status, a maintenance flag, an
 * optional version state and an optional upgrade start.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.HealthData;

using System;
using Obrotro.CloudServices.AgentHub.ApiClient.Maintenance;

public sealed class HealthDataVersionModel
{
    public MaintenanceHistoryStatus MaintenanceHistoryStatus { get; set; }

    public bool InMaintenance { get; set; }

    public VersionState? VersionState { get; set; }

    public DateTime? UpgradeStartDate { get; set; }
}
