/*
 * Query body that selects customers by a sequence of aliases.
 */
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Customers
{
    public sealed class CustomerQueryModel
    {

        public IEnumerable<CustomerAliasModel> aliases { get; set; }

    }
}
