/*
 * Shapes the AdAgent JSON log line: a fixed Provider field first, then the average non-streaming
 * response duration under its short key.
 */
using Newtonsoft.Json;

namespace Obrotro.CloudServices.CustomMetrics.AdAgent
{
    public class AdAgentMetrics
    {
        [JsonProperty(PropertyName = "Provider", Order = 1)]
        public string Provider { get; } = "AdAgent";
        
        [JsonProperty(PropertyName = AdAgentMetricNames.AvgNonStreamingResponseDurationMs, Order = 2)]
        public int AvgNonStreamingResponseDurationMs { get; set; }
    }
}
