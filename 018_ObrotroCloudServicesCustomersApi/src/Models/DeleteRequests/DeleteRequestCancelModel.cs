/*
 * Input to cancel a delete request: canceller's email and reason.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.DeleteRequests
{
    public sealed class DeleteRequestCancelModel
    {
        public string CanceledByEmail { get; set; }

        public string ReasonForCancellation { get; set; }
    }
}
