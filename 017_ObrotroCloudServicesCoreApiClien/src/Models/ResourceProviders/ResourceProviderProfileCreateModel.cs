namespace Obrotro.CloudServices.Core.ApiClient.Models.ResourceProviders
{
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// ResourceProviderProfileCreateModel.
    /// </summary>
    public class ResourceProviderProfileCreateModel
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [Required]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the URI.
        /// </summary>
        /// <value>
        /// The URI.
        /// </value>
        [Required]
        public string Uri { get; set; }

        /// <summary>
        /// Gets or sets the service UI.
        /// </summary>
        /// <value>
        /// The service UI.
        /// </value>
        public ServiceUIModel ServiceUI { get; set; }

        /// <summary>Gets or sets the capabilities.</summary>
        public IList<ResourceProviderCapabilityItem> Capabilities { get; set; }

        /// <summary>Gets or sets the uses entitlement queues.</summary>
        public bool UsesEntitlementQueues { get; set; }

        /// <summary>Gets or sets the tags.</summary>
        public string Tags { get; set; }

        /// <summary>
        /// Gets or sets the deployed geos.
        /// </summary>
        /// <value>
        /// The deployed geos.
        /// </value>
        public string DeployedGeos { get; set; }
    }
}
