/*
 * Typed counter state: thresholds, current and last values, samples and aggregations grouped by
 * id, plus sampling and aggregation delegates; the Average and SafeAverage overloads fit the
 * aggregation delegate's shape.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Diagnostics.Performance
{
    public interface IExtendedCounter<T>
    {
        T DegradedThreshold { get; }
        T OptimalThreshold { get; }
        bool IsLowestOptimal { get; }

        T CurrentValue { get; }
        T LastValue { get; }

        IReadOnlyCollection<T> Samples { get; }
        IReadOnlyDictionary<string, IReadOnlyCollection<Aggregation<T>>> Aggregations { get; }
        long LastAggregated { get; }

        Func<IList<T>, T> AggregationFunction { get; }
        Func<Task<T>> SamplingFunction { get; }
    }
}
