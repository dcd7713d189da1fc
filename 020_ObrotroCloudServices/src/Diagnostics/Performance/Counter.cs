/*
 * Collects samples of type T in a concurrent bag and turns them into named aggregation series.
 * Each Aggregate call runs AggregationFunction over a snapshot of the samples, stores the result
 * as CurrentValue and appends it, with a UTC tick timestamp, to the series for that id.
 * Aggregation and clearing share one lock, while adding samples relies only on the concurrent bag.
 * Callers decide when samples are cleared, so the same samples can feed several series.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Diagnostics.Performance
{
    public sealed class Counter<T> : ICounter, IExtendedCounter<T>
    {
        #region Fields

        /// <summary>
        /// Monitor locks are reentrant, so Aggregate() can call Aggregate(string) and ClearSamples
        /// while already holding this lock.
        /// </summary>
        private readonly object _lock = new object();

        private ConcurrentBag<T> _samples;

        /// <summary>
        /// Maps an aggregation id to the results computed under it; a series is created by the
        /// first Aggregate(id) and only grows until removed.
        /// </summary>
        internal ConcurrentDictionary<string, ConcurrentBag<Aggregation<T>>> InternalAggregations;

        #endregion



        #region Properties

        public string Id { get; }

        public T DegradedThreshold { get; }

        public T OptimalThreshold { get; }

        public bool IsLowestOptimal { get; }

        public T CurrentValue { get; private set; }

        public T LastValue { get; private set; }
 
        /// <summary>
        /// Each read copies the bag into a new list, so later samples do not change a result
        /// already returned.
        /// </summary>
        public IReadOnlyCollection<T> Samples => GetReadOnlySamples();

        /// <summary>
        /// Each read builds new dictionaries and lists, but the Aggregation objects inside are the
        /// same instances the counter holds.
        /// </summary>
        public IReadOnlyDictionary<string, IReadOnlyCollection<Aggregation<T>>> Aggregations => new ReadOnlyDictionary<string, IReadOnlyCollection<Aggregation<T>>>
        (
            InternalAggregations.ToDictionary
            (
                kvp => kvp.Key,
                kvp => (IReadOnlyCollection<Aggregation<T>>) new ReadOnlyCollection<Aggregation<T>>
                (
                    kvp.Value.ToList()
                )
            )
        );

        public long LastAggregated { get; private set; }

        public Func<IList<T>, T> AggregationFunction { get; }

        public Func<Task<T>> SamplingFunction { get; }

        #endregion



        #region Constructors

        /// <summary>
        /// Uses default(T) thresholds and IsLowestOptimal false.
        /// </summary>
        public Counter(string id, Func<IList<T>, T> aggregationFunction, Func<Task<T>> samplingFunction = null)
            : this(id, default(T), default(T), aggregationFunction, false, samplingFunction) { }

        public Counter
        (
            string id,
            T degradedThreshold,
            T optimalThreshold,
            Func<IList<T>, T> aggregationFunction,
            bool isLowestOptimal = false,
            Func<Task<T>> samplingFunction = null)
        {
            Id                  = id;
            DegradedThreshold   = degradedThreshold;
            OptimalThreshold    = optimalThreshold;
            IsLowestOptimal     = isLowestOptimal;
            AggregationFunction = aggregationFunction;
            SamplingFunction    = samplingFunction;
            CurrentValue        = default(T);

            _samples            = new ConcurrentBag<T>();
            InternalAggregations = new ConcurrentDictionary<string, ConcurrentBag<Aggregation<T>>>();
            LastAggregated      = DateTime.UtcNow.Ticks;
        }

        #endregion



        #region Implementation of ICounter

        public void AddSample(object sample)
        {
            // A value not of type T, including null, is rejected before LastValue or the bag
            // change.
            if (!(sample is T casted))
                throw new ArgumentOutOfRangeException(nameof(sample));
            LastValue = casted;
            _samples.Add(casted);
        }

        public void AddSamples(IList<object> samples)
        {
            // Casts each item directly, so a wrong-typed item fails at the cast rather than at
            // AddSample's check, and earlier items stay added.
            foreach (var sample in samples)
                AddSample((T) sample);
        }

        public async Task AddSampleFromSamplingAsync()
        {
            // Requires a SamplingFunction from the constructor; the result then goes through
            // AddSample like any other sample.
            var sample = await SamplingFunction.Invoke().ConfigureAwait(false);
            AddSample(sample);
        }

        public void ClearSamples()
        {
            lock (_lock)
            {
                _samples = new ConcurrentBag<T>();
            }
        }

        public int Aggregate(bool clearSamples = false)
        {
            var count = 0;
            lock (_lock)
            {
                // Read before aggregating, so the count returned is the number of samples present
                // when aggregation began.
                count = _samples.Count;
                // The inner calls pass no clearSamples, so every existing series is computed over
                // the same samples before the optional clear. With no ids, nothing is computed,
                // but LastAggregated still moves.
                foreach (var aggregateId in InternalAggregations.Keys)
                    Aggregate(aggregateId);
                if (clearSamples) ClearSamples();
                SetLastAggregated();
            }
            return count;
        }

        public int Aggregate(string aggregateId, bool clearSamples = false)
        {
            if (string.IsNullOrWhiteSpace(aggregateId)) throw new ArgumentNullException(nameof(aggregateId));
            int count;
            lock (_lock)
            {
                // An unknown id starts a new empty series, so Aggregate(id) also registers the id.
                if (!InternalAggregations.ContainsKey(aggregateId))
                    InternalAggregations.TryAdd(aggregateId, new ConcurrentBag<Aggregation<T>>());
                // Example: samples {2, 4, 9} and a max function give CurrentValue 9, appended as
                // one Aggregation. CurrentValue ends as whichever series ran last.
                CurrentValue = AggregationFunction.Invoke(_samples.ToList());
                InternalAggregations[aggregateId].Add(new Aggregation<T>
                {
                    Value      = CurrentValue,
                    Timestamp  = DateTime.UtcNow.Ticks
                });
                count = _samples.Count;
                if (clearSamples) ClearSamples();
                SetLastAggregated();
            }
            return count;
        }

        public void RemoveAggregation(string aggregateId)
        {
            if (string.IsNullOrWhiteSpace(aggregateId))
                throw new ArgumentNullException(nameof(aggregateId));
            InternalAggregations.TryRemove(aggregateId, out _);
        }

        public void RemoveAggregations(IList<string> aggregatesIds)
        {
            if (aggregatesIds == null) throw new ArgumentNullException(nameof(aggregatesIds));
            // Every id is checked before any is removed, so one blank entry aborts the call with
            // nothing removed.
            if (aggregatesIds.Any(string.IsNullOrWhiteSpace)) throw new ArgumentNullException(nameof(aggregatesIds));
            foreach (var id in aggregatesIds)
                InternalAggregations.TryRemove(id, out _);
        }

        public void ClearAggregations()
        {
            lock (_lock)
            {
                InternalAggregations = new ConcurrentDictionary<string, ConcurrentBag<Aggregation<T>>>();
            }
        }

        #endregion



        #region Private Methods

        private void SetLastAggregated()
        {
            LastAggregated = DateTime.UtcNow.Ticks;
        }

        private ReadOnlyCollection<T> GetReadOnlySamples()
        {
            return new ReadOnlyCollection<T>(_samples.ToList());
        }

        #endregion
    }
}
