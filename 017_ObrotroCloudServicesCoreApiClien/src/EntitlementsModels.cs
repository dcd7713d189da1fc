/*
 * Request models for creating, trialing and updating entitlements; the create model reuses the
 * package-entitlement fields by inheritance and adds order, type, date range and quantity.
 */
using System;
using System.Collections.Generic;
using Obrotro.CloudServices.Core.ApiClient.Models.TrialPackages;

namespace Obrotro.CloudServices.Core.ApiClient
{
    public class EntitlementCreateModel : PackageEntitlementCreateModel
    {
        /// <summary>
        /// This non-nullable Action and the OrderId below hide the inherited members of the same
        /// names, so code holding the object as PackageEntitlementCreateModel reads the base
        /// properties instead.
        /// </summary>
        public EntitlementAction Action { get; set; }

        public string OrderId { get; set; }

        public EntitlementType Type { get; set; }

        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public int Quantity { get; set; }
    }

    public class TrialEntitlementCreateModel
    {
        public string ServiceName { get; set; }

        public IDictionary<string, string> TrialSurveyDetails { get; set; }
    }

    /// <summary>
    /// Every value-type field here is nullable, so a caller can leave any of them null instead of
    /// sending a default.
    /// </summary>
    public class EntitlementUpdateModel
    {
        public string[] SerialNumbers { get; set; }

        public string[] Errors { get; set; }

        public EntitlementState? State { get; set; }

        public EntitlementAction? Action { get; set; }

        public DateTime? EndDate { get; set; }

        public bool? Approved { get; set; }

        public EntitlementBundle Bundle { get; set; }
    }

    public class EntitlementBundle
    {
        public IEnumerable<string> Products { get; set; }
    }
}
