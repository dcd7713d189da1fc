/*
 * Counts events into a writable RateOfCountsPerSecond32 counter, which the reader shows as the
 * change in count divided by the time between samples. The constructor opens the counter and
 * traces rather than throws on failure. Increment adds one, Dispose closes the counter, and
 * CreateCounterCreationData describes the single counter for registration.
 */
using System;
using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.PerformanceCounters
{
    /// <summary>
    /// Implements a Rate Of Counts Per Second 32 counter.
    /// Supports a simple Increment().
    /// </summary>
    public class EventsPerSecondCounter : PerformanceCounterBase
    {
        protected PerformanceCounter HitsCounter { get; private set; }

        public EventsPerSecondCounter(string categoryName, string counterName) : this(categoryName, counterName, null) { }

        public EventsPerSecondCounter(string categoryName, string counterName, string instanceName) : base(categoryName, counterName, instanceName)
        {
            try
            {
                // Uses the instance overload only when the sanitized InstanceName is non-empty;
                // false opens the counter for writing.
                this.HitsCounter = string.IsNullOrEmpty(InstanceName) ? new PerformanceCounter(this.CategoryName, this.CounterName, false) : new PerformanceCounter(this.CategoryName, this.CounterName, this.InstanceName, false);
            }
            catch (Exception exception)
            {
                // On failure, HitsCounter stays null and Increment silently does nothing, so
                // callers see the error only in the trace.
                Trace.TraceWarning("There was an exception creating an EventsPerSecondCounter for category '{0}' name '{1}' and instance '{2}' which was '{3}'", this.CategoryName, this.CounterName, this.InstanceName, exception);
            }
        }

        public override void Increment()
        {
            if (this.HitsCounter != null)
                this.HitsCounter.Increment();
        }

        /// <summary>
        /// Closes and nulls the counter before the base call sets disposed; a repeated Dispose does
        /// nothing here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed && disposing)
            {
                if(this.HitsCounter != null)
                {
                    this.HitsCounter.Close();
                    this.HitsCounter = null;
                }                
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// A null or empty name throws ArgumentNullException; the type registered here matches the
        /// counter this class writes under the same name.
        /// </summary>
        public static CounterCreationData[] CreateCounterCreationData(string counterName)
        {
            if (string.IsNullOrEmpty(counterName))
                throw new ArgumentNullException("counterName");

            return new CounterCreationData[]
            {
                new CounterCreationData() { CounterType = PerformanceCounterType.RateOfCountsPerSecond32, CounterName = counterName }
            };
        }

    }
}
