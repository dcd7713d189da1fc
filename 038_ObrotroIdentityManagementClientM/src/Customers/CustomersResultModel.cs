/*
 * Holds a list of customers and, unlike AllCustomersResultModel, no continuation token.
 */
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Customers
{
    public sealed class CustomersResultModel
    {
        public IList<CustomerResultModel> customers { get; set; }
    }
}
