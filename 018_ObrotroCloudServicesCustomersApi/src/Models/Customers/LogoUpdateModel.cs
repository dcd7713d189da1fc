/*
 * Update payload that carries only the URL of a customer's logo.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public class LogoUpdateModel
    {
        public string LogoUrl { get; set; }
    }
}
