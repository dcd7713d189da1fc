/*
 * Builds health data records, each pairing a live value stamped at the given timestamp with a
 * sampled value whose window is set to the hour ending at that timestamp. The counter path takes a
 * named performance counter and reads its current value. It then asks the counter to aggregate
 * under the same name, takes the first aggregation value, and clears the counter's aggregations
 * before building the record. The memory path fills both values from the process's private memory
 * in megabytes.
 */
using System;
using System.Linq;
using Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.MemoryHelper;
using Obrotro.CloudServices.AgentFoundation.OnPremiseContracts.HealthData;
using Obrotro.CloudServices.Diagnostics.Performance;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.Diagnostics
{
    public static class MetricsGenerator
    {
        public static HealthDataResultModel GetMetricDataFromCounter<T>(IProviderIdentity provider, string metricIdentifier, CounterType counterType,
            DateTime timestamp, bool alert) where T : struct, IConvertible
        {
            // The member's name, for example "CallsPerMinute5", becomes the counter key.
            var counterTypeAsStr = counterType.ToString();
            return GetMetricDataFromCounter<T>(provider, metricIdentifier, counterTypeAsStr, timestamp, alert);
        }

        public static HealthDataResultModel GetMetricDataFromCounter<T>(IProviderIdentity provider, string metricIdentifier, string counterTypeAsStr, DateTime timestamp,
            bool alert) where T : struct, IConvertible
        {
            var counter = PerformanceContext.Instance.GetCounter(counterTypeAsStr);
            // If the counter is not an IExtendedCounter<T> for this T, the cast yields null and
            // both values fall back to default(T), which is zero for numeric types.
            var extendedCounter = counter as IExtendedCounter<T>;
            var liveData = extendedCounter?.CurrentValue ?? default(T);
            counter.Aggregate(counterTypeAsStr, true);
            // Only the first aggregation stored under this name is used; an empty list gives null,
            // and so default(T).
            var aggregationValue = extendedCounter?.Aggregations[counterTypeAsStr].FirstOrDefault()?.Value;
            var aggregatedData = aggregationValue ?? default(T);
            counter.ClearAggregations();
            
            // Convert.ToSingle is usable because T must be IConvertible; the average window is one
            // hour for every counter type, so CallsPerMinute5 is labelled with an hour too.
            var healthData = new HealthDataResultModel
            {
                Alert = alert,
                Provider = provider.Name,
                Version = provider.Version,
                Identifier = metricIdentifier,
                LiveData = new LiveDataPoint
                {
                    TimeStamp = timestamp,
                    Value = Convert.ToSingle(liveData)
                },
                SampledAverageData = new SampledAverageDataPoint
                {
                    StartTimeStamp = timestamp - TimeSpan.FromHours(1),
                    EndTimeStamp = timestamp,
                    Value = Convert.ToSingle(aggregatedData)
                }
            };

            return healthData;
        }

        /// <summary>
        /// Both values are separate reads of the current private memory in megabytes, so the
        /// sampled value is a second snapshot, not an hourly mean; Identifier defaults to "memory".
        /// </summary>
        public static HealthDataResultModel GetMetricDataForMemory(IProviderIdentity provider, DateTime timestamp, bool alert, string metricIdentifier = "memory")
        {
            var healthData = new HealthDataResultModel
            {
                Alert = alert,
                Provider = provider.Name,
                Version = provider.Version,
                Identifier = metricIdentifier,
                LiveData = new LiveDataPoint
                {
                    TimeStamp = timestamp,
                    Value = MemoryHelper.MemoryHelper.MemoryUsedByProcess()
                },
                SampledAverageData = new SampledAverageDataPoint
                {
                    StartTimeStamp = timestamp - TimeSpan.FromHours(1),
                    EndTimeStamp = timestamp,
                    Value = MemoryHelper.MemoryHelper.MemoryUsedByProcess()
                }
            };
            return healthData;
        }
    }
}
