/*
 * A weekly maintenance slot for a location: a day of the week and a TimeSpan start.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Maintenance;

using System;

public sealed class MaintenanceModel
{
    public string Location { get; set; }
    
    public MaintenanceDayOfWeek DayOfWeek { get; set; }
    
    public TimeSpan Start { get; set; }
}
