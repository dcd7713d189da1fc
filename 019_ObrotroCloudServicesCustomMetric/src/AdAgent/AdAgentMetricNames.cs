/*
 * Defines the single AdAgent metric key and an empty summary map, so no AdAgent key is derived
 * from others.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.CustomMetrics.AdAgent
{
    public class AdAgentMetricNames : IMetricNames
    {
        public const string AvgNonStreamingResponseDurationMs = "ANSRD";

        public Dictionary<string, string[]> SummaryMetrics { get; set; } = new Dictionary<string, string[]>();
    }
}
