/*
 * Pairs a feature name with whether it is enabled for a customer.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

public sealed class ConnectorCustomerFeature
{
    public string Name { get; set; }

    public bool Enabled { get; set; }
}
