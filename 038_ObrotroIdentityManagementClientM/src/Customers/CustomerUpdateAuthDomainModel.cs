/*
 * Changes for an existing auth domain: provider display name, type, string properties and
 * extensions. Unlike CustomerAuthDomainModel, it has no name or product.
 */
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Customers
{
    public class CustomerUpdateAuthDomainModel
    {
        public string idp_display_name { get; set; }
        public string idp_type { get; set; }
        public IDictionary<string,string> idp_properties{ get; set; }
        public IDictionary<string,object> extensions  { get; set; }
    }
}
