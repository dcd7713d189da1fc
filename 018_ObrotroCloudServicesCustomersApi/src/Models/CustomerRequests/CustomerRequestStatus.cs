/*
 * Status values used to filter org-id change requests, where Pending is the zero default.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.CustomerRequests
{
    public enum CustomerRequestStatus
    {
        Pending,
        Done,
        Failed
    }
}
