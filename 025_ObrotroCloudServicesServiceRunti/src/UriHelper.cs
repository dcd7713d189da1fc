using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Obrotro.CloudServices.ServiceRuntime.ApiClient
{
    /// <summary>
    /// Builds a request path with a query string. Pairs with a null or empty key, or a null value,
    /// are left out.
    /// </summary>
    public static class UriHelper
    {
        /// <summary>
        /// Appends the pairs as they are; the caller escapes the values.
        /// </summary>
        public static string BuildUri(string path, params KeyValuePair<string, string>[] parameters)
        {
            return Build(path, parameters, value => value);
        }

        /// <summary>
        /// Appends the pairs with keys and values escaped for a query string.
        /// </summary>
        public static string BuildEscapedUri(string path, params KeyValuePair<string, string>[] parameters)
        {
            return Build(path, parameters, Uri.EscapeDataString);
        }

        private static string Build(string path, IEnumerable<KeyValuePair<string, string>> parameters, Func<string, string> escape)
        {
            var builder = new StringBuilder(path ?? string.Empty);
            var separator = builder.ToString().Contains('?') ? '&' : '?';

            foreach (var pair in (parameters ?? Enumerable.Empty<KeyValuePair<string, string>>())
                .Where(p => !string.IsNullOrEmpty(p.Key) && p.Value != null))
            {
                builder.Append(separator).Append(escape(pair.Key)).Append('=').Append(escape(pair.Value));
                separator = '&';
            }

            return builder.ToString();
        }
    }

    /// <summary>
    /// Short form for the query pairs handed to <see cref="UriHelper"/> and the ServiceClient calls.
    /// </summary>
    public static class Pairing
    {
        public static KeyValuePair<string, string> Of(string key, string value)
        {
            return new KeyValuePair<string, string>(key, value);
        }
    }
}
