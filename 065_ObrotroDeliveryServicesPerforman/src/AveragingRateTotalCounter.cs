/*
 * Bundles three counters that are fed by each recorded duration: an average time in microseconds,
 * a per-second call rate and a running call total. Each one is named by appending a fixed suffix
 * to the given counter name. RecordDuration fans one duration out to all three, either when called
 * directly or through the disposable timer from GetOperationTimer, which measures the span until
 * it is disposed. Dispose releases the three child counters, and CreateCounterCreationData lists
 * the matching four registration entries built from the same name helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.PerformanceCounters
{
    /// <summary>
    /// Combines the common counters for a simple operation measure:
    /// * Average time (microseconds)
    /// * Calls per second
    /// * Total calls
    /// </summary>
    public class AveragingRateTotalCounter : PerformanceTimerBase
    {
        /// <summary>
        /// Owned child counters: each handles its own failed open by writing nothing, and Dispose
        /// disposes and nulls each one.
        /// </summary>
        protected AverageTransactionTimeCounter AverageCounter { get; private set; }
        protected EventsPerSecondCounter PerSecondCounter { get; private set; }
        protected Int64ItemsCounter TotalCounter { get; private set; }

        public AveragingRateTotalCounter(string categoryName, string counterName) : this(categoryName, counterName, null) { }

        public AveragingRateTotalCounter(string categoryName, string counterName, string instanceName) : base(categoryName, counterName, instanceName)
        {
            // Tests the raw argument, while the children receive the sanitized InstanceName;
            // sanitizing again in each child yields the same text, because the replacement
            // characters are not in the illegal set and the length is already within the limit.
            if (string.IsNullOrEmpty(instanceName))
            {
                // Child names come from the same helpers that CreateCounterCreationData uses, so
                // the opened names match the registered ones exactly, including the differing runs
                // of spaces in the suffixes.
                this.AverageCounter = new AverageTransactionTimeCounter(this.CategoryName, TransactionCounterName(counterName));
                this.PerSecondCounter = new EventsPerSecondCounter(this.CategoryName, CallsPerSecondCounterName(counterName));
                this.TotalCounter = new Int64ItemsCounter(this.CategoryName, TotalCallsCounterName(counterName));
            }
            else
            {
                this.AverageCounter = new AverageTransactionTimeCounter(this.CategoryName, TransactionCounterName(counterName), InstanceName);
                this.PerSecondCounter = new EventsPerSecondCounter(this.CategoryName, CallsPerSecondCounterName(counterName), InstanceName);
                this.TotalCounter = new Int64ItemsCounter(this.CategoryName, TotalCallsCounterName(counterName), InstanceName);
            }
        }

        /// <summary>
        /// For "Send" this yields "Send Average Time (Microseconds)"; a null or empty name throws
        /// ArgumentNullException, as in the two helpers below.
        /// </summary>
        protected static string TransactionCounterName(string counterName)
        {
            if (string.IsNullOrEmpty(counterName))
                throw new ArgumentNullException("counterName");

            return string.Format("{0} Average Time (Microseconds)", counterName);
        }

        protected static string CallsPerSecondCounterName(string counterName)
        {
            if (string.IsNullOrEmpty(counterName))
                throw new ArgumentNullException("counterName");

            // Two spaces precede the suffix, as in "Send  Calls / second"; changing the spacing
            // here also changes the registered counter name.
            return string.Format("{0}  Calls / second", counterName);
        }

        protected static string TotalCallsCounterName(string counterName)
        {
            if (string.IsNullOrEmpty(counterName))
                throw new ArgumentNullException("counterName");

            // Three spaces precede the suffix, as in "Send   Calls Total".
            return string.Format("{0}   Calls Total", counterName);
        }

        /// <summary>
        /// One call adds the duration to the average pair, one event to the rate and one to the
        /// total.
        /// </summary>
        public override void RecordDuration(TimeSpan duration)
        {
            this.AverageCounter.RecordDuration(duration);
            this.PerSecondCounter.Increment();
            this.TotalCounter.Increment();
        }

        /// <summary>
        /// Overwrites the total's raw value instead of counting; later RecordDuration calls
        /// increment from that value.
        /// </summary>
        public void SetTotalItems(long total)
        {
            this.TotalCounter.SetValue(total);
        }

        protected override void Dispose(bool disposing)
        {
            // The children are disposed before the base call sets disposed; after this, the child
            // properties are null.
            if (!this.disposed && disposing)
            {
                if (this.AverageCounter != null)
                {
                    this.AverageCounter.Dispose();
                    this.AverageCounter = null;
                }
                if (this.PerSecondCounter != null)
                {
                    this.PerSecondCounter.Dispose();
                    this.PerSecondCounter = null;
                }
                if (this.TotalCounter != null)
                {
                    this.TotalCounter.Dispose();
                    this.TotalCounter = null;
                }                
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns an disposable timer thats starts when its created and ends when disposed passing the recorded duration 
        /// to this counter to increment the counter values.
        /// </summary>
        public IDisposable GetOperationTimer()
        {
            // Passes this counter as the only timer; when the returned object is disposed, it
            // stops its stopwatch and calls RecordDuration with the elapsed time.
            return new OperationStopWatch(this);
        }

        /// <summary>
        /// Yields four entries in order: the average counter, its base directly after it, the rate
        /// counter and the total counter; for "Send", the second is "Send Average Time
        /// (Microseconds)Base".
        /// </summary>
        public static CounterCreationData[] CreateCounterCreationData(string counterName)
        {
            if(string.IsNullOrEmpty(counterName))
                throw new ArgumentNullException("counterName");

            List<CounterCreationData> counterCreationData = new List<CounterCreationData>();
            counterCreationData.AddRange(AverageTransactionTimeCounter.CreateCounterCreationData(TransactionCounterName(counterName)));
            counterCreationData.AddRange(EventsPerSecondCounter.CreateCounterCreationData(CallsPerSecondCounterName(counterName)));
            counterCreationData.AddRange(Int64ItemsCounter.CreateCounterCreationData(TotalCallsCounterName(counterName)));

            return counterCreationData.ToArray();
        }
    }
}
