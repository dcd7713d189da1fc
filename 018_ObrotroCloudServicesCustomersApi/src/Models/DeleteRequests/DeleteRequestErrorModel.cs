/*
 * Error code and message reported for a failed delete-request operation.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.DeleteRequests
{
    public sealed class DeleteRequestErrorModel
    {
        public string ErrorCode { get; set; }
        public string ErrorMessage { get; set; }
    }
}
