using System;
using System.Linq;

namespace Obrotro.CloudServices.AspNetCore.Common
{
    /// <summary>
    /// Provides methods for parsing URLs.
    /// </summary>
    public class UrlParser : IUrlParser
    {
        /// <summary>
        /// Method to parse the Customer id from the given url.
        /// </summary>
        /// <param name="url">
        /// Request URL
        /// </param>
        /// <returns>
        /// Returns the Customer Id if present otherwise an empty string
        /// </returns>
        public string GetCustomerId(string url)
        {
            // A null, empty or whitespace URL returns an empty string instead of throwing.
            if (string.IsNullOrWhiteSpace(url))
            {
                return string.Empty;
            }
            return new Uri(url).AbsolutePath
                .Trim('/')
                .Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries)
                .FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// Method to parse the service name from the given url
        /// </summary>
        /// <param name="url">
        /// Service request URL.
        /// </param>
        /// <returns>
        /// Returns the service name if present otherwise an empty string.
        /// </returns>
        public string GetServiceName(string url)
        {
            if (string.IsNullOrWhiteSpace(url))
            {
                return string.Empty;
            }

            // This Uri constructor also throws on a relative or malformed URL.
            var uri = new Uri(url);
            var host = uri.Host;
            // Split always returns at least one element, so hosts is never empty and the fallback
            // to host is reached only through the hyphen branch.
            var hosts = host.Split('.');
            if (hosts.Any())
            {
                // For "core-eastus.example.net" the part before the first hyphen gives "core".
                // That result is lower-cased, but the non-hyphen branch returns the first label as
                // it stands.
                if (hosts[0].Contains('-'))
                {
                    // A hyphen at the start of the label gives an empty first part, so an empty
                    // string is returned.
                    var serviceurlParts = hosts[0].Split('-');
                    if (serviceurlParts.Any())
                    {
                        return serviceurlParts[0].ToLower();
                    }
                }
                else
                {
                    return hosts[0];
                }
            }
            return host;
        }
    }
}
