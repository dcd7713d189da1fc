/*
 * Defines the single WebRelayAgent metric key and an empty summary map, so no WebRelayAgent key is
 * derived from others.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.CustomMetrics.WebRelayAgent
{
    public class WebRelayAgentMetricNames : IMetricNames
    {
        public const string AvgStreamingResponseDurationMs = "ASRD";

        public Dictionary<string, string[]> SummaryMetrics { get; set; } = new Dictionary<string, string[]>();
    }
}
