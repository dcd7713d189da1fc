/*
 * Wraps another counter and batches incoming samples in its own buffer. Once the buffer is older
 * than the TTL, the next access collapses it into one value with the buffer aggregation function
 * and hands that value to the wrapped counter as a single sample. The check runs lazily when
 * samples are added, on aggregation and on reads of CurrentValue, LastValue and Samples, so
 * nothing is flushed without such a call. Thresholds, functions and aggregation history come
 * straight from the wrapped counter, which must also implement IExtendedCounter<T>.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Diagnostics.Performance
{
    public sealed class TimedCounter<T> : ICounter, IExtendedCounter<T>
    {
        #region Fields

        private readonly object _lock = new object();

        private readonly TimeSpan _bufferTtl;

        private readonly Func<IList<T>, T> _bufferAggregationFunction;

        private readonly ICounter _component;

        /// <summary>
        /// UTC ticks of the last flush; the TTL window is measured from this point.
        /// </summary>
        internal long BufferLastReset;

        internal ConcurrentBag<T> SamplesBuffer;

        #endregion



        #region Properties

        public string Id => _component.Id;

        public T DegradedThreshold => ExtendedComponent.DegradedThreshold;

        public T OptimalThreshold => ExtendedComponent.OptimalThreshold;

        public bool IsLowestOptimal => ExtendedComponent.IsLowestOptimal;

        public T CurrentValue
        {
            get
            {
                TtlCheck(Now());
                return ExtendedComponent.CurrentValue;
            }
        }

        public T LastValue
        {
            get
            {
                TtlCheck(Now());
                return ExtendedComponent.LastValue;
            }
        }

        public IReadOnlyCollection<T> Samples
        {
            get
            {
                TtlCheck(Now());
                return ExtendedComponent.Samples;
            }
        }

        public IReadOnlyDictionary<string, IReadOnlyCollection<Aggregation<T>>> Aggregations => ExtendedComponent.Aggregations;

        public long LastAggregated => ExtendedComponent.LastAggregated;

        public Func<IList<T>, T> AggregationFunction => ExtendedComponent.AggregationFunction;

        public Func<Task<T>> SamplingFunction => ExtendedComponent.SamplingFunction;

        #endregion



        #region Constructors

        public TimedCounter(ICounter component, TimeSpan bufferTtl, Func<IList<T>, T> bufferAggregationFunction)
        {
            if (component == null) throw new ArgumentNullException(nameof(component));
            // The properties cast the component to IExtendedCounter<T>, so this check stops them
            // from failing later.
            if (!(component is IExtendedCounter<T>)) throw new ArgumentOutOfRangeException(nameof(component));

            _component                  = component;
            _bufferAggregationFunction  = bufferAggregationFunction ?? throw new ArgumentNullException(nameof(bufferAggregationFunction));
            _bufferTtl                  = bufferTtl;
            BufferLastReset             = Now();
            SamplesBuffer               = new ConcurrentBag<T>();
        }

        #endregion



        #region Implementation of ICounter

        public void AddSample(object sample)
        {
            TtlCheck(Now());
            if (!(sample is T casted))
                throw new ArgumentOutOfRangeException(nameof(sample));
            SamplesBuffer.Add(casted);
        }

        public void AddSamples(IList<object> samples)
        {
            TtlCheck(Now());
            // Every item is checked before any is added, so a wrong-typed item leaves the buffer
            // unchanged.
            if (!samples.All(value => value is T))
                throw new ArgumentOutOfRangeException(nameof(samples));
            foreach (var sample in samples)
                SamplesBuffer.Add((T) sample);
        }

        public async Task AddSampleFromSamplingAsync()
        {
            TtlCheck(Now());
            // Uses the wrapped counter's SamplingFunction, but the result is buffered here instead
            // of passed on directly.
            var sample = await SamplingFunction.Invoke().ConfigureAwait(false);
            SamplesBuffer.Add(sample);
        }

        public void ClearSamples()
        {
           // Clears only the wrapped counter's samples; values still in SamplesBuffer stay and are
           // flushed at the next expiry.
           _component.ClearSamples();
        }

        public int Aggregate(bool clearSamples = false)
        {
            // Flushing first lets an expired buffer add its value before the wrapped counter
            // aggregates.
            TtlCheck(Now());
            return _component.Aggregate(clearSamples);
        }

        public int Aggregate(string aggregateId, bool clearSamples = false)
        {
            TtlCheck(Now());
            return _component.Aggregate(aggregateId, clearSamples);
        }

        public void RemoveAggregation(string aggregateId)
        {
            _component.RemoveAggregation(aggregateId);
        }

        public void RemoveAggregations(IList<string> aggregatesIds)
        {
            _component.RemoveAggregations(aggregatesIds);
        }

        public void ClearAggregations()
        {
            _component.ClearAggregations();
        }

        #endregion



        #region Private Methods

        private bool TtlExpired(long now)
        {
            // The comparison is strictly greater: with a 10 s TTL, a call exactly 10 s after the
            // reset does not flush.
            return now - BufferLastReset > _bufferTtl.Ticks;
        }

        private void TtlCheck(long now)
        {
            if (!TtlExpired(now)) return;
            T average;
            lock (_lock)
            {
                // Example: with a 5 s TTL, a buffer {20, 40} and an averaging function, a check at
                // 6 s passes 30 to the wrapped counter as one sample. An empty buffer still calls
                // the function, with an empty list.
                average           = _bufferAggregationFunction.Invoke(SamplesBuffer.ToList());
                SamplesBuffer     = new ConcurrentBag<T>();
                BufferLastReset   = now;
            }
            // The wrapped counter is called outside the lock, after the new buffer and reset time
            // are already in place.
            _component.AddSample(average);
        }

        private static long Now()
        {
            return DateTime.UtcNow.Ticks;
        }

        private IExtendedCounter<T> ExtendedComponent => (IExtendedCounter<T>) _component;

        #endregion
    }
}
