/*
 * Wraps a sequence of canary features as Items. Sample returns a fresh one-item list on each
 * access, built inline with the same values as ConnectorCanaryFeature.Sample rather than by
 * calling it.
 */
using System.Collections.Generic;
using http = System.Net.Http;

using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using Obrotro.CloudServices.AgentHub.Api.ConnectorCanary;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    public sealed class ConnectorCanaryFeatures
    {
        public IEnumerable<ConnectorCanaryFeature> Items { get; set; }

        internal static ConnectorCanaryFeatures Sample =>
            new ConnectorCanaryFeatures
            {
                Items = new List<ConnectorCanaryFeature> { new ConnectorCanaryFeature { Name = "FeatureX", CanaryStateInfo = CanaryStateInfo.Sample } }
            };
    }
}
