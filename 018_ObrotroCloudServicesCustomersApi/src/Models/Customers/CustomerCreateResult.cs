/*
 * Result of creating a customer: the new id, OrgId, reseller, created admin id and nullable
 * created, updated and deleted timestamps.
 */
using System;

namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public sealed class CustomerCreateResult
    {
        public string Id { get; set; }

        public string OrgId { get; set; }

        public string ResellerId { get; set; }

        public DateTime? CreatedDate { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public DateTime? DeletedDate { get; set; }

        public string AdminId { get; set; }
    }
}
