/*
 * Ineligibility conditions numbered 0 to 4, with no sentinel member, so the default is
 * CustomerDoesNotExist.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.DeleteRequests
{
    public enum DeleteRequestIneligibleConditions
    {
        CustomerDoesNotExist,
        ActiveDeleteRequestExists,
        ActiveEntitlementExists,
        ConnectorExists,
        ServiceProfileCustomer
    }
}
