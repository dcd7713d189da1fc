/*
 * Wraps a response of any type together with a session consistency token string.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models
{
    public class ExtendedResponse<TResponse>
    {
        public TResponse Response { get; set; }

        public string SessionConsistencyToken { get; set; }
    }
}
