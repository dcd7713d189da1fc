/*
 * Request shapes that pick a customer's entitlements by a list of Ids, whose kind is given by
 * IdType, and carry a new end date; the sync variant also carries a quantity.
 */
using System;

namespace Obrotro.CloudServices.Core.ApiClient
{
    public sealed class EndDateUpdateModel
    {
        public string OrgId { get; set; }

        public string CustomerId { get; set; }

        public DateTime EndDate { get; set; }

        public EntitlementIdentifierType IdType { get; set; }

        public string[] Ids { get; set; }
    }

    public sealed class EntitlementUpdateSyncModel
    {
        public string OrgId { get; set; }

        public string CustomerId { get; set; }

        public DateTime EndDate { get; set; }

        /// <summary>
        /// Nullable, so leaving it unset is distinct from zero.
        /// </summary>
        public int? Quantity { get; set; }

        public EntitlementIdentifierType IdType { get; set; }

        public string[] Ids { get; set; }
    }
}
