/*
 * Serializes a Claim as a flat JSON object of five string properties and rebuilds it from them.
 * WriteJson writes the claim's type, value, value type, issuer and original issuer under the
 * shared key constants. ReadJson reads those same keys back and passes them to Claim's
 * five-argument constructor.
 */
using Obrotro.IdentityManagement.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Security.Claims;

namespace Obrotro.IdentityManagement.Client
{
    /// <summary>
    /// JSON converter for the Claim class, which Newtonsoft JSON cannot deserialize directly; claims are rebuilt through the constructor taking all their parameters.
    /// </summary>

    internal sealed class CustomClaimConverter : JsonConverter
    {
        /// <summary>
        /// Reading and writing share these keys, so renaming one stops previously written JSON from
        /// loading.
        /// </summary>
        private const string m_typeKeyName = "m_type";
        private const string m_valueKeyName = "m_value";
        private const string m_valueTypeKeyName = "m_valueType";
        private const string m_issuerKeyName = "m_issuer";
        private const string m_originalIssuerKeyName = "m_originalIssuer";

        public override bool CanConvert(Type objectType)
        {
            // The check is for this exact type only, so subclasses of Claim are not handled here.
            return objectType == typeof(Claim);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var val = JObject.Load(reader);
            // An absent key yields null. Claim throws on a null type or value, and fills in
            // defaults for a null value type or issuer.
            return new Claim((String)val[m_typeKeyName], (String)val[m_valueKeyName], (String)val[m_valueTypeKeyName], (String)val[m_issuerKeyName], (String)val[m_originalIssuerKeyName]);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var claimValue = (Claim)value;
            // Claim's other members, such as Subject and Properties, are not written.
            writer.WriteStartObject();
            writer.WritePropertyName(m_typeKeyName);
            writer.WriteValue(claimValue.Type);
            writer.WritePropertyName(m_valueKeyName);
            writer.WriteValue(claimValue.Value);
            writer.WritePropertyName(m_valueTypeKeyName);
            writer.WriteValue(claimValue.ValueType);
            writer.WritePropertyName(m_issuerKeyName);
            writer.WriteValue(claimValue.Issuer);
            writer.WritePropertyName(m_originalIssuerKeyName);
            writer.WriteValue(claimValue.OriginalIssuer);
            writer.WriteEndObject();
        }
    }
}
