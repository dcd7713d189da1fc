/*
 * Full state of a customer delete request: who asked and why, admin approvals, status,
 * cancellation reason, and created, updated and notified timestamps.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Obrotro.CloudServices.Customers.ApiClient.Models.DeleteRequests
{
    public sealed class DeleteRequestModel
    {
        public string RequestId { get; set; }

        public string CustomerId { get; set; }

        public string CreatedByEmail { get; set; }

        public List<string> AdminApprovals { get; set; }

        public DateTime? Created { get; set; }

        public string ReasonForDelete { get; set; }

        /// <summary>
        /// Status travels as the enum member's name rather than its number.
        /// </summary>
        [JsonConverter(typeof(JsonStringEnumConverter))]
        public DeleteRequestStatus Status { get; set; }

        public string ReasonForCancellation { get; set; }

        public DateTime? LastUpdated { get; set; }

        public DateTime? LastNotified { get; set; }
    }
}
