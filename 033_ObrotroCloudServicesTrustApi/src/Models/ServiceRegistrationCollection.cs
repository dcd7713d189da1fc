/*
 * List of ServiceRegistrationResult items, as GetServiceProfileRegistrations returns.
 */
namespace Obrotro.CloudServices.Trust.Api.Models
{
    public class ServiceRegistrationCollection : CollectionResultModel<ServiceRegistrationResult> { }
}
