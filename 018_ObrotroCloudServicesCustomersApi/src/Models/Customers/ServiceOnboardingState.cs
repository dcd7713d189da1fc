/*
 * Values for UpdateCustomerServiceStates maps, numbered 0 to 5, with Undefined at int.MaxValue.
 */
namespace Obrotro.CloudServices.Customers.ApiClient.Models.Customers
{
    public enum ServiceOnboardingState
    {
        NotOnboarded,
        Onboarded,
        OnboardedTrialDeleted,
        NotDeleted,
        Deleted,
        OnboardFailed,
        Undefined = int.MaxValue
    }
}
