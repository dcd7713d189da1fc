/*
 * Body for creating a customer with a name, auth domain names, aliases and full auth domain
 * models. Names and aliases are typed as IEnumerable, so any sequence type can be assigned to
 * them.
 */
using Obrotro.IdentityManagement.Client.Models.Customers;
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Customers
{

    public sealed class CustomerCreateModel
    {
        public string name { get; set; }

        public IEnumerable<string> auth_domain_names { get; set; }

        public IEnumerable<CustomerAliasModel> aliases { get; set; }
        public IList<CustomerAuthDomainModel> auth_domains { get; set; }
    }
}
