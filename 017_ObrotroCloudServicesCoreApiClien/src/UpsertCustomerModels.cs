/*
 * Onboarding request and read models. Create models carry customer, address and admin details,
 * often paired with non-Unicode variants, and default SendWelcomeEmail to true. The update models
 * record each property as it is assigned, in a private dictionary keyed by property name, and
 * expose the assigned names through UpdatedKeys; changes inside a nested admin are tracked by the
 * admin model's own dictionary, not the parent's. Sample properties build fresh example instances
 * on each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.CloudServices.Core.ApiClient
{
    public class CreateOnboardingModel
    {
        public string OrgId { get; set; }

        public string CustomerId { get; set; }

        public string DisplayName { get; set; }

        public string NonUnicodeDisplayName { get; set; }

        public string Country { get; set; }

        public string NonUnicodeCountry { get; set; }

        public string Address { get; set; }

        public string NonUnicodeAddress { get; set; }

        public string City { get; set; }

        public string NonUnicodeCity { get; set; }

        public string State { get; set; }

        public string NonUnicodeState { get; set; }

        public string Zipcode { get; set; }

        /// <summary>
        /// Defaults to true, so a caller must set it to false explicitly to turn it off;
        /// OnboardingByOrgIdModel has the same default.
        /// </summary>
        public bool SendWelcomeEmail { get; set; } = true;

        public string[] Entitlements { get; set; }

        public string ServiceProfile { get; set; }

        public string CountryCode { get; set; }

        public string AreaCode { get; set; }

        public string PhoneNumber { get; set; }

        public string Geo { get; set; }
        public CreateOnboardingAdminModel Admin { get; set; }

        public string[] Features { get; set; }

        public string IdentityProvider { get; set; }

        public string Source { get; set; }

        /// <summary>
        /// The version of the Terms of Service that the Obrotro Cloud Admin accepted at
        /// the time of Admin Creation.
        /// </summary>
        public string TermsOfServiceVersion { get; set; }
    }

    public class CreateOnboardingAdminModel
    {
        public string PersonId { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string NonUnicodeFirstName { get; set; }

        public string LastName { get; set; }

        public string NonUnicodeLastName { get; set; }

        public string DisplayName { get; set; }

        public string CasId { get; set; }

        public string Locale { get; set; }

        /// <summary>
        /// These consent flags are nullable, so null stays distinct from false.
        /// </summary>
        public bool? OkToCall { get; set; }

        public bool? OkToEmail { get; set; }

        public bool? OkToMail { get; set; }
    }

    public class OnboardingByOrgIdModel
    {
        public string OrgId { get; set; }

        public string DisplayName { get; set; }

        public OnboardingOrgIdAdminCreateModel Admin { get; set; }

        public string Geo { get; set; }

        public string Source { get; set; }

        public bool SendWelcomeEmail { get; set; } = true;

        /// <summary>
        /// Each access builds a new instance, including a new admin from
        /// OnboardingOrgIdAdminCreateModel.Sample, so changes made to one sample never show in the
        /// next.
        /// </summary>
        internal static OnboardingByOrgIdModel Sample => new OnboardingByOrgIdModel
        {
            Admin = OnboardingOrgIdAdminCreateModel.Sample,
            DisplayName = "Bob's Burgers",
            OrgId = "12345",
            Geo = "US",
            Source = "ObrotroCloud"
        };
    }

    public class OnboardingOrgIdAdminCreateModel
    {
        public string PersonId { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// A nullable enum here, while CreateOnboardingModel and GetOnboardingModel hold the
        /// identity provider as a string.
        /// </summary>
        public IdentityProvider? IdentityProvider { get; set; }

        public string LoginId { get; set; }

        /// <summary>
        /// Leaves IdentityProvider and LoginId unset, so they stay null.
        /// </summary>
        internal static OnboardingOrgIdAdminCreateModel Sample => new OnboardingOrgIdAdminCreateModel
        {
            Email = "bob.belcher@bobsburgers.local",
            PersonId = "12345"
        };
    }

    public class GetOnboardingModel
    {
        public string Id { get; set; }

        public string OrgId { get; set; }

        public string CustomerId { get; set; }

        public string DisplayName { get; set; }
        
        public string NonUnicodeDisplayName { get; set; }

        public string Country { get; set; }

        public string NonUnicodeCountry { get; set; }

        public string Address { get; set; }

        public string NonUnicodeAddress { get; set; }

        public string City { get; set; }

        public string NonUnicodeCity { get; set; }

        public string State { get; set; }

        public string NonUnicodeState { get; set; }

        public string Zipcode { get; set; }

        public string[] Entitlements { get; set; }
        
        public string ServiceProfile { get; set; }
    
        public string Geo { get; set; }

        public GetOnboardingAdminModel Admin { get; set; }

        /// <summary>
        /// Nested defaults object, holding only a CustomerId.
        /// </summary>
        public GetOnboardingDefaultsModel Defaults { get; set; }

        public string Status { get; set; }

        public string RedirectUrl { get; set; }

        public DateTime? CreatedDate { get; set; }

        public DateTime? UpdatedDate { get; set; }

        public string CountryCode { get; set; }

        public string AreaCode { get; set; }

        public string PhoneNumber { get; set; }

        public string IdentityProvider { get; set; }

        public string Source { get; set; }

        /// <summary>
        /// The date the Terms of Service that the Admin accepted at
        /// the time of Admin Creation was published.  Will be
        /// <c>null</c> if the Admin or Tenant was created in a pre-Bocas era.
        /// </summary>
        public string TermsOfServiceVersion { get; set; }
    }

    public class GetOnboardingAdminModel
    {
        public string PersonId { get; set; }

        public string Email { get; set; }

        public string FirstName { get; set; }

        public string NonUnicodeFirstName { get; set; }

        public string LastName { get; set; }

        public string NonUnicodeLastName { get; set; }

        public string DisplayName { get; set; }

        public string CasId { get; set; }

        /// <summary>
        /// Non-nullable, unlike the consent flags below, so it reads false when absent.
        /// </summary>
        public bool IsCasUser { get; set; }

        public string Locale { get; set; }

        public bool? OkToCall { get; set; }

        public bool? OkToEmail { get; set; }

        public bool? OkToMail { get; set; }
    }

    public class GetOnboardingDefaultsModel
    {
        public string CustomerId { get; set; }
    }

    public class OnboardingConfigModel
    {
        public bool AllowCustomerOnboarding { get; set; }
    }

    /// <summary>
    /// Tracks which properties a caller assigned, so those can be told apart from ones left at
    /// null. OrgId, DisplayName, Country and Admin are tracked; CustomerId is a plain auto-property
    /// and never appears in UpdatedKeys.
    /// </summary>
    public class UpdateOnboardingModel
    {
        private string _orgId;
        private string _displayName;
        private string _country;
        private UpdateOnboardingAdminModel _admin;
        /// <summary>
        /// Only key presence matters: every stored value is true, and setting a property again
        /// overwrites the same key, so a name appears at most once.
        /// </summary>
        private readonly Dictionary<string, bool> _updated = new Dictionary<string, bool>();

        public string OrgId
        {
            get => _orgId;
            set
            {
                _orgId = value;
                // Recorded even when value is null or unchanged, so assigning null still lists
                // OrgId in UpdatedKeys.
                _updated["OrgId"] = true;
            }

        }

        public string CustomerId { get; set; }

        public string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                // As with OrgId, the key is a literal string, not nameof, so renaming the property
                // does not rename the key it records.
                _updated["DisplayName"] = true;
            }
        }

        public string Country
        {
            get => _country;
            set
            {
                _country = value;
                _updated["Country"] = true;
            }

        }

        /// <summary>
        /// Admin User Settings.
        /// </summary>
        public UpdateOnboardingAdminModel Admin
        {
            get => _admin;
            set
            {
                _admin = value;
                // Records only that the Admin reference was assigned; later edits to the admin
                // object's own properties are tracked in that object's dictionary, not here.
                _updated["Admin"] = true;
            }
        }

        /// <summary>
        /// Copies the keys into a new list on each call, so changing the list leaves the tracking
        /// state alone; for example, setting DisplayName then Country yields a two-element list
        /// holding both names, in the dictionary's enumeration order, which Dictionary does not
        /// guarantee.
        /// </summary>
        internal IList<string> UpdatedKeys => _updated.Keys.ToList();
    }

    /// <summary>
    /// Same tracking pattern as UpdateOnboardingModel for the admin's PersonId, Email, names and
    /// CasId; a fresh instance reports no keys until something is assigned.
    /// </summary>
    public class UpdateOnboardingAdminModel
    {
        private string _personId;
        private string _email;
        private string _firstName;
        private string _lastName;
        private string _displayName;
        private string _casId;
        private readonly Dictionary<string, bool> _updated = new Dictionary<string, bool>();

        public string PersonId
        {
            get => _personId;
            set
            {
                _personId = value;
                // Object initializer assignments go through this setter too, so new
                // UpdateOnboardingAdminModel { PersonId = x } reports PersonId.
                _updated["PersonId"] = true;
            }
        }

        public string Email
        {
            get => _email;
            set
            {
                _email = value;
                _updated["Email"] = true;
            }
        }

        public string FirstName
        {
            get => _firstName;
            set
            {
                _firstName = value;
                _updated["FirstName"] = true;
            }
        }


        public string LastName
        {
            get => _lastName;
            set
            {
                _lastName = value;
                _updated["LastName"] = true;
            }
        }

        public string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                _updated["DisplayName"] = true;
            }
        }

        public string CasId
        {
            get => _casId;
            set
            {
                _casId = value;
                _updated["CasId"] = true;
            }
        }

        /// <summary>
        /// New list per call; an empty list means no property has been set since construction.
        /// </summary>
        internal IList<string> UpdatedKeys => _updated.Keys.ToList();
    }

    public class OnboardingRetryResultModel
    {
        public string Token { get; set; }
    }
}
