/*
 * Names a single service, as a string, for deletion.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public sealed class ServiceToDeleteInfo
    {
        public string Service { get; set; }
    }
}
