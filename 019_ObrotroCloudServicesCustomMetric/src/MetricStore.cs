/*
 * Keeps integer counters per key in a concurrent dictionary and answers reads of summary keys by
 * summing their children recursively, using the names object each subclass passes in. Only leaf
 * keys are ever stored, and Reset clears them all.
 */
using System.Collections.Concurrent;
using System.Linq;
using System.Threading;

namespace Obrotro.CloudServices.CustomMetrics
{
    public abstract class MetricStore : IMetricStore
    {
        private readonly IMetricNames _mbMetricNames;
        private readonly ConcurrentDictionary<string, int> _metrics;

        public abstract string ToLogLine();
        public abstract void Add(MessageStatistics messageStatistics);

        protected MetricStore(IMetricNames mbMetricNames)
        {
            _mbMetricNames = mbMetricNames;
            _metrics = new ConcurrentDictionary<string, int>();
        }

        /// <summary>
        /// Throws for summary keys, since their values are always computed. Otherwise an absent key
        /// starts at byAmount and an existing one gains it: incrementing by 1 and then by 4 gives
        /// 5, and negative amounts subtract.
        /// </summary>
        public void IncrementMetric(string metric, int byAmount = 1)
        {
            if (_mbMetricNames.SummaryMetrics.ContainsKey(metric))
            {
                throw new MetricStoreException("Not allowed to increment a summary metric");
            }

            _metrics.AddOrUpdate(metric,
                _ => byAmount,
                (_, i) => Interlocked.Add(ref i, byAmount));
        }

        public void Reset()
        {
            _metrics.Clear();
        }

        /// <summary>
        /// This function returns metric value with the provided name. Summary metric values are calculated using child metrics
        /// </summary>
        /// <param name="metric"></param>
        /// <returns></returns>
        public int GetMetricValue(string metric)
        {
            // A leaf key with no stored counter reads as 0.
            if (!_mbMetricNames.SummaryMetrics.ContainsKey(metric))
            {
                return _metrics.TryGetValue(metric, out var i) ? i : 0;
            }

            if (_mbMetricNames.SummaryMetrics.TryGetValue(metric, out var dependents))
            {
                return dependents.Sum(GetMetricValue);
            }

            throw new MetricStoreException($"Could not find list of dependant child metrics for metric '{metric}'");
        }

        /// <summary>
        /// True only when nothing is stored; a counter stored as 0 still makes it false.
        /// </summary>
        public bool IsEmpty()
        {
            return !_metrics.Any();
        }
    }
}
