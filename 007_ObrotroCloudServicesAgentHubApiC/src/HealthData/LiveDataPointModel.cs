/*
 * One timestamped float sample of a metric.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.HealthData;

using System;

public sealed class LiveDataPointModel
{
    public DateTime TimeStamp { get; set; }
    
    public float Value { get; set; }
}
