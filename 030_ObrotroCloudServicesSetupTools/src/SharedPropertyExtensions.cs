using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.SetupTools
{
    /// <summary>
    /// Provides a number of convenience methods for working with shared properties.
    /// </summary>
    public static class SharedPropertyExtensions
    {
        /// <summary>
        /// Gets the setup or configuration property with the given name.
        /// </summary>
        public static string GetSharedProperty(this IDictionary<string, string> source, string key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            try
            {
                return source[key];
            }
            catch (KeyNotFoundException)
            {
                // Turns a bare lookup failure into a message that names the missing key; a null
                // source still throws NullReferenceException.
                throw new Exception($"Property '{key}' was not found. A prerequisite custom action did not set it or the setup host exited prematurely.");
            }
        }

        /// <summary>
        /// Gets the setup or configuration property with the given key, as <see cref="GetSharedProperty(IDictionary{string, string}, string)"/> does.
        /// </summary>
        public static TValue GetSharedProperty<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key)
        {
            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (!source.TryGetValue(key, out TValue value))
            {
                throw new Exception($"Property '{key}' was not found. A prerequisite custom action did not set it or the setup host exited prematurely.");
            }

            return value;
        }
    }
}
