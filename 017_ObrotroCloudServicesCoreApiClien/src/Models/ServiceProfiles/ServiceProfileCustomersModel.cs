using System.Collections.Generic;

namespace Obrotro.CloudServices.Core.ApiClient.Models.ServiceProfiles
{
    /// <summary>
    /// ServiceProfileCustomersModel, used to represent all customers to which the service profile parameters are applied.
    /// </summary>
    public class ServiceProfileCustomersModel
    {
        /// <summary>
        /// List of the customer names for which we want to find service profiles.
        /// </summary>
        public IList<string> Customers { get; set; }
    }
}
