/*
 * An average float value over the interval between its start and end timestamps.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.HealthData;

using System;

public sealed class SampledAverageDataPointModel
{
    public DateTime StartTimeStamp { get; set; }
    
    public DateTime EndTimeStamp { get; set; }
    
    public float Value { get; set; }
}
