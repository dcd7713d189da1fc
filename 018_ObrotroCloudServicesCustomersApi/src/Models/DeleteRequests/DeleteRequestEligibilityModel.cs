/*
 * Says whether a delete request is allowed and lists the conditions that block it.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Customers.ApiClient.Models.DeleteRequests
{
    public sealed class DeleteRequestEligibilityModel
    {
        public bool Eligible { get; set; }

        public List<DeleteRequestIneligibleConditions> IneligibleConditions { get; set; }
    }
}
