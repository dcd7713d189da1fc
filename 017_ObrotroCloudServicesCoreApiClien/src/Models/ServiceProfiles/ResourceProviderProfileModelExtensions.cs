/*
 * Converts a full resource provider profile into its create model.
 */
namespace Obrotro.CloudServices.Core.ApiClient.Models.ServiceProfiles
{
    using Obrotro.CloudServices.Core.ApiClient.Models.ResourceProviders;

    public static class ResourceProviderProfileModelExtensions
    {
        public static ResourceProviderProfileCreateModel ToCreateModel(this ResourceProviderProfileModel model)
        {
            // Copies only Name, ServiceUI, Uri and DeployedGeos. Capabilities, Tags and the queue
            // names are dropped, UsesEntitlementQueues falls back to false, and ServiceUI is
            // shared by reference.
            return new ResourceProviderProfileCreateModel
            {
                Name = model.Name,
                ServiceUI = model.ServiceUI,
                Uri = model.Uri,
                DeployedGeos = model.DeployedGeos
            };
        }
    }
}
