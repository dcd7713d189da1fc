namespace Obrotro.CloudServices.Core.ApiClient.Models.ResourceProviders
{
    /// <summary>
    /// ResourceProviderCapabilityItem
    /// </summary>
    public class ResourceProviderCapabilityItem
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public bool? Value { get; set; }
    }
}
