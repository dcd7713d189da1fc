/*
 * An auth domain of a customer: its name, product, identity provider type and display name, a map
 * of string properties and a map of extension values of any type.
 */
using System.Collections.Generic;

namespace Obrotro.IdentityManagement.Client.Models.Customers
{
    public sealed class CustomerAuthDomainModel
    {        
        public string name { get; set; }
        public string product { get; set; }
        public string idp_type { get; set; }
        public string idp_display_name { get; set; }
        public IDictionary<string,string> idp_properties{ get; set; }
        public IDictionary<string,object> extensions  { get; set; }
    }
}
