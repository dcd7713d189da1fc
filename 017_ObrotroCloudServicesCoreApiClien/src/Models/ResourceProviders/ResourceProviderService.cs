namespace Obrotro.CloudServices.Core.ApiClient.Models.ResourceProviders
{
    using System.Collections.Generic;

    /// <summary>
    /// Array of Resource Providers.
    /// </summary>
    public sealed class ResourceProvidersList
    {
        /// <summary>
        /// Gets or sets the resource providers.
        /// </summary>
        /// <value>
        /// The resource providers.
        /// </value>
        public IEnumerable<ResourceProviderServiceModel> ResourceProviders { get; set; }
    }

    /// <summary>
    /// ResourceProviderServiceModel
    /// </summary>
    public class ResourceProviderServiceModel : ResourceProviderProfileCreateModel
    {
        /// <summary>
        /// Gets or sets the delivery queue.
        /// </summary>
        /// <value>
        /// The delivery queue.
        /// </value>
        public string DeliveryQueue { get; set; }

        /// <summary>
        /// Gets or sets the fulfillment queue.
        /// </summary>
        /// <value>
        /// The fulfillment queue.
        /// </value>
        public string FulfillmentQueue { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is production service.
        /// this is more a notification to the portal to make the determination when this service is typically released.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is production service; otherwise, <c>false</c>.
        /// </value>
        public bool IsProductionService { get; set; }

        /// <summary>
        /// toes the resource provider profile model.
        /// </summary>
        /// <returns></returns>
        public ResourceProviderProfileModel ToResourceProviderProfileModel()
        {
            // Copies the queues and Capabilities. IsProductionService is not carried over,
            // and ServiceUI and Capabilities are
            // assigned by reference, so both models share those objects.
            return new ResourceProviderProfileModel
            {
                Name = Name,
                DeliveryQueue = DeliveryQueue,
                FulfillmentQueue = FulfillmentQueue,
                ServiceUI = ServiceUI,
                Capabilities = Capabilities,
                Uri = Uri,
                DeployedGeos = DeployedGeos,
                Tags = Tags,
                UsesEntitlementQueues = UsesEntitlementQueues
            };
        }
    }
}
