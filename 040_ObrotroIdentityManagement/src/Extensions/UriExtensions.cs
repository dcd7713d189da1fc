/*
 * Extension helpers for Uri. One sets a single query parameter by rebuilding the query through
 * UriBuilder and HttpUtility parsing. The other derives a registrable domain by matching the host
 * against a fixed list of public suffixes.
 */
using System;
using System.Linq;
using System.Web;

namespace Obrotro.IdentityManagement.Extensions
{
    public static class UriExtensions
    {
        private static readonly string[] SupportedPublicSuffixes = { ".com", ".us", ".jp", ".com.cn" };

        /// <summary>
        /// Adds or replaces a query parameter on the given uri.
        /// </summary>
        public static Uri AddQueryParameter(this Uri uri, string key, string value)
        {
            // A blank key or value returns the uri unchanged, so this cannot remove a parameter.
            if (uri == null || string.IsNullOrWhiteSpace(key) || string.IsNullOrWhiteSpace(value))
            {
                return uri;
            }

            var uriBuilder = new UriBuilder(uri);
            var query = HttpUtility.ParseQueryString(uriBuilder.Query);
            // The indexer replaces every existing value for the key.
            query[key] = value;
            uriBuilder.Query = query.ToString();
            return uriBuilder.Uri;
        }

        /// <summary>
        /// Returns the registrable domain of the uri host for the supported public suffixes, or null.
        /// </summary>
        public static string GetDomain(this Uri uri)
        {
            var host = uri?.Host.ToLowerInvariant();
            if (string.IsNullOrEmpty(host))
            {
                return null;
            }

            var suffix = SupportedPublicSuffixes
                .Where(s => host.EndsWith(s.ToLowerInvariant()))
                .OrderByDescending(s => s.Length)
                .FirstOrDefault();

            if (suffix == null)
            {
                return null;
            }

            // Example: host "login.example.com.cn" matches ".com.cn", leaving "login.example"; its
            // last label gives "example.com.cn".
            var labels = host.Substring(0, host.Length - suffix.Length).Split('.');
            return labels[labels.Length - 1] + suffix;
        }
    }
}
