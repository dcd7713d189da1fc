/*
 * Declares six status enums for onboarding, service state, refresh jobs, vanity URLs and identity
 * providers. Each reserves int.MaxValue for Undefined, and the zero member, such as NotOnboarded
 * or Cas, is the value an unset field holds.
 */
namespace Obrotro.CloudServices.Core.ApiClient
{
    public enum OnboardingStatus
    {
        PendingData = 0,
        Ready = 1,
        Done = 2,
        /// <summary>
        /// Undefined sits at int.MaxValue, far from the small explicit codes, so new members can be
        /// added without colliding with it.
        /// </summary>
        Undefined = int.MaxValue
    }

    public enum ServiceOnboardingState
    {
        NotOnboarded = 0,
        Onboarded = 1,
        OnboardedTrialDeleted = 2,
        NotDeleted = 3,
        Deleted = 4,
        OnboardFailed = 5,
        Undefined = int.MaxValue
    }

    public enum ServiceState
    {
        NotOnboarded = 0,
        Expired = 1,
        Default = 2,
        ProductionTrialDenied = 3,
        ProductionTrialPending = 4,
        ProductionTrialApproved = 5,
        ProductionTrial = 6,
        ProductionTrialDeleted = 7,
        ProductionPending = 8,
        Production = 9,
        PartnerProductionTrialDenied = 10,
        PartnerProductionTrialPending = 11,
        PartnerProductionTrialApproved = 12,
        PartnerProductionTrial = 13,
        PartnerProductionTrialDeleted = 14,
        PartnerProductionPending = 15,
        PartnerProduction = 16,
        NotOnboardedTrialPending = 17,
        Undefined = int.MaxValue
    }
    public enum RefreshJobState
    {
        NotStarted = 0,
        /// <summary>
        /// Unnumbered members continue from the previous value, so InProgress is 1 and Done is 2.
        /// </summary>
        InProgress,
        Done,
        Undefined = int.MaxValue
    }

    public enum VanityUrlStatus
    {
        /// <summary>
        /// Available takes 0 implicitly, so default(VanityUrlStatus) is Available rather than
        /// Undefined.
        /// </summary>
        Available,
        Assigned,
        Undefined = int.MaxValue
    }
    public enum IdentityProvider
    {
        Cas = 0,
        Athena = 1,
        Undefined = int.MaxValue
    }
}
