/*
 * Full view of one customer as read back: names, services, audit fields, country, OrgId, logo,
 * per-service onboarding state, profile, embargo flag, auth domains, B2 licensing status, geo and
 * reseller.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public class GetCustomerModel
    {
        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Nickname { get; set; }

        public string[] Services { get; set; }

        /// <summary>
        /// Dates here are nullable, so an absent value stays null instead of becoming the default
        /// DateTime.
        /// </summary>
        public DateTime? CreatedDate { get; set; }
        
        public string CreatedBy { get; set; }

        public string CreatedByEmail { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public DateTime? DeletedDate { get; set; }

        public string Country { get; set; }

        public string OrgId { get; set; }

        public string LogoUrl { get; set; }

        public IDictionary<string, ServiceOnboardingState> ServiceOnboardingStatus { get; set; }

        public string ServiceProfile { get; set; }

        public bool? Embargoed { get; set; }

        public string[] AuthDomains { get; set; }

        public CustomerB2LicensingStatusModel B2LicensingStatus { get; set; }

        public string Geo { get; set; }

        public string ResellerId { get; set; }
    }
}
