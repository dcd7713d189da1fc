/*
 * One item of AllRegisteredServicesGetResultModel, giving a registration's customer, service,
 * instance, profile, geo and contact info as text.
 */
namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class RegisteredServiceModel
    {
        public string Customer { get; set; }

        public string Service { get; set; }

        public string Instance { get; set; }

        public string ServiceProfile { get; set; }

        public string ContactInfo { get; set; }
        public string Geo { get; set; }
    }
}
