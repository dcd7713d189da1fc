using Newtonsoft.Json;

namespace Obrotro.CloudServices.CustomMetrics.AdAgent
{
    public class AdAgentMetricStore : MetricStore
    {
        private static readonly AdAgentMetricNames AdAgentMetricNames = new AdAgentMetricNames();
        /// <summary>
        /// Reading the counter on its own never fails here because this store has no summary
        /// metrics.
        /// </summary>
        public override string ToLogLine()
        {
            var metrics = new AdAgentMetrics
            {
                AvgNonStreamingResponseDurationMs = GetMetricValue(AdAgentMetricNames.AvgNonStreamingResponseDurationMs)
            };
            return JsonConvert.SerializeObject(metrics);
        }

        /// <summary>
        /// Aggregate runs first; the counter is set to the average, so a later call in the same
        /// interval replaces it rather than adding to it.
        /// </summary>
        public override void Add(MessageStatistics messageStatistics)
        {
            messageStatistics.Aggregate();
            IncrementMetric(
                AdAgentMetricNames.AvgNonStreamingResponseDurationMs,
                messageStatistics.GetAvgNonStreamingResponseDuration() - GetMetricValue(AdAgentMetricNames.AvgNonStreamingResponseDurationMs)
            );
        }

        /// <summary>
        /// Lazy and not locked: two first reads of Instance at once can each build a store, so
        /// increments can be lost.
        /// </summary>
        public static AdAgentMetricStore Instance => _instance ??= new AdAgentMetricStore();
        private static AdAgentMetricStore _instance { get; set; }

        private AdAgentMetricStore() : base(AdAgentMetricNames)
        {
        }
    }
}
