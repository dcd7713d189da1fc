using System;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.Core.ApiClient.Models.Customers
{
    /// <summary>
    /// Customer administrator. Username is checked with Required and EmailAddress, so validation
    /// rejects a missing or malformed value. Id and PersonId have no attributes and may be empty.
    /// </summary>
    public class AdministratorModel
    {
        /// <summary>
        /// Gets or sets the unique identifier for the administator.
        /// This value is assigned by the identity service and is populated in references within the customer details.
        /// </summary>
        /// <value>
        /// The unique identifier.
        /// </value>
        public string Id { get; set; }

        /// <summary>
        /// The administrator user name.
        /// This will be a customer email (preferably customer's company email). If there is more than one administrator for the customer
        /// we will need to add this administrator to know groups for the customer for access to say the Admin Portal.
        /// </summary>
        /// <value>
        /// The user name.
        /// </value>
        [Required]
        [EmailAddress]
        public string Username { get; set; }
        /// <summary>
        /// Carries no validation attributes, so it may be null.
        /// </summary>
        public string PersonId { get; set; }
    }

    /// <summary>
    /// One question and its answer from a B2 evaluation.
    /// </summary>
    public sealed class B2QuestionResponse
    {
        /// <summary>
        /// The ID of the B2 question
        /// </summary>
        public string QuestionId { get; set; }
        /// <summary>
        /// Answer to the B2 question.
        /// </summary>
        public string Answer { get; set; }
    }

    /// <summary>
    /// Customer 'Create New' administrator model
    /// </summary>
    public class CustomerAdministratorCreateModel : AdministratorModel
    {
        /// <summary>
        /// Name fields without validation attributes; only the inherited Username is required.
        /// </summary>
        public string FirstName { get; set; }
        /// <summary>
        /// No validation attribute, so it may be null.
        /// </summary>
        public string LastName { get; set; }
        /// <summary>
        /// No validation attribute, so it may be null.
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// Flag to indicate if one time link to be sent
        /// so that the admin can set the password for the first time
        /// </summary>
        public bool UseOneTimePassword { get; set; }

        /// <summary>
        /// Gets or sets the One time login link URL.
        /// This will be used if a admin user already exists.
        /// </summary>
        /// <value>
        /// The one time login link URL.
        /// </value>
        public string OneTimePasswordLink { get; set; }
    }

    /// <summary>
    /// B2 licensing status for a customer. The nullable fields are null until they are known.
    /// </summary>
    public sealed class CustomerB2LicensingStatusModel
    {
        /// <summary>
        /// Initial is set to initial when the evaluation hasn't yet to be kicked off which means the purchase was for a product that did not require B2Check.
        /// Progress is set to progress when the evaluation has been kicked off and is currently in progress.
        /// Complete is set to complete when the evaluation has been completed.
        /// </summary>
        public B2CheckStatus B2CheckStatus { get; set; }

        /// <summary>
        /// Indicates if the Customer is in a qualified country or doesn’t need to go through evaluation at all 
        /// (e.g. SLS 8, CSS doesn’t need B2Check).
        /// </summary>
        public bool? IsCustomerInSup3Country { get; set; }

        /// <summary>
        /// Object containing information about the vertical to which the customer belongs
        /// </summary>
        public IndustryDesignation IndustryDesignation { get; set; }

        /// <summary>
        /// Evaluation case number per the Oracle case that was opened
        /// </summary>
        public string CaseNumber { get; set; }

        /// <summary>
        /// List of question response pairs that were answered by the distributor
        /// </summary>
        public System.Collections.Generic.IList<B2QuestionResponse> QuestionResponses { get; set; }
    }

    /// <summary>
    /// Customer model used to required when calling the Customers service create customer endpoint.
    /// </summary>
    public class CustomerCreateModel
    {
        /// <summary>
        /// Customer short name, the same value CustomerCreateResult returns as Id.
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Display name chosen by the customer.
        /// </summary>
        public string DisplayName { get; set; }
        /// <summary>
        /// Names of the services to activate when the customer is created.
        /// </summary>
        public string[] Services { get; set; }

        /// <summary>
        /// Customer Administrator user information.
        /// It can be null if called from Digital Marketing where
        /// it is expected later to follow up with an additional call
        /// to AddCustomerAdmin method.
        /// </summary>
        public CustomerAdministratorCreateModel Admin { get; set; }
        /// <summary>
        /// Plain string, not checked against any list here.
        /// </summary>
        public string Country { get; set; }
        /// <summary>
        /// Gets or sets the organization id for the customer.
        /// </summary>
        /// <value>
        /// The organization id.
        /// </value>
        public string OrgId { get; set; }

        /// <summary>
        /// Gets or sets the service profile for customer.
        /// </summary>
        /// <value>
        /// The service profile.
        /// </value>
        public string ServiceProfile { get; set; }

        /// <summary>
        /// Gets or sets the nick name for the customer.
        /// </summary>
        /// <value>
        /// The nick name.
        /// </value>
        public string NickName { get; set; }
    }

    /// <summary>
    /// Result payload for creating a new customer via services/core/Customers endpoint
    /// </summary>
    public sealed class CustomerCreateResult
    {
        /// <summary>
        /// Customer's short name.
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Organization ID of the customer.
        /// </summary>
        public string OrgId { get; set; }

        /// <summary>
        /// The date the customer's record was created.
        /// </summary>
        public DateTime? CreatedDate { get; set; }

        /// <summary>
        /// The date the customer's record was last updated.
        /// </summary>
        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// The date the customer's record was marked for deletion.
        /// </summary>
        public DateTime? DeletedDate { get; set; }
    }

    /// <summary>
    /// This represents the Customer Update Model
    /// </summary>
    public class CustomerDetailsUpdateModel
    {
        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        /// <value>
        /// The country.
        /// </value>
        public string Country { get; set; }

    }

    /// <summary>
    /// CustomerInformationModel.
    /// </summary>
    public class CustomerInformationModel
    {
        /// <summary>
        /// Gets or sets a unique identifier (short name) for the customer.
        /// </summary>
        /// <value>
        /// Customer's short name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a user friendly name for the customer. This value is
        /// provided by the customer and can be modified.
        /// </summary>
        /// <value>
        /// Customer display name.
        /// </value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets a value that will likely represent the Marketing name of the Customer.
        /// </summary>
        /// <value>
        /// Customer nickname.
        /// </value>
        public string Nickname { get; set; }

        /// <summary>
        /// Gets or sets the organization id.
        /// </summary>
        /// <value>
        /// The organization id.
        /// </value>
        public string OrgId { get; set; }

        /// <summary>
        /// Gets or sets the org ids.
        /// </summary>
        /// <value>
        /// The org ids.
        /// </value>
        public string[] OrgIds { get; set; }

        /// <summary>
        /// Gets or sets the address1.
        /// </summary>
        /// <value>
        /// The address1.
        /// </value>
        public string Address1 { get; set; }

        /// <summary>
        /// Gets or sets the address2.
        /// </summary>
        /// <value>
        /// The address2.
        /// </value>
        public string Address2 { get; set; }

        /// <summary>
        /// Gets or sets the address3.
        /// </summary>
        /// <value>
        /// The address3.
        /// </value>
        public string Address3 { get; set; }

        /// <summary>
        /// Gets or sets the city.
        /// </summary>
        /// <value>
        /// The address city.
        /// </value>
        public string AddressCity { get; set; }

        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        /// <value>
        /// The address country.
        /// </value>
        public string AddressCountry { get; set; }

        /// <summary>
        /// Gets or sets the state.
        /// </summary>
        /// <value>
        /// The address state.
        /// </value>
        public string AddressState { get; set; }

        /// <summary>
        /// Gets or sets the zip code.
        /// </summary>
        /// <value>
        /// The address zip.
        /// </value>
        public string AddressZip { get; set; }

        /// <summary>
        /// Gets or sets the main phone number.
        /// </summary>
        /// <value>
        /// The main phone.
        /// </value>
        public string MainPhone { get; set; }

        /// <summary>
        /// Gets or sets the area code for the main phone number.
        /// </summary>
        /// <value>
        /// The main phone area.
        /// </value>
        public string MainPhoneArea { get; set; }

        /// <summary>
        /// Gets or sets country code for the main phone number.
        /// </summary>
        /// <value>
        /// The main phone country.
        /// </value>
        public string MainPhoneCountry { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [embargoed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [embargoed]; otherwise, <c>false</c>.
        /// </value>
        public bool? Embargoed { get; set; }

        /// <summary>
        /// Sets or Gets Membership Property
        /// </summary>
        public MembershipModel[] Memberships { get; set; }

        /// <summary>
        /// Gets or sets the logo URL.
        /// </summary>
        /// <value>
        /// The logo URL.
        /// </value>
        public string LogoUrl { get; set; }
    }

    /// <summary>
    /// CustomerModel.
    /// </summary>
    public sealed class CustomerModel
    {
        /// <summary>
        /// Gets or sets a unique identifier (short name) for the customer.
        /// </summary>
        /// <value>
        /// Customer's short name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a user friendly name for the customer. This value is
        /// provided by the customer and can be modified.
        /// </summary>
        /// <value>
        /// Customer display name.
        /// </value>
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets a value that will likely represent the Marketing name of the Customer.
        /// </summary>
        /// <value>
        /// Customer nickname.
        /// </value>
        public string Nickname { get; set; }

        /// <summary>
        /// Gets or sets the services collection that the customers is activated for.
        /// </summary>
        /// <value>
        /// A collection of service names. Will be <c>null</c> when no services
        /// are activated for the customer.
        /// </value>
        public string[] Services { get; set; }

        /// <summary>
        /// Gets or sets the created date.
        /// </summary>
        /// <value>
        /// The created date.
        /// </value>
        public DateTime? CreatedDate { get; set; }

        /// <summary>
        /// Gets or sets the created by.
        /// </summary>
        /// <value>
        /// The created by.
        /// </value>
        public string CreatedBy { get; set; }

        /// <summary>
        /// Gets or sets the created by email.
        /// </summary>
        /// <value>
        /// The created by email.
        /// </value>
        public string CreatedByEmail { get; set; }

        /// <summary>
        /// Gets or sets the updated date.
        /// </summary>
        /// <value>
        /// The updated date.
        /// </value>
        public DateTime? UpdatedDate { get; set; }

        /// <summary>
        /// Gets or sets the deleted date.
        /// </summary>
        /// <value>
        /// The deleted date.
        /// </value>
        public DateTime? DeletedDate { get; set; }

        /// <summary>
        /// Gets or sets the country.
        /// </summary>
        /// <value>
        /// The country.
        /// </value>
        public string Country { get; set; }

        /// <summary>
        /// Gets or sets the organization id.
        /// </summary>
        /// <value>
        /// The organization id.
        /// </value>
        public string OrgId { get; set; }

        /// <summary>
        /// Gets or sets the org ids.
        /// </summary>
        /// <value>
        /// The org ids.
        /// </value>
        public string[] OrgIds { get; set; }

        /// <summary>
        /// Gets or sets the service profile.
        /// </summary>
        /// <value>
        /// The service profile.
        /// </value>
        public string ServiceProfile { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="CustomerModel"/> is embargoed.
        /// </summary>
        /// <value>
        ///   <c>true</c> if embargoed; otherwise, <c>false</c>.
        /// </value>
        public bool? Embargoed { get; set; }

        /// <summary>
        /// Gets or sets the authentication domains.
        /// </summary>
        /// <value>
        /// The authentication domains.
        /// </value>
        public string[] AuthDomains { get; set; }

        /// <summary>
        /// Gets or sets the B2 licensing status.
        /// </summary>
        /// <value>
        /// The b2 licensing status.
        /// </value>
        public CustomerB2LicensingStatusModel B2LicensingStatus { get; set; }

        /// <summary>
        /// Gets or sets the logo URL.
        /// </summary>
        /// <value>
        /// The logo URL.
        /// </value>
        public string LogoUrl { get; set; }

        /// <summary>
        /// Gets or sets the data hosting geo.
        /// </summary>
        /// <value>
        /// The geo.
        /// </value>
        public string Geo { get; set; }
    }

    /// <summary>
    /// CustomerUpdateModel.
    /// </summary>
    public sealed class CustomerUpdateModel
    {
        /// <summary>
        /// Gets or sets a value that will likely represent the Marketing name of the Customer.
        /// </summary>
        /// <value>
        /// Customer nickname.
        /// </value>
        public string Nickname { get; set; }
    }

    /// <summary>
    /// One custom property value stored for a customer, as a flat name and value pair.
    /// </summary>
    public sealed class CustomPropertyResultModel
    {
       /// <summary>
       /// Short name of the customer that owns the property.
       /// </summary>
       public string CustomerId { get; set; }
       /// <summary>
       /// Key of the custom property.
       /// </summary>
       public string PropertyName { get; set; }
       /// <summary>
       /// Value is always a string; any typing is left to the caller.
       /// </summary>
       public string PropertyValue { get; set; }
    }

    /// <summary>
    /// Industry vertical, given as a code and a description. Code is a string even when it holds
    /// digits.
    /// </summary>
    public sealed class IndustryDesignation
    {
        /// <summary>
        /// Industry designation code. Example: "17"
        /// </summary>
        public string Code { get; set; }
        /// <summary>
        /// Industry designation description. Example: Computers/Software
        /// </summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// Membership collection
    /// </summary>
    public class MembershipModel
    {
        /// <summary>
        /// Membership type
        /// </summary>
        public string Type { get; set; }
    }

    /// <summary>
    /// Universal Customer Model
    /// </summary>
    public sealed class UniversalCustomerModel
    {
        /// <summary>
        /// CustomerId can be decommissioned and still recomissioned with the same CustomerId.
        /// </summary>
        public string CustomerId { get; set; }

        /// <summary>
        /// Organizational Id is a guaranteed unique Identifier that can only ever be associate with one customer.
        /// </summary>
        public string OrgId { get; set; }

        /// <summary>
        /// The Display name given to the customer.
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        /// The Azure environment name.
        /// </summary>
        public string AzureEnvironmentName { get; set; }

        /// <summary>
        /// The Obrotro Cloud environment name.
        /// </summary>
        public string ObrotroCloudEnvironmentName { get; set; }

        /// <summary>
        /// The geo which the customer account is provisoned.
        /// </summary>
        public string Geo { get; set; }
    }
}
