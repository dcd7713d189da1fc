/*
 * Holds a state name as a string and the number of customers in it.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

public sealed class CanaryStateSummary
{
    public string State { get; set; }

    public int Customers { get; set; }
}
