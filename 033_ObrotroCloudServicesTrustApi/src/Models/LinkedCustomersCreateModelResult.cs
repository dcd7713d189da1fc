/*
 * Returned by both CreateLinkedCustomers and GetLinkedCustomers: a customer id and the customers
 * linked to it.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class LinkedCustomersCreateModelResult
    {
        public string CustomerId { get; set; }

        public IEnumerable<string> LinkedCustomers { get; set; }
    }
}
