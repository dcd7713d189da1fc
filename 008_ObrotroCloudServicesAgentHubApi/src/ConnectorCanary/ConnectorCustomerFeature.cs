/*
 * A customer-level feature switch: a name and whether it is enabled. Enabled defaults to false,
 * the same value Sample sets explicitly.
 */
using http = System.Net.Http;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using Obrotro.CloudServices.AgentHub.Api.ConnectorCanary;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    public sealed class ConnectorCustomerFeature
    {
        public string Name { get; set; }
        public bool Enabled { get; set; }

        internal static ConnectorCustomerFeature Sample => new ConnectorCustomerFeature { Name = "FeatureX", Enabled = false };
    }
}
