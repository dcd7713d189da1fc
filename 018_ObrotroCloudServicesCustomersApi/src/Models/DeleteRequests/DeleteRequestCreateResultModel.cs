/*
 * Outcome of creating a delete request: the created request plus error code and message.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.DeleteRequests
{
    public sealed class DeleteRequestCreateResultModel
    {
        public DeleteRequestModel DeleteRequest { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
