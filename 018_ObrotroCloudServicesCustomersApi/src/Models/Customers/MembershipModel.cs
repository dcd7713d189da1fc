/*
 * Holds a membership's type as a free-form string.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public class MembershipModel
    {
        public string Type { get; set; }
    }
}
