/*
 * Carries a canary state as the only field of an update body.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

public sealed class CanaryCustomerUpdateModel
{
    public CanaryStates CanaryState { get; set; }
}
