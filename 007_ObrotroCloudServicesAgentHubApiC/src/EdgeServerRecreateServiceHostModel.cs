/*
 * Carries customer and edge server identifiers plus a service host string, all plain settable
 * properties.
 */
namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class EdgeServerRecreateServiceHostModel
    {
        public string CustomerId { get; set; }
        public string EdgeServerId { get; set; }

        public string ServiceHost { get; set; }
    }
}
