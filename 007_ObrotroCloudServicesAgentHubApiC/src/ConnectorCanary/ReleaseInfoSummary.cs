using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary
{
    /// <summary>
    /// Shape of the summary returned by GetReleaseInfoSummary; both collections may be left null
    /// when the payload omits them.
    /// </summary>
    public sealed class ReleaseInfoSummary
    {
        /// <summary>
        /// List of connector manifest.
        /// </summary>
        public IEnumerable<ConnectorManifestSummary> Manifests { get; set; }

        /// <summary>
        /// List of CanaryState.
        /// </summary>
        public IEnumerable<CanaryStateSummary> CanaryStates { get; set; }
    }
}
