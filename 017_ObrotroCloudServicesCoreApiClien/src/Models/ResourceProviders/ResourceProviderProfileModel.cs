namespace Obrotro.CloudServices.Core.ApiClient.Models.ResourceProviders
{
    /// <summary>
    /// ResourceProviderProfileModel
    /// </summary>
    public class ResourceProviderProfileModel : ResourceProviderProfileCreateModel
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
    }
}
