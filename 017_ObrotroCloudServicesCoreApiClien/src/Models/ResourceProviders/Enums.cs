/*
 * Two enums for resource providers. Their unnumbered members count up from zero, so
 * NoCustomerContext is 1 and UseRootAsCustomer is 2.
 */
namespace Obrotro.CloudServices.Core.ApiClient.Models.ResourceProviders
{
    public enum ServiceAvailability
    {
        Normal = 0,
        Labs,
        Undefined = int.MaxValue
    }

    public enum ResourceProviderCustomerContext
    {
        UseCustomerContext = 0,
        NoCustomerContext,
        UseRootAsCustomer,
        Undefined = int.MaxValue
    }
}
