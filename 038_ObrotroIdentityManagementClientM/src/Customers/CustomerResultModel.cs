/*
 * A customer as read back: its cust_id and name, plus its auth domain names, aliases and auth
 * domain models, each typed as IEnumerable.
 */
using Obrotro.IdentityManagement.Client.Models.Customers;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Customers
{
    public sealed class CustomerResultModel
    {
        public string cust_id { get; set; }
        public string name { get; set; }
        public IEnumerable<string> auth_domain_names { get; set; }
        public IEnumerable<CustomerAliasModel> aliases { get; set; }
        public IEnumerable<CustomerAuthDomainModel> auth_domains { get; set; }
    }
}
