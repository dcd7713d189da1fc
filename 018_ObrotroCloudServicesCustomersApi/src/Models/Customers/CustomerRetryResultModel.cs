/*
 * Wraps the single token string returned by a retry.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public class CustomerRetryResultModel
    {
        public string Token { get; set; }
    }
}
