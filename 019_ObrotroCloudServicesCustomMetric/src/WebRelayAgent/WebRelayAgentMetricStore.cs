using Newtonsoft.Json;

namespace Obrotro.CloudServices.CustomMetrics.WebRelayAgent
{
    public class WebRelayAgentMetricStore : MetricStore
    {
        private static readonly WebRelayAgentMetricNames WebRelayAgentMetricNames = new WebRelayAgentMetricNames();
        /// <summary>
        /// Reading the counter on its own never fails here because this store has no summary
        /// metrics.
        /// </summary>
        public override string ToLogLine()
        {
            var metrics = new WebRelayAgentMetrics
            {
                AvgStreamingResponseDurationMs = GetMetricValue(WebRelayAgentMetricNames.AvgStreamingResponseDurationMs)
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
                WebRelayAgentMetricNames.AvgStreamingResponseDurationMs,
                messageStatistics.GetAvgStreamingResponseDuration() - GetMetricValue(WebRelayAgentMetricNames.AvgStreamingResponseDurationMs)
            );
        }

        /// <summary>
        /// Lazy and not locked: two threads reading Instance first at the same time can each build
        /// a store, and increments made through the one that is dropped are lost.
        /// </summary>
        public static WebRelayAgentMetricStore Instance => _instance ??= new WebRelayAgentMetricStore();
        private static WebRelayAgentMetricStore _instance { get; set; }

        private WebRelayAgentMetricStore(): base(WebRelayAgentMetricNames)
        {
        }
    }
}
