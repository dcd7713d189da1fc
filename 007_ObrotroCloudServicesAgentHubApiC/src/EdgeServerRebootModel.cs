/*
 * Carries a customer identifier and an edge server identifier, with no logic.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerRebootModel
    {
        public string CustomerId { get; set; }
        public string EdgeServerId { get; set; }
    }
}
