using System.Collections.Generic;

namespace Obrotro.CloudServices.Core.ApiClient.Models.ServiceProfiles
{
    /// <summary>
    /// ServiceProfileUsersModel
    /// </summary>
    public class ServiceProfileUsersModel
    {
        ///<summary>
        /// List of userEmail strings to be added or removed.
        /// </summary>
        public IList<string> UserEmails { get; set; }
    }
}
