/*
 * Carries one customer identifier as a settable property, with no other logic.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerForceUpgradeAllModel
    {
        public string CustomerId { get; set; }
    }
}
