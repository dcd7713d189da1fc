/*
 * Describes one metric from a provider: identifier, type and subtype, an alert flag, the latest
 * live point, a sampled average and a maximum value.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.HealthData;

public sealed class MetricDataModel
{
    public bool Alert { get; set; }
    
    public string ProviderName { get; set; }
    
    public string ProviderVersion { get; set; }
    
    public string Identifier { get; set; }
    
    public string Type { get; set; }
    
    public string SubType { get; set; }

    public LiveDataPointModel LiveData { get; set; }

    public SampledAverageDataPointModel SampledAverageData { get; set; }

    public float MaxValue { get; set; }
}
