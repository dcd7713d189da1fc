/*
 * Delete request status values numbered 0 to 4, where the zero default is Pending.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.DeleteRequests
{
    public enum DeleteRequestStatus
    {
        Pending,
        Approved,
        AdminCancelled,
        DashboardCancelled,
        Expired
    }
}
