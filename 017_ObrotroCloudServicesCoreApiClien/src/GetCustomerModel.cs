using System;
using System.Collections.Generic;
using Obrotro.CloudServices.Core.ApiClient.Models.Customers;

namespace Obrotro.CloudServices.Core.ApiClient
{
    /// <summary>
    /// Name, not a GUID, is the customer identifier used on the v2 routes.
    /// </summary>
    public class GetCustomerModel
    {
        /// <summary>
        /// Gets or sets the unique identifier for the customer.
        /// </summary>
        /// <remarks>
        /// The identifier for the customer is used by the v2 customer API routes. The v1 customer
        /// API service uses a GUID as the customer identifier.
        /// </remarks>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the name of the customer.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the short name of the customer.
        /// </summary>
        /// <remarks>
        /// <para>
        /// The nickname will be used by the public presentation API. The nickname must be
        /// url friendly since it may be passed in as a route argument.
        /// </para>
        /// </remarks>
        public string Nickname { get; set; }

        /// <summary>
        /// Gets or sets a list of one or more services being used by the customer.
        /// </summary>
        public string[] Services { get; set; }

        /// <summary>
        /// Gets or sets the date when the customer was created on the platform.
        /// </summary>
        public DateTime? CreatedDate { get; set; }

        /// <summary>
        /// Gets or sets the unique identifier for the user who created the customer account.
        /// </summary>
        public string CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the email address for the user who created the customer account.
        /// </summary>
        public string CreatedByEmail { get; set; }

        /// <summary>
        /// Gets or sets the date and time of the last time the customer account was updated on the platform.
        /// </summary>
        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// Gets or sets the date when the customer was deleted from the platform.
        /// </summary>
        public DateTime? DeletedDate { get; set; }

        /// <summary>
        /// Gets or sets the two character country code for the customer.
        /// </summary>
        public string Country { get; set; }

        /// <summary>
        /// Gets or sets the automatically generated orgId UUID without the dashes, for example "4b6d8a76c364f87a87d86543bf5713e8"
        /// </summary>
        public string OrgId { get; set; }

        /// <summary>
        /// Gets the URL to show the logo in the experience page.
        /// </summary>
        public string LogoUrl { get; set; }

        /// <summary>
        /// The status of a service relative to a customer. Pending refers to a service that has not yet completed onboarding for the customer. Provisioned refers to a service that is ready to be used by a customer. Failed means that there was an error onboarding the service for the customer and the options for repair are attempting onboard again or supplying the credentials for the service. None refers to a service that cannot be onboarded for a customer.
        /// </summary>
        public IDictionary<string, ServiceOnboardingState> ServiceOnboardingStatus { get; set; }

        /// <summary>
        /// Gets or sets the service profile assigned to the customer.
        /// </summary>
        public string ServiceProfile { get; set; }

        /// <summary>
        /// True if the customer is embargoed, and false otherwise
        /// </summary>
        public bool? Embargoed { get; set; }

        /// <summary>
        /// The allowed auth provider domains you would get from editing a customers access config
        /// </summary>
        public string[] AuthDomains { get; set; }

        /// <summary>
        /// Holds the configurable information around automatic upgrades to B2B licensing for a customer
        /// </summary>
        public CustomerB2LicensingStatusModel B2LicensingStatus { get; set; }

        /// <summary>
        /// Gets or sets the geo location (e.g., US, EU).
        /// </summary>
        public string Geo { get; set; }
    }

    /// <summary>
    /// Paging works as in the other result collections: NextToken is null or empty on the last
    /// page, and Count is the size of Items in this page.
    /// </summary>
    public class GetCustomersModel
    {
        /// <summary>
        /// The actual results of the query
        /// </summary>
        public IEnumerable<GetCustomerModel> Items { get; set; }

        /// <summary>
        /// A token passed in to the next request to page to the next set of results
        /// </summary>
        public string NextToken { get; set; }

        /// <summary>
        /// The number of items returned in the query.
        /// </summary>
        public int Count { get; set; }
    }

    /// <summary>
    /// Assigning a PersonId here moves the admin role on the customer account to that person.
    /// </summary>
    public class UpdateCustomerAdminModel
    {
        /// <summary>
        /// The CUID of the new admin. To change the admin of the customer account, set this to a different customer.
        /// </summary>
        public string PersonId { get; set; }
    }

    /// <summary>
    /// The list sent replaces the whole stored list, so leaving out a domain removes it.
    /// </summary>
    public class UpdateCustomerAuthDomainModel
    {
        /// <summary>
        /// The new list of email auth domains that will overwrite the existing list
        /// </summary>
        public IEnumerable<string> AuthDomains { get; set; }
    }

    /// <summary>
    /// This model has no change tracking, unlike UpdateOnboardingModel, so a null property cannot
    /// be told apart from a value left unset.
    /// </summary>
    public class UpdateCustomerModel
    {
        public string DisplayName { get; set; }

        public string Country { get; set; }

        public UpdateCustomerAdminModel Admin { get; set; }
    }
}
