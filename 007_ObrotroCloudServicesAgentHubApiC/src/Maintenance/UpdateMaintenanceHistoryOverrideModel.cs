/*
 * Sets or clears the override flag for one location and edge server.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.Maintenance;

public sealed class UpdateMaintenanceHistoryOverrideModel
{
    public string LocationId { get; set; }
    
    public string EdgeServerId { get; set; }

    public bool Override { get; set; }
}
