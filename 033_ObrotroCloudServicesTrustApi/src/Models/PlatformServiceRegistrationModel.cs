/*
 * Input to RegisterPlatformService; unlike ServiceRegistrationModel it carries a primary and a
 * secondary key instead of one public key.
 */
namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class PlatformServiceRegistrationModel
    {
        public string Service { get; set; }

        public string Instance { get; set; }

        public string PrimaryKey { get; set; }

        public string SecondaryKey { get; set; }

        public string Geo { get; set; }
    }
}
