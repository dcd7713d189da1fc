/*
 * Body for CreateLinkedCustomers: the list of customers to link.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class LinkedCustomersCreateModelRequest
    {
        public IEnumerable<string> Customers { get; set; }
    }
}
