using Obrotro.CloudServices.Core.ApiClient.Models.ResourceProviders;
using System.Collections.Generic;

namespace Obrotro.CloudServices.Core.ApiClient.Models.ServiceProfiles
{
    /// <summary>
    /// ServiceProfileResultModel
    /// </summary>
    /// <seealso cref="Obrotro.CloudServices.Core.ApiClient.Models.ServiceProfiles.ServiceProfileModel" />
    public class ServiceProfileResultModel : ServiceProfileModel
    {
        /// <summary>
        /// Gets or sets the resource providers.
        /// </summary>
        /// <value>
        /// The resource providers.
        /// </value>
        public new IList<ResourceProviderProfileResult> ResourceProviders { get; set; }

        /// <summary>
        /// Gets or sets the applicable notifications for Service Profile.
        /// </summary>
        /// <value>
        /// The change notification.
        /// </value>
        public ServiceProfileChangeNotificationModel ChangeNotifications { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [uses change events topic].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [uses change events topic]; otherwise, <c>false</c>.
        /// </value>
        public bool UsesChangeEventsTopic { get; set; }

        /// <summary>
        /// Gets or sets the service profile change events.
        /// </summary>
        /// <value>
        /// The service profile change events.
        /// </value>
        public ServiceProfileChangeEventsModel ChangeEvents { get; set; }
    }
}
