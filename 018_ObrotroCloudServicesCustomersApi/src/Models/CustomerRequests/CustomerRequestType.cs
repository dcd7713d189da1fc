/*
 * Holds a single request kind, OrgIdChange, which is also its zero default.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.CustomerRequests
{
    public enum CustomerRequestType
    {
        OrgIdChange
    }
}
