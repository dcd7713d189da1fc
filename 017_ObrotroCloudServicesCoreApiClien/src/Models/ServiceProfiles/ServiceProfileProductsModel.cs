using System.Collections.Generic;

namespace Obrotro.CloudServices.Core.ApiClient.Models.ServiceProfiles
{
    /// <summary>
    /// ServiceProfileProductsModel
    /// </summary>
    public class ServiceProfileProductsModel
    {
        /// <summary>
        /// List of Product Name strings to be added or removed.
        /// </summary>
        public IList<string> Products { get; set; }
    }
}
