/*
 * Contract for a registry of ICounter instances addressed by string id. Counters are added,
 * fetched and removed, and their samples added or cleared, by id. Aggregation and clearing each
 * come in three scopes: one counter, a list of counter ids, or every counter. Aggregation can be
 * tagged with an aggregate id and can also clear samples, and aggregations can be cleared by
 * aggregation id or wholesale.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Diagnostics.Performance
{
    public interface IPerformanceContext
    {
        void AddCounter(ICounter counter);
        ICounter GetCounter(string counterId);
        void RemoveCounter(string counterId);
        void RemoveCounters(IList<string> countersIds);
        void ClearCounters();

        void AddSample(string counterId, object sample);
        void AddSamples(string counterId, IList<object> samples);
        void ClearSamples(string counterId);
        void ClearSamples(IList<string> countersIds);
        void ClearSamples();

        void AggregateCounter(string counterId, bool clearSamples = false);
        void AggregateCounter(string counterId, string aggregateId, bool clearSamples = false);
        void AggregateCounters(bool clearSamples = false);
        void AggregateCounters(string aggregateId, bool clearSamples = false);
        void AggregateCounters(IList<string> countersIds, bool clearSamples = false);
        void AggregateCounters(IList<string> countersIds, string aggregateId, bool clearSamples = false);

        void ClearAggregations(string counterId, IList<string> aggregationsIds);
        void ClearAggregations(IList<string> countersIds, IList<string> aggregationsIds);
        void ClearAggregations(IList<string> aggregationsIds);
        void ClearAllAggregations(string counterId);
        void ClearAllAggregations(IList<string> countersIds);
        void ClearAllAggregations();
    }
}
