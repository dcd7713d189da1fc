/*
 * Keeps a process-wide registry of counters keyed by counter id and routes each operation to the
 * matching ICounter: one id, a list of ids, or every registered counter. Entries are stored as
 * object and type-tested for ICounter on each use, so a missing id and a wrong-typed entry throw
 * the same ArgumentOutOfRangeException. List and all-counter operations work through the counters
 * one at a time and stop at the first failure, leaving earlier counters already changed. The
 * single instance is reached through Instance; the private constructor allows no other.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Obrotro.CloudServices.Diagnostics.Performance
{
    public sealed class PerformanceContext : IPerformanceContext
    {
        #region Fields

        /// <summary>
        /// Only AddCounter's replace path and ClearCounters take this lock; every other member
        /// works on the concurrent dictionary without it.
        /// </summary>
        private readonly object _lock = new object();

        internal const string CounterTypeMismatchErrorMessage = "Error: type mismatch, Counter's is expected type is ICounter";

        /// <summary>
        /// PublicationOnly lets racing threads each build an instance, but only one of them is
        /// stored and returned to every caller.
        /// </summary>
        private static readonly Lazy<PerformanceContext> LazyInstance = new Lazy<PerformanceContext>
        (
            () => new PerformanceContext(),
            LazyThreadSafetyMode.PublicationOnly
        );

        /// <summary>
        /// Values are typed object, so each member re-checks for ICounter. The private setter lets
        /// ClearCounters swap in a new dictionary.
        /// </summary>
        internal ConcurrentDictionary<string, object> Counters { get; private set; }

        #endregion



        #region Constructors

        private PerformanceContext()
        {
            Counters = new ConcurrentDictionary<string, object>();
        }

        #endregion



        #region Implementation of IPerformanceContext

        public void AddCounter(ICounter counter)
        {
            if (counter == null) throw new ArgumentNullException(nameof(counter));
            if (string.IsNullOrWhiteSpace(counter.Id)) throw new ArgumentNullException(nameof(counter));
            // When the id is taken, the entry is replaced under the lock by comparing it against
            // the value just read, so the last counter added with an id wins.
            if (!Counters.TryAdd(counter.Id, counter))
            {
                lock (_lock)
                {
                    Counters.TryGetValue(counter.Id, out var currentInstance);
                    Counters.TryUpdate(counter.Id, counter, currentInstance as ICounter);
                }
            }
        }

        /// <summary>
        /// Returns null for an unknown id; a null id throws ArgumentNullException from the
        /// dictionary lookup.
        /// </summary>
        public ICounter GetCounter(string counterId)
        {
            Counters.TryGetValue(counterId, out var counter);
            return counter as ICounter;
        }

        public void RemoveCounter(string counterId)
        {
            if (string.IsNullOrWhiteSpace(counterId)) throw new ArgumentNullException(nameof(counterId));
            Counters.TryRemove(counterId, out _);
        }

        public void RemoveCounters(IList<string> countersIds)
        {
            if (countersIds == null) throw new ArgumentNullException(nameof(countersIds));
            // Only null ids are rejected up front; blank ids simply match nothing.
            if (countersIds.Any(id => id == null)) throw new ArgumentNullException(nameof(countersIds));
            foreach (var id in countersIds)
                Counters.TryRemove(id, out _);
        }

        public void ClearCounters()
        {
            lock (_lock)
            {
                // Replacing the dictionary leaves counters referenced elsewhere intact but no
                // longer registered.
                Counters = new ConcurrentDictionary<string, object>();
            }
        }

        #endregion



        #region Implementation of IPerformanceComponent

        /// <summary>
        /// Checking the sample's type is left to the counter, which rejects values that do not
        /// match its T.
        /// </summary>
        public void AddSample(string counterId, object sample)
        {
            if (string.IsNullOrWhiteSpace(counterId)) throw new ArgumentNullException(nameof(counterId));
            Counters.TryGetValue(counterId, out var counter);
            // TryGetValue leaves counter null for an unknown id, so an unregistered id also lands
            // here with the type-mismatch message.
            if (!(counter is ICounter casted)) throw new ArgumentOutOfRangeException(nameof(counterId), CounterTypeMismatchErrorMessage);
            casted.AddSample(sample);
        }

        public void AddSamples(string counterId, IList<object> samples)
        {
            if (string.IsNullOrWhiteSpace(counterId)) throw new ArgumentNullException(nameof(counterId));
            Counters.TryGetValue(counterId, out var counter);
            if (!(counter is ICounter casted)) throw new ArgumentOutOfRangeException(nameof(counterId), CounterTypeMismatchErrorMessage);
            casted.AddSamples(samples);
        }

        public void ClearSamples(string counterId)
        {
            if (string.IsNullOrWhiteSpace(counterId)) throw new ArgumentNullException(nameof(counterId));
            Counters.TryGetValue(counterId, out var counter);
            if (!(counter is ICounter casted)) throw new ArgumentOutOfRangeException(nameof(counterId), CounterTypeMismatchErrorMessage);
            casted.ClearSamples();
        }

        /// <summary>
        /// Ids are looked up in order; an unknown id throws after the counters before it were
        /// already cleared.
        /// </summary>
        public void ClearSamples(IList<string> countersIds)
        {
            if (countersIds == null) throw new ArgumentNullException(nameof(countersIds));
            if (countersIds.Any(c => c == null)) throw new ArgumentNullException(nameof(countersIds));
            foreach (var id in countersIds)
            {
                Counters.TryGetValue(id, out var counter);
                if (!(counter is ICounter casted)) throw new ArgumentOutOfRangeException(nameof(countersIds), CounterTypeMismatchErrorMessage);
                casted.ClearSamples();
            }
        }

        public void ClearSamples()
        {
            // Enumerating a ConcurrentDictionary does not throw on concurrent changes, but
            // counters added or removed during the loop may or may not be visited.
            foreach (var counter in Counters.Select(counter => counter.Value))
            {
                if (!(counter is ICounter casted))
                    throw new ArgumentOutOfRangeException(CounterTypeMismatchErrorMessage, innerException: null);
                casted.ClearSamples();
            }
        }

        public void AggregateCounter(string counterId, bool clearSamples = false)
        {
            if (string.IsNullOrWhiteSpace(counterId)) throw new ArgumentNullException(nameof(counterId));
            Counters.TryGetValue(counterId, out var counter);
            if (!(counter is ICounter casted)) throw new ArgumentOutOfRangeException(nameof(counterId), CounterTypeMismatchErrorMessage);
            // Aggregates each aggregation id the counter already has, not one named id.
            casted.Aggregate(clearSamples);
        }

        public void AggregateCounter(string counterId, string aggregateId, bool clearSamples = false)
        {
            if (string.IsNullOrWhiteSpace(counterId)) throw new ArgumentNullException(nameof(counterId));
            if (string.IsNullOrWhiteSpace(aggregateId)) throw new ArgumentNullException(nameof(aggregateId));
            Counters.TryGetValue(counterId, out var counter);
            if (!(counter is ICounter casted)) throw new ArgumentOutOfRangeException(nameof(counterId), CounterTypeMismatchErrorMessage);
            // For a Counter<T>, the aggregation id is created on that counter if it does not exist
            // yet.
            casted.Aggregate(aggregateId, clearSamples);
        }

        /// <summary>
        /// Each counter aggregates its own existing ids; a Counter&lt;T&gt; with none only updates
        /// LastAggregated.
        /// </summary>
        public void AggregateCounters(bool clearSamples = false)
        {
            foreach (var counter in Counters.Select(counter => counter.Value))
            {
                if (!(counter is ICounter casted))
                    throw new ArgumentOutOfRangeException(CounterTypeMismatchErrorMessage, innerException: null);
                casted.Aggregate(clearSamples);
            }
        }

        public void AggregateCounters(string aggregateId, bool clearSamples = false)
        {
            if (string.IsNullOrWhiteSpace(aggregateId)) throw new ArgumentNullException(nameof(aggregateId));
            // Unlike its siblings, this uses a direct cast, so a non-ICounter entry raises
            // InvalidCastException during the loop instead of the mismatch message.
            var counters = Counters.Select(counter => (ICounter) counter.Value);
            foreach (var counter in counters)
            {
                counter.Aggregate(aggregateId, clearSamples);
            }
        }

        public void AggregateCounters(IList<string> countersIds, bool clearSamples = false)
        {
            if (countersIds == null) throw new ArgumentNullException(nameof(countersIds));
            // Ids are not checked beforehand, so a null id throws from the lookup in mid-loop, and
            // blank or unknown ids fail the type check.
            foreach (var id in countersIds)
            {
                Counters.TryGetValue(id, out var counter);
                if (!(counter is ICounter casted)) throw new ArgumentOutOfRangeException(nameof(countersIds), CounterTypeMismatchErrorMessage);
                casted.Aggregate(clearSamples);
            }
        }

        public void AggregateCounters(IList<string> countersIds, string aggregateId, bool clearSamples = false)
        {
            if (countersIds == null) throw new ArgumentNullException(nameof(countersIds));
            if (string.IsNullOrWhiteSpace(aggregateId)) throw new ArgumentNullException(nameof(aggregateId));
            foreach (var id in countersIds)
            {
                Counters.TryGetValue(id, out var counter);
                if (!(counter is ICounter casted)) throw new ArgumentOutOfRangeException(nameof(countersIds), CounterTypeMismatchErrorMessage);
                casted.Aggregate(aggregateId, clearSamples);
            }
        }

        public void ClearAggregations(string counterId, IList<string> aggregationsIds)
        {
            if (string.IsNullOrWhiteSpace(counterId)) throw new ArgumentNullException(nameof(counterId));
            Counters.TryGetValue(counterId, out var counter);
            if (!(counter is ICounter casted)) throw new ArgumentOutOfRangeException(nameof(counterId), CounterTypeMismatchErrorMessage);
            // Passes the list on unchecked; Counter<T> rejects a null list or any blank id before
            // removing anything.
            casted.RemoveAggregations(aggregationsIds);
        }

        public void ClearAggregations(IList<string> countersIds, IList<string> aggregationsIds)
        {
            if (countersIds == null) throw new ArgumentNullException(nameof(countersIds));
            // Only counter ids are checked here; the aggregation id list is checked by each
            // counter as the loop reaches it.
            if (countersIds.Any(string.IsNullOrWhiteSpace)) throw new ArgumentNullException(nameof(countersIds));
            foreach (var id in countersIds)
            {
                Counters.TryGetValue(id, out var counter);
                if (!(counter is ICounter casted)) throw new ArgumentOutOfRangeException(nameof(countersIds), CounterTypeMismatchErrorMessage);
                casted.RemoveAggregations(aggregationsIds);
            }
        }

        /// <summary>
        /// Removes the named series from every registered counter and keeps each counter's other
        /// series.
        /// </summary>
        public void ClearAggregations(IList<string> aggregationsIds)
        {
            foreach (var counter in Counters.Select(counter => counter.Value))
            {
                if (!(counter is ICounter casted))
                    throw new ArgumentOutOfRangeException(CounterTypeMismatchErrorMessage, innerException: null);
                casted.RemoveAggregations(aggregationsIds);
            }
        }

        public void ClearAllAggregations(string counterId)
        {
            if (string.IsNullOrWhiteSpace(counterId)) throw new ArgumentNullException(nameof(counterId));
            Counters.TryGetValue(counterId, out var counter);
            if (!(counter is ICounter casted)) throw new ArgumentOutOfRangeException(nameof(counterId), CounterTypeMismatchErrorMessage);
            // For a Counter<T>, this drops every aggregation series but keeps the samples.
            casted.ClearAggregations();
        }

        public void ClearAllAggregations(IList<string> countersIds)
        {
            if (countersIds == null) throw new ArgumentNullException(nameof(countersIds));
            if (countersIds.Any(string.IsNullOrWhiteSpace)) throw new ArgumentNullException(nameof(countersIds));
            foreach (var id in countersIds)
            {
                Counters.TryGetValue(id, out var counter);
                if (!(counter is ICounter casted)) throw new ArgumentOutOfRangeException(nameof(countersIds), CounterTypeMismatchErrorMessage);
                casted.ClearAggregations();
            }
        }

        public void ClearAllAggregations()
        {
            foreach (var counter in Counters.Select(counter => counter.Value))
            {
                if (!(counter is ICounter casted))
                    throw new ArgumentOutOfRangeException(CounterTypeMismatchErrorMessage, innerException: null);
                casted.ClearAggregations();
            }
        }

        #endregion



        /// <summary>
        /// All callers share this one instance and its counter registry.
        /// </summary>
        public static PerformanceContext Instance => LazyInstance.Value;
    }
}
