/*
 * Records durations into a pair of Windows performance counters so the counter reader can show an
 * average. One is an AverageCount64 numerator that accumulates microseconds, and the other is an
 * AverageBase denominator that counts recordings. The constructor opens both writable counters and
 * RecordDuration feeds them together. Dispose closes them, and the static
 * CreateCounterCreationData describes the same two names for category registration.
 */
using System;
using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.PerformanceCounters
{
    /// <summary>
    /// Implements a pair of counters AverageCount64 and AverageBase that can be used to compute the average of
    /// durations that have been recorded.  Pass the duration to RecordDuration(TimeSpan).
    /// </summary>
    public class AverageTransactionTimeCounter : PerformanceTimerBase
    {
        /// <summary>
        /// Numerator: the running sum of recorded durations in microseconds; it stays null if
        /// opening the counters threw.
        /// </summary>
        protected PerformanceCounter TotalMicrosCounter { get; private set; }
        /// <summary>
        /// Denominator: incremented once per recording, so the reader divides the change in the
        /// microsecond sum by the change in this count.
        /// </summary>
        protected PerformanceCounter TotalTransactionsCounter { get; private set; }
        /// <summary>
        /// Derives the base counter's name by appending "Base", both when opening the counters and
        /// when describing them for registration, so the two names agree; for example "Lookup"
        /// becomes "LookupBase".
        /// </summary>
        protected const string BaseNameFormat = "{0}Base";

        public AverageTransactionTimeCounter(string categoryName, string counterName) : this(categoryName, counterName, null) { }

        public AverageTransactionTimeCounter(string categoryName, string counterName, string instanceName) : base(categoryName, counterName, instanceName)
        {
            // Built from the stored CounterName rather than the argument; both hold the same text
            // because the base constructor stores the counter name unchanged.
            string baseCounterName = string.Format(BaseNameFormat, CounterName);
            try
            {
                // InstanceName is the sanitized name from the base class; null or empty selects
                // the constructor overload without an instance.
                if (string.IsNullOrEmpty(InstanceName))
                {
                    this.TotalMicrosCounter = new PerformanceCounter(this.CategoryName, this.CounterName, false);
                    this.TotalTransactionsCounter = new PerformanceCounter(this.CategoryName, baseCounterName, false);
                }
                else
                {
                    this.TotalMicrosCounter = new PerformanceCounter(this.CategoryName, this.CounterName, this.InstanceName, false);
                    this.TotalTransactionsCounter = new PerformanceCounter(this.CategoryName, baseCounterName, this.InstanceName, false);
                }
            }
            catch (Exception exception)
            {
                // Failures are only traced and leave one or both counters null; if the first
                // opened and the second threw, RecordDuration still writes nothing because it
                // requires both.
                Trace.TraceWarning("There was an exception creating an AverageTransactionTimeCounter for category '{0}' name '{1}' and instance '{2}' which was '{3}'", this.CategoryName, this.CounterName, this.InstanceName, exception);
            }
        }
        
        protected override void Dispose(bool disposing)
        {
            // The base call below is what sets disposed, so a second Dispose skips the Close
            // calls.
            if (!this.disposed && disposing)
            {
                if(this.TotalMicrosCounter != null)
                {
                    this.TotalMicrosCounter.Close();
                    this.TotalMicrosCounter = null;
                }
                if (this.TotalTransactionsCounter != null)
                {
                    this.TotalTransactionsCounter.Close();
                    this.TotalTransactionsCounter = null;
                }                
            }
            // Must run last: calling the base first would set disposed and make the check above
            // skip releasing the counters.
            base.Dispose(disposing);
        }

        public override void RecordDuration(TimeSpan duration)
        {
            // Both counters are written or neither, keeping numerator and denominator in step.
            if (this.TotalMicrosCounter != null && this.TotalTransactionsCounter != null)
            {
                // For example, durations of 2 ms, 4 ms and 6 ms add 12000 to the numerator and 3
                // to the base, so the reader shows an average of 4000 microseconds.
                this.TotalMicrosCounter.IncrementBy(TimeSpanToMicroseconds(duration));
                this.TotalTransactionsCounter.Increment();
            }
        }
        
        /// <summary>
        /// Returns the average counter followed directly by its base, and Windows requires an
        /// AverageBase counter to sit immediately after the counter it divides, so the order
        /// matters; a null or empty name throws ArgumentNullException.
        /// </summary>
        public static CounterCreationData[] CreateCounterCreationData(string counterName)
        {
            if (string.IsNullOrEmpty(counterName))
                throw new ArgumentNullException("counterName");
            
            return new CounterCreationData[]
            {
                new CounterCreationData() { CounterType = PerformanceCounterType.AverageCount64, CounterName = counterName },
                new CounterCreationData() { CounterType = PerformanceCounterType.AverageBase, CounterName = string.Format(BaseNameFormat, counterName) }
            };
        }

    }
}
