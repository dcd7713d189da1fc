using System.Collections.Generic;
using System.Globalization;

namespace Obrotro.CloudServices.Core.ApiClient
{
    public class CustomerFilter
    {
        /// <summary>
        /// Gets or sets the ID to use to select a specific instance.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the maximum number of items to return per request.
        /// </summary>
        public int Take { get; set; }

        /// <summary>
        /// Gets or sets the token used for the next request.
        /// </summary>
        public string NextToken { get; set; }

        /// <summary>
        /// Indicates to also return customers that are still onboarding.
        /// </summary>
        public bool IncludeIncomplete { get; set; }

        /// <summary>
        /// Returns customers that were (or have a current) service profile.
        /// </summary>
        public string ServiceProfile { get; set; }

        /// <summary>
        /// Only members that are set become query parameters, so an empty filter gives an empty
        /// array and the service defaults apply.
        /// </summary>
        internal KeyValuePair<string, string>[] ToParameters()
        {
            List<KeyValuePair<string, string>> parameters = new List<KeyValuePair<string, string>>();
            if (!string.IsNullOrEmpty(Id))
            {
                parameters.Add(new KeyValuePair<string, string>("id", Id));
            }
            // A zero or negative Take is left out instead of sent, so it does not ask for an empty
            // page.
            if (Take > 0)
            {
                // The invariant culture keeps the number in plain ASCII digits whatever the thread
                // culture is.
                parameters.Add(new KeyValuePair<string, string>("take", Take.ToString(CultureInfo.InvariantCulture)));
            }
            if (!string.IsNullOrEmpty(NextToken))
            {
                parameters.Add(new KeyValuePair<string, string>("nextToken", NextToken));
            }
            if (IncludeIncomplete)
            {
                parameters.Add(new KeyValuePair<string, string>("includeIncomplete", "true"));
            }
            if (!string.IsNullOrEmpty(ServiceProfile))
            {
                parameters.Add(new KeyValuePair<string, string>("serviceProfile", ServiceProfile));
            }
            return parameters.ToArray();
        }

        /// <summary>
        /// Gets a default instance of the filter.
        /// </summary>
        public static CustomerFilter None => new CustomerFilter();
    }

    /// <summary>
    /// A result when a refresh is requested.
    /// </summary>
    public class CustomerRefreshResult
    {
        /// <summary>
        /// Gets the current refresh job state.
        /// </summary>
        public RefreshJobState State { get; set; }
    }
}
