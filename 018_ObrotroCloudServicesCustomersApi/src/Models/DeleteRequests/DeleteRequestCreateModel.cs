/*
 * Input to open a delete request for a customer, with requester email and reason.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.DeleteRequests
{
    public sealed class DeleteRequestCreateModel
    {
        public string CustomerId { get; set; }

        public string CreatedByEmail { get; set; }

        public string ReasonForDelete { get; set; }
    }
}
