using System.Text.Json.Serialization;

namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary
{
    /// <summary>
    /// Interface for stable and current manifest, it is used to de-serialize response
    /// </summary>
    [JsonConverter(typeof(StableManifestConverter))]
    public interface IStableManifest
    {
        /// <summary>
        /// Unique identifier for the stable manifest data.
        /// </summary>
        string Id
        {
            // Deserialization goes through StableManifestConverter, so any implementing type must
            // be reachable by its probe logic to be produced.
            get; set;
        }
    }
}
