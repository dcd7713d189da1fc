using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.Customers.ApiClient.Models.DeleteRequests
{
    /// <summary>
    /// Carries only the approver's address; the request being approved is not part of this body.
    /// </summary>
    public sealed class DeleteRequestApproveModel
    {
        /// <summary>
        /// Email address of the user approving the delete request
        /// </summary>
        public string ApprovedByEmail { get; set; }
    }
}
