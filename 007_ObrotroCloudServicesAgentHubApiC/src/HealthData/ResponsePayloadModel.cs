/*
 * Wraps connector health data with its sender, request id and a data type string.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.HealthData;

public sealed class ResponsePayloadModel
{
    public string SenderId { get; set; }
    
    public string RequestId { get; set; }

    public string DataType { get; set; }

    public ConnectorHealthDataModel Data { get; set; }
}
