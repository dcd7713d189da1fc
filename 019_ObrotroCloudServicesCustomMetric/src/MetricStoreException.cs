/*
 * Signals misuse of metric keys, such as incrementing a summary metric.
 */
using System;

namespace Obrotro.CloudServices.CustomMetrics
{
    public class MetricStoreException: Exception
    {
        public MetricStoreException(string message) : base(message) {}
    }
}
