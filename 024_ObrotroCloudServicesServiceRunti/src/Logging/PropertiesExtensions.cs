using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Obrotro.CloudServices.ServiceRuntime.Logging
{
    /// <summary>
    /// Set of extensions to prepare the order (and content) for log messages.
    /// </summary>
    public static class PropertiesExtensions
    {
        /// <summary>
        /// Add property "SourceCode" contains the calling class and method name as a value to the given properties. 
        /// If there is already an existing value (with the same key "SourceCode"), it will be used without chainging.
        /// </summary>
        public static IDictionary<string, string> AddClassAndMethodProperty(this IDictionary<string, string> properties, string key, MethodBase method)
        {
            // With no dictionary a new one is built, so callers must use the returned instance
            // rather than the argument.
            if (properties == null) return ToPropertyBag(method, key);
            if (!properties.ContainsKey(key))
            {
                // An existing key is never overwritten; a null method yields the value "." rather
                // than failing.
                properties.Add(key, $"{method?.DeclaringType?.Name}.{method?.Name}");
            }
            return properties;
        }

        /// <summary>
        /// Adds the pair only when the key is absent, so the first value set for a key wins. A null
        /// dictionary gets a new one holding just this pair.
        /// </summary>
        public static IDictionary<string, string> AddProperty(this IDictionary<string, string> properties, string key, string value)
        {
            if (properties == null)
            {
                return new Dictionary<string, string> { { key, value } };
            }
            if (!properties.ContainsKey(key))
            {
                properties.Add(key, value);
            }
            return properties;
        }

        /// <summary>
        /// Creates a dictionary with given key and "className.methodName" as a value.
        /// </summary>
        public static IDictionary<string, string> ToPropertyBag(this MethodBase method, string key)
        {
            return new Dictionary<string, string>
            {
                { key, $"{method?.DeclaringType?.Name}.{method?.Name}" }
            };
        }

        /// <summary>
        /// Renders pairs as "Key=Value" separated by spaces in the dictionary's enumeration order,
        /// for example "EventId=Error SourceCode=A.B@7". Values are not escaped, so a value holding
        /// a space or "=" can read as extra pairs.
        /// </summary>
        public static string AsKeyValuePairs(this IDictionary<string, string> properties)
        {
            if (properties == null)
            {
                return string.Empty;
            }
            // A null dictionary yields an empty string, so callers can join the result without a
            // null check.
            return string.Join(" ", properties.Select(pair => $"{pair.Key}={pair.Value}").ToArray());
        }

    }
}
