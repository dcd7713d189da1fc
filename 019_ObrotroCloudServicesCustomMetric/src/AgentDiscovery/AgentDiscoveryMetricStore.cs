using Newtonsoft.Json;

namespace Obrotro.CloudServices.CustomMetrics.AgentDiscovery
{
    public class AgentDiscoveryMetricStore : MetricStore
    {
        private static readonly AgentDiscoveryMetricNames AgentDiscoveryMetricNames = new AgentDiscoveryMetricNames();
        /// <summary>
        /// Reading the counter on its own never fails here because this store has no summary
        /// metrics.
        /// </summary>
        public override string ToLogLine()
        {
            var metrics = new AgentDiscoveryMetrics
            {
                AvgNonStreamingResponseDurationMs = GetMetricValue(AgentDiscoveryMetricNames.AvgNonStreamingResponseDurationMs)
            };
            return JsonConvert.SerializeObject(metrics);
        }

        /// <summary>
        /// Aggregate runs first so the average reflects the collected samples; the counter is set to
        /// that average, so a later call in the same interval replaces it rather than adding to it.
        /// </summary>
        public override void Add(MessageStatistics messageStatistics)
        {
            messageStatistics.Aggregate();
            IncrementMetric(
                AgentDiscoveryMetricNames.AvgNonStreamingResponseDurationMs,
                messageStatistics.GetAvgNonStreamingResponseDuration() - GetMetricValue(AgentDiscoveryMetricNames.AvgNonStreamingResponseDurationMs)
            );
        }

        /// <summary>
        /// Lazy and not locked: two first reads of Instance at once can each build a store, and
        /// increments made through the one that is dropped are lost.
        /// </summary>
        public static AgentDiscoveryMetricStore Instance => _instance ??= new AgentDiscoveryMetricStore();
        private static AgentDiscoveryMetricStore _instance { get; set; }

        private AgentDiscoveryMetricStore(): base(AgentDiscoveryMetricNames){}
    }
}
