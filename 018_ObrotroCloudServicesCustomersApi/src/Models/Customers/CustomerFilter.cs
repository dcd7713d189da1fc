/*
 * Options for listing customers, which ToParameters turns into name/value parameter pairs. Only
 * options that are set become parameters, so CustomerFilter.None yields an empty array.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public class CustomerFilter
    {
        public string Id { get; set; }

        public int Take { get; set; }

        public string NextToken { get; set; }

        public bool IncludeIncomplete { get; set; }

        public string ServiceProfile { get; set; }

        public string OrgId { get; set; }

        /// <summary>
        /// Pairs come in a fixed order: id, take, nextToken, includeIncomplete, serviceProfile,
        /// orgId; e.g. Take 25 and OrgId "x" give [take=25, orgId=x].
        /// </summary>
        internal KeyValuePair<string, string>[] ToParameters()
        {
            var parameters = new List<KeyValuePair<string, string>>();

            if (!String.IsNullOrEmpty(Id))
            {
                parameters.Add(new KeyValuePair<string, string>("id", Id));
            }

            // Zero or negative Take is left out; invariant culture keeps the number free of locale
            // formatting.
            if (Take > 0)
            {
                parameters.Add(new KeyValuePair<string, string>("take", Take.ToString(CultureInfo.InvariantCulture)));
            }

            if (!String.IsNullOrEmpty(NextToken))
            {
                parameters.Add(new KeyValuePair<string, string>("nextToken", NextToken));
            }

            // False adds nothing, so this flag only ever appears as the literal "true".
            if (IncludeIncomplete)
            {
                parameters.Add(new KeyValuePair<string, string>("includeIncomplete", "true"));
            }

            if (!string.IsNullOrEmpty(ServiceProfile))
            {
                parameters.Add(new KeyValuePair<string, string>("serviceProfile", ServiceProfile));
            }

            if (!String.IsNullOrEmpty(OrgId))
            {
                parameters.Add(new KeyValuePair<string, string>("orgId", OrgId));
            }

            return parameters.ToArray();
        }

        /// <summary>
        /// A new empty filter on each read, so changing one does not affect others.
        /// </summary>
        public static CustomerFilter None => new CustomerFilter();
    }
}
