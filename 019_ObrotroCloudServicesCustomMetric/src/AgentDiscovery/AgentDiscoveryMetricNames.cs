/*
 * Defines the single AgentDiscovery metric key and an empty summary map, so no AgentDiscovery key
 * is derived from others.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.CustomMetrics.AgentDiscovery
{
    public class AgentDiscoveryMetricNames : IMetricNames
    {
        public const string AvgNonStreamingResponseDurationMs = "ANSRD";

        public Dictionary<string, string[]> SummaryMetrics { get; set; } = new Dictionary<string, string[]>();
    }
}
