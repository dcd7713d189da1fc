/*
 * One batch of delete requests together with a Next string.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Customers.ApiClient.Models.DeleteRequests
{
    public class DeleteRequestsModel
    {
        public IEnumerable<DeleteRequestModel> Items { get; set; }
        public string Next { get; set; }
    }
}
