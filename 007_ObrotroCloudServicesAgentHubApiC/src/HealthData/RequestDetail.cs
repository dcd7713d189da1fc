/*
 * Pairs a request id with an optional health data action.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.HealthData;

public sealed class RequestDetail
{
    public string RequestId { get; set; }

    public HealthDataAction? Action { get; set; }
}
