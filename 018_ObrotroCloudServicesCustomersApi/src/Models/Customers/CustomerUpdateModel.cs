/*
 * Update payload that carries only the customer's nickname.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public sealed class CustomerUpdateModel
    {
        public string Nickname { get; set; }
    }
}
