/*
 * A customer alias made of its type, alias text and an optional list of claims. ToString prints
 * only type and alias, so claims never appear in that text, and a null field prints as empty.
 */
using Obrotro.IdentityManagement.Client.Models.Customers;
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Customers
{
    public sealed class CustomerAliasModel
    {

        public string type { get; set; }


        public string alias { get; set; }

        public IList<CustomerAliasClaimModel> claims { get; set; }


        public override string ToString()
        {
            return $"type={type} alias={alias}";
        }

    }
}
