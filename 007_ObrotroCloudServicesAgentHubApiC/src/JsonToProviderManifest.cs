/*
 * Converts an already parsed JSON tree into a ProviderManifest using System.Text.Json.
 */
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    internal static class JsonToProviderManifest
    {
        internal static ProviderManifest ToProviderManifest(JsonNode jsonManifest)
        {
            // No options are passed, so defaults apply and property name matching is
            // case-sensitive.
            return JsonSerializer.Deserialize<ProviderManifest>(jsonManifest);
        }
    }
}
