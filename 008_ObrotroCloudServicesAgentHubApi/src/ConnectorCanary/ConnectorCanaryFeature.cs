/*
 * A named canary feature with its canary state and service profile name; the internal Sample
 * builds a new instance on each access and leaves ServiceProfileName null.
 */
using http = System.Net.Http;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using Obrotro.CloudServices.AgentHub.Api.ConnectorCanary;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    public sealed class ConnectorCanaryFeature
    {
        public string Name { get; set; }
        public CanaryStateInfo CanaryStateInfo { get; set; }
        public string ServiceProfileName { get; set; }

        internal static ConnectorCanaryFeature Sample =>
            new ConnectorCanaryFeature {Name = "FeatureX", CanaryStateInfo = CanaryStateInfo.Sample};
    }
}
