/*
 * Keeps a duration in microseconds in a single writable NumberOfItems64 counter, either adding to
 * it or replacing it. Durations pass through the base class conversion, which drops fractional
 * microseconds. As with the other counters, a failed open is only traced and leaves the counter
 * null, so writes do nothing. Dispose closes the counter, and CreateCounterCreationData describes
 * it for registration.
 */
using System;
using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.PerformanceCounters
{
    /// <summary>
    /// Implements a NumberOfItems64 counter that abstracts the conversion of TimeSpans to a 64-bit integer.
    /// Supports the RecordDuration(TimeSpan) method.
    /// </summary>
    public class MicrosecondTimeCounter : PerformanceTimerBase
    {
        protected PerformanceCounter DurationMicrosCounter { get; private set; }

        public MicrosecondTimeCounter(string categoryName, string counterName) : this(categoryName, counterName, null) { }

        public MicrosecondTimeCounter(string categoryName, string counterName, string instanceName) : base(categoryName, counterName, instanceName)
        {
            try
            {
                // The sanitized InstanceName selects the instance overload when non-empty; false
                // requests write access.
                this.DurationMicrosCounter = string.IsNullOrEmpty(InstanceName) ? new PerformanceCounter(this.CategoryName, this.CounterName, false) : new PerformanceCounter(this.CategoryName, this.CounterName, this.InstanceName, false);
            }
            catch (Exception exception)
            {
                Trace.TraceWarning("There was an exception creating a MicrosecondTimeCounter for category '{0}' name '{1}' and instance '{2}' which was '{3}'", this.CategoryName, this.CounterName, this.InstanceName, exception);
            }
        }

        /// <summary>
        /// Accumulates: two 1.5 ms recordings raise the counter by 1500 each, reaching 3000 from
        /// zero.
        /// </summary>
        public override void RecordDuration(TimeSpan duration)
        {
            if (this.DurationMicrosCounter != null)
                this.DurationMicrosCounter.IncrementBy(PerformanceTimerBase.TimeSpanToMicroseconds(duration));
        }

        /// <summary>
        /// Overwrites instead: SetDuration of 250 ms sets the raw value to 250000, regardless of
        /// earlier recordings.
        /// </summary>
        public override void SetDuration(TimeSpan duration)
        {
            if(this.DurationMicrosCounter != null)
                this.DurationMicrosCounter.RawValue = PerformanceTimerBase.TimeSpanToMicroseconds(duration);
        }

        /// <summary>
        /// Closes the counter before the base call sets disposed, so a second Dispose finds nothing
        /// to do here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed && disposing)
            {
                if(this.DurationMicrosCounter != null)
                {
                    this.DurationMicrosCounter.Close();
                    this.DurationMicrosCounter = null;
                }                
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Registers the same NumberOfItems64 type that the counter is written as; a null or empty
        /// name throws ArgumentNullException.
        /// </summary>
        public static CounterCreationData[] CreateCounterCreationData(string counterName)
        {
            if (string.IsNullOrEmpty(counterName))
                throw new ArgumentNullException("counterName");

            return new CounterCreationData[]
            {
                new CounterCreationData() { CounterType = PerformanceCounterType.NumberOfItems64, CounterName = counterName }
            };
        }

    }
}
