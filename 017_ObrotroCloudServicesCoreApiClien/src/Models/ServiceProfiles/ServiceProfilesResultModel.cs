using System.Collections.Generic;

namespace Obrotro.CloudServices.Core.ApiClient.Models.ServiceProfiles
{
    /// <summary>
    /// ServiceProfilesResultModel
    /// </summary>
    public class ServiceProfilesResultModel
    {
        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        public IEnumerable<ServiceProfileResultModel> Items { get; set; }

        /// <summary>
        /// Gets or sets the next.
        /// </summary>
        /// <value>
        /// The next.
        /// </value>
        public string Next { get; set; }
    }
}
