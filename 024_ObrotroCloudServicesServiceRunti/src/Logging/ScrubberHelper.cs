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
        /// <returns>The JSON post-sanitization, or the original JSON if any errors occurred</returns>
        public static string SanitizeJson(string json)
        {
            try
            {
                // Input must be a JSON object; an array or an invalid string throws, and the catch
                // below then returns the input unchanged.
                var json_ = JObject.Parse(json);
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
                // On any failure the original text, secrets included, is returned, so the caller
                // gets no sign that scrubbing failed.
                return json;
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
