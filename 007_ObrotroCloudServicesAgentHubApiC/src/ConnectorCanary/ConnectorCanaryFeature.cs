/*
 * Names a feature with its canary state info and its service profile name.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;

public sealed class ConnectorCanaryFeature
{
    public string Name { get; set; }

    public CanaryStateInfo CanaryStateInfo { get; set; }
        
    public string ServiceProfileName { get; set; }   
}
