/*
 * The customers linked to one principal, which is identified by its sub, held as a list of
 * CustomerResultModel.
 */
using Obrotro.IdentityManagement.Client.Models.Customers;
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Principals
{

    public sealed class PrincipalCustomersResultModel
    {
        public string sub { get; set; }

        public IList<CustomerResultModel> customers { get; set; }
    }
}
