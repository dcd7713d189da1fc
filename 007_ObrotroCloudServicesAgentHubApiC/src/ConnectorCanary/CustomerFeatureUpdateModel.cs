/*
 * Turns one named feature on or off for the customer given by CustomerId.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

public sealed class CustomerFeatureUpdateModel
{
    public string CustomerId { get; set; }

    public string FeatureName { get; set; }

    public bool Enabled { get; set; }
}
