using System.Collections.Generic;

namespace Obrotro.CloudServices.Core.ApiClient.Models.ServiceProfiles
{
    /// <summary>
    /// Result of editing a service profile. UsesChangeEventsTopic is a plain bool here though it is
    /// nullable in the edit request, so the result always carries a value.
    /// </summary>
    public sealed class EditServiceProfileResultModel
    {
        /// <summary>
        /// Gets or sets the name of the profile.
        /// </summary>
        /// <value>
        /// The name of the profile.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the service profile change events.
        /// </summary>
        /// <value>
        /// The service profile change events.
        /// </value>
        public ServiceProfileChangeEventsModel ChangeEvents { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [uses change events topic].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [uses change events topic]; otherwise, <c>false</c>.
        /// </value>
        public bool UsesChangeEventsTopic { get; set; }

        /// <summary>
        /// Gets or sets the custom properties.
        /// </summary>
        public IDictionary<string, string> CustomProperties { get; set; }
    }
}
