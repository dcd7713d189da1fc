namespace Obrotro.CloudServices.Core.ApiClient.Models.ResourceProviders
{
    using System.Collections.Generic;

    /// <summary>
    /// ResourceProviderProfileUpdateModel.
    /// </summary>
    public class ResourceProviderProfileUpdateModel
    {
        /// <summary>
        /// Gets or sets the URI.
        /// </summary>
        /// <value>
        /// The URI.
        /// </value>
        public string Uri { get; set; }

        /// <summary>
        /// Gets or sets the service UI update model.
        /// </summary>
        /// <value>
        /// The service UI.
        /// </value>
        public ServiceUIUpdateModel ServiceUI { get; set; }

        /// <summary>
        /// Gets or sets the capabilities.
        /// </summary>
        public bool? HasCapabilities { get; set; }

        /// <summary>
        /// Gets or sets the capabilities.
        /// </summary>
        public IList<ResourceProviderCapabilityItem> Capabilities { get; set; }

        /// <summary>
        /// Gets or sets the uses entitlement queues.
        /// </summary>
        public bool? UsesEntitlementQueues { get; set; }

        /// <summary>
        /// Gets or sets the tags.
        /// </summary>
        /// <value>
        /// The tags.
        /// </value>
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
