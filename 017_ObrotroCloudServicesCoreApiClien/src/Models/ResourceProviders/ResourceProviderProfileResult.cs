namespace Obrotro.CloudServices.Core.ApiClient.Models.ResourceProviders
{
    /// <summary>
    /// ResourceProviderProfileResult
    /// </summary>
    public class ResourceProviderProfileResult : ResourceProviderProfileModel
    {
        /// <summary>
        /// Gets or sets the listen queue connection string.
        /// </summary>
        /// <value>
        /// The listen queue connection string.
        /// </value>
        public string ListenQueueConnectionString { get; set; }

        /// <summary>
        /// Gets or sets the send queue connection string.
        /// </summary>
        /// <value>
        /// The send queue connection string.
        /// </value>
        public string SendQueueConnectionString { get; set; }
    }
}
