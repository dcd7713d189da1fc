/*
 * Changes the maintenance day and, optionally, the start time.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Maintenance;

using System;

public sealed class UpdateMaintenanceModel
{
    public MaintenanceDayOfWeek DayOfWeek { get; set; }
    
    public TimeSpan? Start { get; set; }
}
