using System.Collections.Generic;

namespace Obrotro.CloudServices.Core.ApiClient.Models.ServiceProfiles
{
    /// <summary>
    /// This model contains a list of service profile names.
    /// </summary>
    public sealed class ServiceProfileNamesResultModel
    {
        /// <summary>
        /// Gets or sets the items.
        /// </summary>
        /// <value>
        /// The items.
        /// </value>
        public IEnumerable<string> Items { get; set; }
    }
}
