/*
 * Minimal stable-manifest contract, read from JSON through StableManifestConverter.
 */
using Newtonsoft.Json;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    [JsonConverter(typeof(StableManifestConverter))]
    public interface IStableManifest
    {
        string Id { get; set; }
    }
}
