using System;
using System.Text;
using Newtonsoft.Json;

namespace Obrotro.IdentityManagement.Extensions
{
    /// <summary>
    /// String encoding helpers.
    /// </summary>
    public static class StringExtensions
    {
        /// <summary>
        /// Returns the UTF8 bytes of this string encoded as Base64.
        /// </summary>
        public static string AsBase64(this string plainText)
        {
            // Whitespace or null input is returned as it is, not encoded.
            if (string.IsNullOrWhiteSpace(plainText)) return plainText;

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText));
        }

        /// <summary>
        /// Decodes a Base64 string into its UTF8 text.
        /// </summary>
        public static string FromBase64(this string base64EncodedData)
        {
            if (string.IsNullOrWhiteSpace(base64EncodedData)) return base64EncodedData;

            // Throws FormatException on invalid Base64; input encoded with AsBase64 is standard,
            // not URL-safe.
            var bytes = Convert.FromBase64String(base64EncodedData);
            return Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Builds the consistency key used for the given remote service.
        /// </summary>
        public static string AsRemotingConsistencyKey(this string remoteServiceName)
        {
            if (!string.IsNullOrWhiteSpace(remoteServiceName))
            {
                // Example: "Users" becomes "users-consistency-token".
                return (remoteServiceName + "-consistency-token").ToLower();
            }

            return remoteServiceName;
        }

        /// <summary>
        /// Serializes the object to JSON and encodes it as Base64.
        /// </summary>
        public static string AsBase64FromObject<T>(this T obj)
        {
            if (obj == null) return null;

            var json = JsonConvert.SerializeObject(obj);
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
        }

        /// <summary>
        /// Decodes a Base64 string and deserializes the JSON it holds.
        /// </summary>
        public static T FromBase64ToObject<T>(this string base64EncodedData)
        {
            if (string.IsNullOrWhiteSpace(base64EncodedData)) return default(T);

            var bytes = Convert.FromBase64String(base64EncodedData);
            var json = Encoding.UTF8.GetString(bytes);
            // Type name handling is off, so the JSON cannot choose which .NET type gets created.
            var settings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None };
            return JsonConvert.DeserializeObject<T>(json, settings);
        }
    }
}
