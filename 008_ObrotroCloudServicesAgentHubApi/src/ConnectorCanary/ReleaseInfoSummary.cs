/*
 * Release overview pairing manifest summaries with canary state summaries. Both are plain
 * sequences with no link between them in this type; Sample builds one-item lists from each element
 * type's own Sample.
 */
using System.Collections.Generic;
using http = System.Net.Http;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    public sealed class ReleaseInfoSummary
    {
        public IEnumerable<ConnectorManifestSummary> Manifests { get; set; }

        /// <summary>
        /// Just the state percentages, we don't need which customers
        /// </summary>
        public IEnumerable<CanaryStateSummary> CanaryStates { get; set; }

        internal static ReleaseInfoSummary Sample =>
            new ReleaseInfoSummary
            {
                Manifests  = new List<ConnectorManifestSummary> {ConnectorManifestSummary.Sample},
                CanaryStates = new List<CanaryStateSummary> { CanaryStateSummary.Sample }
            };
    }
}
