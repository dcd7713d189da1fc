/*
 * Update of a maintenance window. It has the same fields as `MaintenanceModel` minus `Location`.
 */
using System;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.AgentHub.Api.Maintenance
{
    public sealed class UpdateMaintenanceModel
    {
        public MaintenanceDayOfWeek DayOfWeek { get; set; }

        /// <summary>
        /// Nullable, unlike `MaintenanceModel.Start`, so an update can leave the start time unset.
        /// </summary>
        public TimeSpan? Start { get; set; }

        public MaintenanceOrder Order { get; set; }

        internal static UpdateMaintenanceModel Sample => new UpdateMaintenanceModel
        {
            DayOfWeek = MaintenanceDayOfWeek.Monday,
            Start = TimeSpan.Parse("22:00:00"),
            Order = MaintenanceOrder.Early
        };
    }
}
