/*
 * Wraps a connector health report with an exit code and a message.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.HealthData;

public sealed class EdgeServerHealthDataModelInternal
{
    public int ExitCode { get; set; }
    
    public string Message { get; set; }
    
    public ConnectorHealthDataModel HealthData { get; set; }
}
