/*
 * Read-only Json.NET converter for IManifestReleaseInfo that chooses the concrete class from the
 * JSON itself. Because CanWrite is false, the serializer writes these objects with its normal
 * logic and never calls WriteJson.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    public sealed class ManifestConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IManifestReleaseInfo);
        }
        public override bool CanWrite => false;
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jtoken = JToken.Load(reader);
            // A JSON null, array or scalar yields null rather than an object.
            if (jtoken.Type != JTokenType.Object)
                return null;

            var jobject = (JObject)jtoken;
            var bootstrapperVersion = jobject.GetValue(nameof(ConnectorManifest.BootstrapperVersion), StringComparison.OrdinalIgnoreCase);
            var manifestType = bootstrapperVersion is null ? typeof(ManifestReleaseInfo) : typeof(ConnectorNewManifest);

            // A caller-supplied object is reused only if it already has the chosen type; otherwise
            // a new one comes from the resolver's default creator.
            if (existingValue is null || existingValue.GetType() != manifestType)
            {
                var contract = serializer.ContractResolver.ResolveContract(manifestType);
                existingValue = contract.DefaultCreator();
            }

            using (var jsonReader = jtoken.CreateReader())
                serializer.Populate(jsonReader, existingValue);

            return existingValue;
        }
    }
}
