/*
 * Names one custom property of a customer and carries its value, all as strings.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public sealed class CustomPropertyResultModel
    {
        public string CustomerId { get; set; }
        public string PropertyName { get; set; }
        public string PropertyValue { get; set; }
    }
}
