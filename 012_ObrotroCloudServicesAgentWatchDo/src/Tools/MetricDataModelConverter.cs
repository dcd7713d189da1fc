/*
 * Turns a local MetricData into the AgentHub MetricDataModel, copying its fields and rebuilding
 * the nested live and sampled-average points as AgentHub point types.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData;
using HealthData = Obrotro.CloudServices.AgentHub.ApiClient.HealthData;

namespace Obrotro.CloudServices.AgentWatchDog.Tools
{
    public static class MetricDataModelConverter
    {
        public static HealthData.MetricDataModel ToAgentHubMetricDataModel(this MetricData metricData)
        {
            // A null input gives a null result instead of an exception, so callers can map values
            // without checking for null first.
            if (metricData == null)
            {
                return null;
            }
            
            // Alert is always set to false. Each nested point is copied field by field only when
            // it is present, so a missing point stays null in the AgentHub model.
            return new HealthData.MetricDataModel
            {
                ProviderName = metricData.Provider,
                Alert = false,
                LiveData = metricData.LiveData != null 
                    ? new HealthData.LiveDataPointModel 
                        { TimeStamp = metricData.LiveData.TimeStamp, Value = metricData.LiveData.Value } 
                    : null,
                MaxValue = metricData.MaxValue,
                SampledAverageData = metricData.SampledAverageData != null 
                    ? new HealthData.SampledAverageDataPointModel 
                        { EndTimeStamp = metricData.SampledAverageData.EndTimeStamp, 
                            StartTimeStamp = metricData.SampledAverageData.StartTimeStamp, 
                            Value = metricData.SampledAverageData.Value } 
                    : null,
                SubType = metricData.SubType,
                Type = metricData.Type,
                Identifier = metricData.Identifier
            };
        }
    }
}
