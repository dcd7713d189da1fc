/*
 * Pairs an identifier with a maintenance flag, both plain settable properties.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerInMaintenanceUpdateResultModel
    {
        public string Id { get; set; }
        public bool InMaintenance { get; set; }
    }
}
