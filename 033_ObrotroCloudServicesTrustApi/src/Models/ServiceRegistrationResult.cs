/*
 * Registration details that GetRegistrationInfo returns for a public key and
 * GetServiceProfileRegistrations returns as list items.
 */
namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class ServiceRegistrationResult
    {
        public string Service { get; set; }

        public string Instance { get; set; }

        public string Customer { get; set; }

        public string ContactInfo { get; set; }

        public string ServiceProfile { get; set; }
        
        public string Geo { get; set; }
    }
}
