/*
 * Extension values made of one cc_cust_id string and one cc_cust_geo string.
 */
namespace Obrotro.IdentityManagement.Client.Models.Customers
{
    public sealed class SharefileExtensionModel
    {
        public string cc_cust_id { get; set; }
        public string cc_cust_geo { get; set; }
    }
}
