/*
 * Names one process reported in health data.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.HealthData;

public sealed class ProcessDataModel
{
    public string Name { get; set; }
}
