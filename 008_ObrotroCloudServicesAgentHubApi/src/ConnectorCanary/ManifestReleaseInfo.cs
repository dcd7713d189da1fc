using http = System.Net.Http;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    /// <summary>
    /// Uniquely identifying info for a manifest as well as additional metadata information as to whether it's hotfixed/critical and the canary information.
    /// </summary>
    public sealed class ManifestReleaseInfo : IManifestReleaseInfo
    {
        /// <summary>
        /// manifest-id
        /// </summary>
        public string Id { get; set; }
        /// <summary>
        /// Has no BootstrapperVersion, so ManifestConverter chooses this class when that property
        /// is absent.
        /// </summary>
        public string Name { get; set; }
        public CanaryStateInfo CanaryStateInfo { get; set; }
        public bool IsHotfix { get; set; }
        public bool IsCritical { get; set; }
    }
}
