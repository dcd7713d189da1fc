/*
 * Sets a canary state for the customer named by CustomerId.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

public sealed class CustomerCanaryStateUpdateModel
{
    public string CustomerId { get; set; }

    public CanaryStates State { get; set; }
}
