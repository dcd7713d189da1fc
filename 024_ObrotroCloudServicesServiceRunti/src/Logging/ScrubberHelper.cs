using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.CloudServices.Security;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Obrotro.CloudServices.ServiceRuntime.Logging
{
    public static class ScrubberHelper
    {

        /// <summary>
        /// Scrub secrets from a JSON string before logging them for diagnostics. 
        /// </summary>
        /// <param name="json">the json to be sanitized</param>
        /// <returns>The JSON post-sanitization, or the text scrubbed line by line if it is not JSON</returns>
        public static string SanitizeJson(string json)
        {
            try
            {
                // A top-level array is sanitized item by item; any other non-object or an invalid
                // string throws, and the catch below then scrubs the text line by line.
                var token = JToken.Parse(json);
                if (token is JArray)
                {
                    return SanitizeArray((JArray)token).ToString(Formatting.None);
                }

                var json_ = (JObject)token;
                var secretPropertyNames = new List<string>();
                foreach (var child in json_.Properties())
                {
                    var value = child.Value;

                    // Matching is done by property name only, so a secret's value is removed
                    // whatever its type.
                    if (Scrubber.IsSecret(child.Name))
                    {
                        // The removal is deferred because removing properties inside the foreach
                        // would change the collection being enumerated.
                        secretPropertyNames.Add(child.Name);
                        continue;
                    }

                    if (value is JObject)
                    {
                        // double translation rather than copy so composite structures are removed 
                        child.Value = JObject.Parse(SanitizeJson(value.ToString(Formatting.None)));
                        continue;
                    }


                    if (value is JArray)
                    {
                        // Objects inside an array are sanitized; nested arrays are sanitized
                        // recursively.
                        child.Value = SanitizeArray((JArray)value);
                    }
                }

                foreach (var secretPropertyName in secretPropertyNames)
                {
                    json_.Remove(secretPropertyName);
                }

                return json_.ToString(Formatting.None);
            }
            catch (Exception)
            {
                // Text that cannot be sanitized as JSON goes through the log line scrubber, so
                // no secret is returned unscrubbed.
                return Scrubber.ScrubSecrets(json);
            }
        }

        private static JArray SanitizeArray(JArray array)
        {
            var jarray = new JArray();
            foreach (var item in array)
            {
                if (item is JObject)
                {
                    // double translation rather than copy so composite structures are removed 
                    jarray.Add(JObject.Parse(SanitizeJson(item.ToString(Formatting.None))));
                    continue;
                }

                if (item is JArray)
                {
                    jarray.Add(SanitizeArray((JArray)item));
                    continue;
                }

                jarray.Add(item);
            }

            return jarray;
        }
    }
}
