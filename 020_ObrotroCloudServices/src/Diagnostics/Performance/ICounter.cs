/*
 * Contract for an identified counter that collects untyped samples, directly or through
 * asynchronous sampling, and aggregates them, optionally under a named id and optionally clearing
 * samples afterwards.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Diagnostics.Performance
{
    public interface ICounter
    {
        string Id { get; }

        void AddSample(object sample);
        void AddSamples(IList<object> samples);
        Task AddSampleFromSamplingAsync();
        void ClearSamples();

        int Aggregate(bool clearSamples = false);
        int Aggregate(string aggregateId, bool clearSamples = false);
        void RemoveAggregation(string aggregateId);
        void RemoveAggregations(IList<string> aggregatesIds);
        void ClearAggregations();
    }
}
