/*
 * Holds a list of customers plus a NextToken string; NextToken's Pascal-case name is also its
 * serialized name.
 */
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Customers
{
    public sealed class AllCustomersResultModel
    {
        public IList<CustomerResultModel> customers { get; set; } 

        public string  NextToken {get; set;}

    }
}
