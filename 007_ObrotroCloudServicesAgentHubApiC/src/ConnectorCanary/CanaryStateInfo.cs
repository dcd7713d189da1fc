/*
 * Pairs a canary state with a percentage that may be null.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

public sealed class CanaryStateInfo
{
    public CanaryStates State { get; set; }
        
    public int? Percentage { get; set; }
}
