/*
 * Carries one DS authentication token string in a single property.
 */
namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class DsAuthTokenModel
    {
        public string DsAuthToken { get; set; }
    }
}
