/*
 * Update payload that carries only a customer's country.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public class CustomerDetailsUpdateModel
    {
        public string Country { get; set; }
    }
}
