/*
 * Average-duration keys whose values match the keys the provider names classes use.
 */
namespace Obrotro.CloudServices.CustomMetrics
{
    public static class SharedMetricNames
    {
        public const string AvgNonStreamingResponseDurationMs = "ANSRD";
        public const string AvgStreamingResponseDurationMs = "ASRD";
    }
}
