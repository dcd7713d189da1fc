/*
 * Carries a single maintenance flag, which reads false until it is assigned.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerInMaintenanceUpdateModel
    {
        public bool InMaintenance { get; set; }
    }
}
