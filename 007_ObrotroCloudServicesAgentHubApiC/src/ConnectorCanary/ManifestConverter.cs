/*
 * Picks the concrete manifest type while reading JSON by checking for a single property, and
 * refuses to write.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

using System;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// Custom converter for <see cref="IManifestReleaseInfo"/> due to polymorpic response from backend.
/// </summary>
public sealed class ManifestConverter : JsonConverter<IManifestReleaseInfo>
{
    /// <inheritdoc />
    public override IManifestReleaseInfo Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Buffers the whole value so it can be inspected and then deserialized again, and disposal
        // waits until the method returns.
        using var document = JsonDocument.ParseValue(ref reader);
            
        var manifestInfo = document.RootElement.EnumerateObject().FirstOrDefault(p => string.Compare(p.Name, nameof(ConnectorManifestSummary.BootstrapperVersion), StringComparison.OrdinalIgnoreCase) == 0);

        // A missing property gives a default JsonProperty whose kind is Undefined. A present one,
        // even with a JSON null value, selects ConnectorNewManifest; for example,
        // {"bootstrapperVersion":"1"} maps to that type.
        if (manifestInfo.Value.ValueKind != default)
        {
            return JsonSerializer.Deserialize<ConnectorNewManifest>(document.RootElement, options);
        }

        return JsonSerializer.Deserialize<ManifestReleaseInfo>(document.RootElement, options);
    }

    /// <inheritdoc />
    public override void Write(Utf8JsonWriter writer, IManifestReleaseInfo value, JsonSerializerOptions options)
    {
        throw new NotSupportedException();
    }
}
