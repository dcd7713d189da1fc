/*
 * Criteria for GetRegisteredServices that ToParameters turns into name-value pairs, leaving out
 * every criterion still at its default.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class RegisteredServicesFilter
    {
        public RegisteredServicesFilter()
        {
        }

        /// <summary>
        /// Shortcut for paging: set Take and the NextToken from the previous page, leaving the
        /// other filters at their defaults.
        /// </summary>
        public RegisteredServicesFilter(int take, string nextToken)
        {
            Take = take;
            NextToken = nextToken;
        }

        public string NextToken { get; set; }

        public int Take { get; set; }

        public bool MultiTenantOnly { get; set; }

        public bool SkipServiceProfiles { get; set; }

        public string Geo { get; set; }

        /// <summary>
        /// Example: Take 50 and MultiTenantOnly true, all else default, gives take=50 and
        /// multiTenantOnly=True; an all-default filter gives an empty array.
        /// </summary>
        public KeyValuePair<string, string>[] ToParameters()
        {
            var parameters = new List<KeyValuePair<string, string>>();

            // A zero or negative Take adds no take pair.
            if (Take > 0)
            {
                // Invariant culture keeps the number free of locale-specific formatting.
                parameters.Add(
                    new KeyValuePair<string, string>("take",
                        Take.ToString(CultureInfo.InvariantCulture)));
            }

            // Null and empty tokens are treated alike and omitted.
            if (!string.IsNullOrEmpty(NextToken))
            {
                parameters.Add(new KeyValuePair<string, string>("nextToken", NextToken));
            }

            if (MultiTenantOnly)
            {
                parameters.Add(
                    new KeyValuePair<string, string>("multiTenantOnly", bool.TrueString));
            }

            if (SkipServiceProfiles)
            {
                parameters.Add(
                    new KeyValuePair<string, string>("skipServiceProfiles", bool.TrueString));
            }

            if (!string.IsNullOrEmpty(Geo))
            {
                parameters.Add(new KeyValuePair<string, string>("geo", Geo));
            }

            return parameters.ToArray();
        }
    }
}
