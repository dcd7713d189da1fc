/*
 * Internal cancel outcome carrying the canceled request alongside error code and message fields.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.DeleteRequests
{
    internal class DeleteRequestCancelResultModel
    {
        public CanceledDeleteRequestModel CanceledModel { get; set; }
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
