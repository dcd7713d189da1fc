using System.Text.Json.Serialization;

namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary
{
    /// <summary>
    /// Deserialization goes through ManifestConverter, which chooses the concrete manifest type.
    /// </summary>
    [JsonConverter(typeof(ManifestConverter))]
    public interface IManifestReleaseInfo
    {
        /// <summary>
        /// Unique identifier for the manifest data.
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// State for publishing this manifest.
        /// </summary>
        CanaryStateInfo CanaryStateInfo { get; set; }

        /// <summary>
        /// Is Hotfix.
        /// </summary>
        bool IsHotfix { get; set; }
    }
}
