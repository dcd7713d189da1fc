using Obrotro.CloudServices.Core.ApiClient.Models.ResourceProviders;
using System.Collections.Generic;

namespace Obrotro.CloudServices.Core.ApiClient.Models.ServiceProfiles
{
    /// <summary>
    /// ServiceProfileModel
    /// </summary>
    public class ServiceProfileModel
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the resource providers.
        /// </summary>
        /// <value>
        /// The resource providers.
        /// </value>
        public IList<ResourceProviderProfileModel> ResourceProviders { get; set; }

        /// <summary>
        /// Gets or sets the user emails.
        /// </summary>
        /// <value>
        /// The user emails.
        /// </value>
        public IList<string> UserEmails { get; set; }

        /// <summary>
        /// Gets or sets the custom properties.
        /// </summary>
        public IDictionary<string, string> CustomProperties { get; set; }
    }
}
