using System.Collections.Generic;

namespace Obrotro.CloudServices.Core.ApiClient.Models.ServiceProfiles
{
    ///<summary>
    /// EditServiceProfileModel
    /// This model represents the operation for a single profile.
    /// The parameters in the body of the request will be edited.
    ///</summary>
    public sealed class EditServiceProfileModel
    {
        /// <summary>
        /// Gets or sets a value indicating whether [uses change events topic].
        /// </summary>
        /// <value>
        /// <c>true</c> if [uses change events topic]; otherwise, <c>false</c>.
        /// </value>
        public bool? UsesChangeEventsTopic { get; set; }

        /// <summary>
        /// Gets or sets the custom properties.
        /// </summary>
        public IDictionary<string, string> CustomProperties { get; set; }
    }
}
