/*
 * Holds the entitlement listing filter and a simple customer list result. A caller fills whichever
 * filter properties it needs, and ToParameters, internal to the assembly, turns the set ones into
 * query name-value pairs and skips the rest.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Obrotro.CloudServices.Core.ApiClient
{
    public class EntitlementFilter
    {
        public string Service { get; set; }

        public string CustomerName { get; set; }

        public string OrgId { get; set; }

        public bool? Approved { get; set; }

        public bool? IncludeTrialDetails { get; set; }

        public bool? IncludeEvents { get; set; }

        public DateTime? EventsAfter { get; set; }

        public bool? Anchor { get; set; }

        public EntitlementType? Type { get; set; }

        public int Take { get; set; }

        public string NextToken { get; set; }

        /// <summary>
        /// Adds pairs in declaration order; strings count as set when non-empty, nullables when
        /// they have a value, and Take when above zero, so a filter from None yields an empty
        /// array.
        /// </summary>
        internal KeyValuePair<string, string>[] ToParameters()
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            if (!string.IsNullOrEmpty(Service))
            {
                parameters.Add(new KeyValuePair<string, string>("service", Service));
            }
            if (!string.IsNullOrEmpty(CustomerName))
            {
                parameters.Add(new KeyValuePair<string, string>("customerName", CustomerName));
            }
            if (!string.IsNullOrEmpty(OrgId))
            {
                parameters.Add(new KeyValuePair<string, string>("orgId", OrgId));
            }
            if (Approved.HasValue)
            {
                // bool.ToString gives "True" or "False", capitalized, unlike the lowercase "true"
                // that CustomerFilter sends for includeIncomplete.
                parameters.Add(new KeyValuePair<string, string>("approved", Approved.Value.ToString()));
            }
            if (IncludeTrialDetails.HasValue)
            {
                parameters.Add(new KeyValuePair<string, string>("includeTrialDetails", IncludeTrialDetails.Value.ToString()));
            }
            if (IncludeEvents.HasValue)
            {
                parameters.Add(new KeyValuePair<string, string>("includeEvents", IncludeEvents.Value.ToString()));
            }
            if (EventsAfter.HasValue)
            {
                // The "s" pattern writes year-month-dayThour:minute:second with no offset, so a
                // UTC and a local DateTime with the same clock time produce identical text.
                parameters.Add(new KeyValuePair<string, string>("eventsAfter", EventsAfter.GetValueOrDefault().ToString("s")));
            }
            if (Anchor.HasValue)
            {
                parameters.Add(new KeyValuePair<string, string>("anchor", Anchor.GetValueOrDefault().ToString()));
            }
            if (Type.HasValue)
            {
                // Enum ToString sends the member name, not its numeric value.
                parameters.Add(new KeyValuePair<string, string>("type", Type.GetValueOrDefault().ToString()));
            }
            // Zero or a negative Take leaves the parameter out entirely.
            if (Take > 0)
            {
                parameters.Add(new KeyValuePair<string, string>("take", Take.ToString(CultureInfo.InvariantCulture)));
            }
            if (!string.IsNullOrEmpty(NextToken))
            {
                parameters.Add(new KeyValuePair<string, string>("nextToken", NextToken));
            }
            if (!string.IsNullOrEmpty(OrgId))
            {
                parameters.Add(new KeyValuePair<string, string>("orgId", OrgId));
            }
            return parameters.ToArray();
        }

        /// <summary>
        /// Gets a default instance of the filter.
        /// </summary>
        public static EntitlementFilter None => new EntitlementFilter();
    }

    public class TrialNotificationsResults
    {
        public IList<string> Customers { get; set; }
    }
}
