/*
 * Shapes the WebRelayAgent JSON log line: a fixed Provider field first, then the average streaming
 * response duration under its short key.
 */
using Newtonsoft.Json;

namespace Obrotro.CloudServices.CustomMetrics.WebRelayAgent
{
    public class WebRelayAgentMetrics
    {
        [JsonProperty(PropertyName = "Provider", Order = 1)]
        public string Provider { get; } = "WebRelayAgent";
        
        [JsonProperty(PropertyName = WebRelayAgentMetricNames.AvgStreamingResponseDurationMs, Order = 2)]
        public int AvgStreamingResponseDurationMs { get; set; }
    }
}
