/*
 * Version and maintenance status of a connector: last maintenance outcome, whether it is in
 * maintenance, version state and upgrade start.
 */
using Obrotro.CloudServices.AgentHub.Api.Maintenance;
using System;

namespace Obrotro.CloudServices.AgentHub.Api.HealthData
{
    public sealed class HealthDataVersionModel
    {
        public MaintenanceHistoryStatus MaintenanceHistoryStatus { get; set; }
        public bool InMaintenance { get; set; }
        public VersionState? VersionState { get; set; }
        public DateTime? UpgradeStartDate { get; set; }
        /// <summary>
        /// The enum values are namespace-qualified so the names do not bind to the same-named
        /// properties. With the property typed `VersionState?`, a bare `VersionState.Outdated`
        /// would not reach the enum.
        /// </summary>
        internal static HealthDataVersionModel Sample => new HealthDataVersionModel
        {
            MaintenanceHistoryStatus = Maintenance.MaintenanceHistoryStatus.Succeeded,
            InMaintenance = false,
            VersionState = Api.VersionState.Outdated,
            UpgradeStartDate = DateTime.UtcNow
        };
    }
}
