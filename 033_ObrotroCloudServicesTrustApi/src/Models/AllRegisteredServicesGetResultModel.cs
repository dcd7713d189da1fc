/*
 * Result of GetRegisteredServices: one page of services plus the NextToken to pass as the next
 * call's continuationToken.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class AllRegisteredServicesGetResultModel
    {
        public IEnumerable<RegisteredServiceModel> Items { get; set; }

        public string NextToken { get; set; }
    }
}
