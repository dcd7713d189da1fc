/*
 * Maintenance history states with fixed values; None (0) is the default.
 */
namespace Obrotro.CloudServices.AgentHub.Api.Maintenance
{
    public enum MaintenanceHistoryStatus
    {
        None = 0,
        Scheduled = 1,
        InProgress = 2,
        Succeeded = 3,
        Skipped = 4
    }
}
