/*
 * Carries a customer identifier and an edge server identifier together, with no logic.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerForceUpgradeModel
    {
        public string CustomerId { get; set; }
        public string EdgeServerId { get; set; }
    }
}
