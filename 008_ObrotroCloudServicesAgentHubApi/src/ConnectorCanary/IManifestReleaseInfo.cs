/*
 * Common shape of a manifest release entry; JSON for this interface is read through
 * ManifestConverter.
 */
using Newtonsoft.Json;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    [JsonConverter(typeof(ManifestConverter))]
    public interface IManifestReleaseInfo
    {
        string Id { get; set; }
        CanaryStateInfo CanaryStateInfo { get; set; }
        bool IsHotfix { get; set; }
    }
}
