/*
 * Read-only Json.NET converter for IStableManifest: it buffers the token, picks ConnectorManifest
 * or StableManifestReleaseInfo from the properties present, then populates that type. WriteJson is
 * never reached because CanWrite is false.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Obrotro.CloudServices.AgentHub.Api.ConnectorCanary
{
    public sealed class StableManifestConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IStableManifest);
        }
        public override bool CanWrite => false;
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var jtoken = JToken.Load(reader);
            if (jtoken.Type != JTokenType.Object)
                return null;

            var jobject = (JObject)jtoken;
            var mandatory = jobject.GetValue(nameof(ConnectorManifest.PreRequisiteMandatory), StringComparison.OrdinalIgnoreCase);
            // The value is not read, only its presence: {"id":"a","preRequisiteMandatory":false}
            // still gives ConnectorManifest, while {"id":"a"} gives StableManifestReleaseInfo.
            var manifestType = mandatory is null ? typeof(StableManifestReleaseInfo) : typeof(ConnectorManifest);

            if (existingValue is null || existingValue.GetType() != manifestType)
            {
                var contract = serializer.ContractResolver.ResolveContract(manifestType);
                existingValue = contract.DefaultCreator();
            }

            // Population reads from a fresh reader over the buffered token, since JToken.Load has
            // already consumed the original reader.
            using (var jsonReader = jtoken.CreateReader())
                serializer.Populate(jsonReader, existingValue);

            return existingValue;
        }
    }
}
