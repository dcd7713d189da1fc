namespace Obrotro.CloudServices.Core.ApiClient.Models.ServiceProfiles
{
    using Obrotro.CloudServices.Core.ApiClient.Models.ResourceProviders;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;

    /// <summary>
    /// DefaultServiceProfileModel.
    /// </summary>
    public class DefaultServiceProfileModel : DefaultServiceProfileUpdateModel
    {
        /// <summary>
        /// Name of the deployment.
        /// </summary>
        [Required]
        public string DeploymentName { get; set; }
    }

    /// <summary>
    /// DefaultServiceProfileUpdateModel.
    /// </summary>
    public class DefaultServiceProfileUpdateModel
    {
        /// <summary>
        /// Gets or sets Legacy Model ResourceProviders.
        /// </summary>
        [Required]
        public IList<ResourceProviderProfileModel> ResourceProviders { get; set; }

        /// <summary>
        /// Gets or sets the custom properties.
        /// </summary>
        public IDictionary<string, string> CustomProperties { get; set; }
    }
}
