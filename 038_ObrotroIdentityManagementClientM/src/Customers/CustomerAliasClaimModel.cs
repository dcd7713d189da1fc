/*
 * A name and value pair attached to a customer alias. Sample returns a new pair built from
 * verbatim string literals.
 */
namespace Obrotro.IdentityManagement.Client.Models.Customers
{
    public sealed class CustomerAliasClaimModel
    {
		public string name { get; set; }

		public string value { get; set; }
        public static CustomerAliasClaimModel Sample
        {
                get
                {
                    return  new CustomerAliasClaimModel {
                        name = @"GALNOZO:GEO",
                        value = @"US"
                    };   
                }
                
        }
    }
}
