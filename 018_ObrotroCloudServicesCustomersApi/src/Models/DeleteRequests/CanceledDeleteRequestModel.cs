/*
 * Records which delete request was canceled, by whose email, and the reason given.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.DeleteRequests
{
    public sealed class CanceledDeleteRequestModel
    {
        public string RequestId { get; set; }

        public string CanceledByEmail { get; set; }

        public string ReasonForCancellation { get; set; }
    }
}
