/*
 * One page of customers, with the token for the next page and a count set by the sender rather
 * than computed.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public class GetCustomersModel
    {
        public IEnumerable<GetCustomerModel> Items { get; set; }

        public string NextToken { get; set; }

        public int Count { get; set; }
    }
}
