/*
 * Supplies a map from each summary metric key to the child keys summed to produce it.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.CustomMetrics
{
    public interface IMetricNames
    {
        Dictionary<string, string[]> SummaryMetrics { get; set; }
    }
}
