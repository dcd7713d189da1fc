/*
 * Holds a service name, a Take count and a Token string.
 */
namespace Obrotro.CloudServices.Trust.Api.Models
{
    public sealed class RegisteredInstancesRequestModel
    {
        public string Service { get; set; }

        public int Take { get; set; }

        public string Token { get; set; }
    }
}
