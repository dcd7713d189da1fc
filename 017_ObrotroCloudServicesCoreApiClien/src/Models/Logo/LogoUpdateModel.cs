/*
 * Request body that carries only a logo URL.
 */
namespace Obrotro.CloudServices.Core.ApiClient.Models.Logo
{
    public class LogoUpdateModel
    {
        public string LogoUrl { get; set; }
    }
}
