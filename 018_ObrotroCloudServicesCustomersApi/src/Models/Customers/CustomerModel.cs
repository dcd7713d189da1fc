using System;

namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    /// <summary>
    /// Several fields are nullable so an absent value stays distinct from false or the minimum
    /// date.
    /// </summary>
    public sealed class CustomerModel
    {
        /// <summary>
        /// Cloud identifier for customer.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Unused.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Human writable customer description.
        /// </summary>
        public string Nickname { get; set; }

        /// <summary>
        /// Array of Obrotro service URIs allowed for this customer.
        /// </summary>
        public string[] Services { get; set; }

        /// <summary>
        /// Date customer created (GMT).
        /// </summary>
        public DateTime? CreatedDate { get; set; }

        /// <summary>
        /// Creator of this customer.
        /// </summary>
        public string CreatedBy { get; set; }

        /// <summary>
        /// E-mail address of the creator of this customer.
        /// </summary>
        public string CreatedByEmail { get; set; }

        /// <summary>
        /// Date customer updated (GMT).
        /// </summary>
        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// Date customer deleted (GMT).
        /// </summary>
        public DateTime? DeletedDate { get; set; }

        /// <summary>
        /// This is not supported.
        /// </summary>

        public string Country { get; set; }

        /// <summary>
        /// Identifier from the identity provider.
        /// </summary>
        public string OrgId { get; set; }

        /// <summary>
        /// An array of two or more organization identifiers. The first entry in the
        /// array is the primary organization identifier and subsequent identifiers
        /// are alias identifiers.
        ///
        /// When updating the customer record, the value of this property supersedes
        /// the OrgId value. In a response message, this property is always returned
        /// and OrgId is always the same value as the first entry in the OrgIds
        /// array.
        ///
        /// When reserving a new customer, the OrgIds array is invalid. Use OrgId
        /// to reserve with a single org identifier, or use the universal customer
        /// reservation API to create a customer in the form primary_alias with the
        /// desired org identifiers.
        /// </summary>
        public string[] OrgIds { get; set; }

        /// <summary>
        /// If supported service profile name.
        /// </summary>
        public string ServiceProfile { get; set; }

        /// <summary>
        /// Customer embargo status. Embargoed customers are removed
        /// from administrative and search results, and service authorization is
        /// disabled.
        /// </summary>
        public bool? Embargoed { get; set; }

        /// <summary>
        /// List of authorized customizations.
        /// </summary>
        public string[] AuthDomains { get; set; }

        /// <summary>
        /// B2LicensingStatus
        /// </summary>
        public CustomerB2LicensingStatusModel B2LicensingStatus { get; set; }

        /// <summary>
        /// Url for customer organization logo
        /// </summary>
        public string LogoUrl { get; set; }

        /// <summary>
        /// The customer's region identifier
        /// </summary>
        public string Geo { get; set; }
    }
}
