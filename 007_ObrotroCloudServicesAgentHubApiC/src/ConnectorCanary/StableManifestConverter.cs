/*
 * Picks the concrete type when JSON is read as IStableManifest. An object that carries
 * PreRequisiteMandatory becomes a ConnectorManifest, and any other object becomes a
 * StableManifestReleaseInfo. Writing is not supported.
 */
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary
{
    /// <summary>
    /// Returns IStableManifest type to deserialize either ConnectorManifest or StableManifestReleaseInfo
    /// </summary>
    public sealed class StableManifestConverter : JsonConverter<IStableManifest>
    {
        public override IStableManifest Read(ref Utf8JsonReader reader, System.Type typeToConvert, JsonSerializerOptions options)
        {
            using (var doc = JsonDocument.ParseValue(ref reader))
            {
                var root = doc.RootElement;
                var properties = root.EnumerateObject();
                // The name match ignores case. When the property is missing, FirstOrDefault
                // returns a default JsonProperty whose Value kind is Undefined. A property present
                // with a null value has kind Null, so it still selects ConnectorManifest.
                var property = properties.FirstOrDefault(p => string.Compare(p.Name, nameof(ConnectorManifest.PreRequisiteMandatory), System.StringComparison.OrdinalIgnoreCase) == 0);
                return property.Value.ValueKind != JsonValueKind.Undefined ? JsonSerializer.Deserialize<ConnectorManifest>(root, options) : JsonSerializer.Deserialize<StableManifestReleaseInfo>(root, options);
            }
        }

        public override void Write(Utf8JsonWriter writer, IStableManifest value, JsonSerializerOptions options)
        {
            // Serializing any IStableManifest through this converter throws.
            throw new System.NotSupportedException();
        }
    }
}
