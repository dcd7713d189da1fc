/*
 * Maintenance window for a resource location: day of week, start time of day and rollout order.
 */
using System;
using Obrotro.CloudServices.ApiModels;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.AgentHub.Api.Maintenance
{
    public sealed class MaintenanceModel
    {
        /// <summary>
        /// The location is sanitized, checked as GUID text and passed through `AntiXss`, in that
        /// attribute order.
        /// </summary>
        [Sanitize]
        [GuidDataType]
        [AntiXss]
        public string Location { get; set; }

        public MaintenanceDayOfWeek DayOfWeek { get; set; }

        /// <summary>
        /// Time of day as a `TimeSpan`; `TimeSpan.Parse("22:00:00")` gives 22 hours.
        /// </summary>
        public TimeSpan Start { get; set; }

        public MaintenanceOrder Order { get; set; }

        internal static MaintenanceModel Sample => new MaintenanceModel
        {
            DayOfWeek = MaintenanceDayOfWeek.Monday,
            Start = TimeSpan.Parse("22:00:00"),
            Location = "4be60552-c249-41a2-bd29-6245449ea0a4",
            Order = MaintenanceOrder.Early
        };
    }
}
