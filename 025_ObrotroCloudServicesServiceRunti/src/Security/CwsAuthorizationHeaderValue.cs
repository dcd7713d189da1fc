/*
 * Builds an Authorization header value in the CWSAuth scheme from a bearer token and a service
 * key, and keeps both parts readable afterwards. The parameter text is composed by a static helper
 * because it has to exist before the base constructor runs.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http.Headers;

namespace Obrotro.CloudServices.ServiceRuntime.ApiClient.Security
{
    /// <summary>
    /// The Authorization header "CWSAuth bearer=\"...\", service=\"...\"": a bearer token, a
    /// service key, or both. An empty part is left out.
    /// </summary>
    public class CwsAuthorizationHeaderValue : AuthenticationHeaderValue
    {
        public const string CwsAuthScheme = "CWSAuth";

        public CwsAuthorizationHeaderValue(string bearer, string serviceKey)
            : base(CwsAuthScheme, CreateParameter(bearer, serviceKey))
        {
            Bearer = bearer;
            ServiceKey = serviceKey;
        }

        public string Bearer { get; }

        public string ServiceKey { get; }

        /// <summary>
        /// For example, bearer "abc" with a null key gives bearer="abc", and both set give
        /// bearer="abc", service="k". Both empty give an empty parameter, and values are quoted but
        /// never escaped.
        /// </summary>
        private static string CreateParameter(string bearer, string serviceKey)
        {
            var pairs = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("bearer", bearer),
                new KeyValuePair<string, string>("service", serviceKey)
            };

            return string.Join(", ", pairs.Where(p => !string.IsNullOrEmpty(p.Value)).Select(p => $"{p.Key}=\"{p.Value}\""));
        }
    }
}
