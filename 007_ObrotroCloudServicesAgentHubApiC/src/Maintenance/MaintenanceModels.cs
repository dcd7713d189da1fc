/*
 * Enums for maintenance history status, day of week, and rollout category.
 */
using System.Text.Json.Serialization;

namespace Obrotro.CloudServices.AgentHub.ApiClient.Maintenance
{
    public enum MaintenanceHistoryStatus
    {
        None,
        Scheduled,
        InProgress,
        Succeeded,
        Skipped
    }

    public enum MaintenanceDayOfWeek
    {
        /// <summary>
        /// Undefined is 0, so Sunday is 1 and Saturday 7; values differ from System.DayOfWeek,
        /// where Sunday is 0.
        /// </summary>
        Undefined,
        Sunday,
        Monday,
        Tuesday,
        Wednesday,
        Thursday,
        Friday,
        Saturday
    }

    public enum MaintenanceRolloutCategory
    {
        Expected,
        Upgraded,
        Upgrading,
        Waiting,
        Failed,
        Scheduled,
        Unknown
    }

}
