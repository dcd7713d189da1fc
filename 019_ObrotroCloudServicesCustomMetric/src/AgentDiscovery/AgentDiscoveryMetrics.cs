/*
 * Shapes the AgentDiscovery JSON log line: a fixed Provider field first, then the average
 * non-streaming response duration under its short key.
 */
using Newtonsoft.Json;

namespace Obrotro.CloudServices.CustomMetrics.AgentDiscovery
{
    public class AgentDiscoveryMetrics
    {
        [JsonProperty(PropertyName = "Provider", Order = 1)]
        public string Provider { get; } = "AgentDiscovery";
        
        [JsonProperty(PropertyName = AgentDiscoveryMetricNames.AvgNonStreamingResponseDurationMs, Order = 2)]
        public int AvgNonStreamingResponseDurationMs { get; set; }
    }
}
