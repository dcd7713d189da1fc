/*
 * Counter store contract: integer counters by key, read one at a time, serialized to one log line,
 * and cleared.
 */
namespace Obrotro.CloudServices.CustomMetrics
{
    public interface IMetricStore
    {
        void Reset();
        string ToLogLine();
        void IncrementMetric(string metric, int byAmount = 1);
        int GetMetricValue(string metric);
        bool IsEmpty();
    }
}
