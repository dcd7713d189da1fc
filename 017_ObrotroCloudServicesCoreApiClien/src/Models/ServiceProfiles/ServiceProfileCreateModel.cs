using Obrotro.CloudServices.Core.ApiClient.Models.ResourceProviders;
using System.Collections.Generic;

namespace Obrotro.CloudServices.Core.ApiClient.Models.ServiceProfiles
{
    /// <summary>
    /// ServiceProfileCreateModel. This model represents the parameters
    /// that can be sent in the body of the POST request in order to create a Service Profile.
    /// </summary>
    public class ServiceProfileCreateModel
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
        public IList<ResourceProviderProfileCreateModel> ResourceProviders { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [uses change events topic].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [uses change events topic]; otherwise, <c>false</c>.
        /// </value>
        public bool UsesChangeEventsTopic { get; set; }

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
