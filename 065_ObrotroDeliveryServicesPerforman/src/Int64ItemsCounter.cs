/*
 * Wraps one writable NumberOfItems64 counter that can be set, increased and read. The constructor
 * opens it and traces any failure, leaving the counter null. Every operation then checks for null,
 * so setting or incrementing does nothing and GetValue returns zero. Dispose closes the counter,
 * and CreateCounterCreationData describes it for registration.
 */
using System;
using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.PerformanceCounters
{
    /// <summary>
    /// Implements a NumberOfItems64 counter.
    /// Supports the SetValue() method.
    /// </summary>
    public class Int64ItemsCounter : PerformanceCounterBase
    {
        protected PerformanceCounter TotalItemsCounter { get; private set; }

        public Int64ItemsCounter(string categoryName, string counterName) : this(categoryName, counterName, null) { }

        public Int64ItemsCounter(string categoryName, string counterName, string instanceName) : base(categoryName, counterName, instanceName)
        {
            try
            {
                // Opens the counter the same way as the other counters: the sanitized InstanceName
                // picks the instance overload when non-empty, and false requests write access.
                TotalItemsCounter = string.IsNullOrEmpty(InstanceName) ? new PerformanceCounter(CategoryName, CounterName, false) : new PerformanceCounter(CategoryName, CounterName, InstanceName, false);
            }
            catch (Exception exception)
            {
                Trace.TraceWarning("There was an exception creating an Int64ItemsCounter for category '{0}' name '{1}' and instance '{2}' which was '{3}'", CategoryName, CounterName, InstanceName, exception);
            }
        }

        /// <summary>
        /// Replaces the current value outright; for example, SetValue(500) followed by
        /// Increment(20) leaves 520.
        /// </summary>
        public override void SetValue(long value)
        {
            if (TotalItemsCounter != null)
                TotalItemsCounter.RawValue = value;
        }

        public override void Increment()
        {
            if (TotalItemsCounter != null)
                TotalItemsCounter.Increment();
        }

        /// <summary>
        /// Adds any amount; a negative value lowers the count.
        /// </summary>
        public override void Increment(long value)
        {
            if (TotalItemsCounter != null)
                TotalItemsCounter.IncrementBy(value);
        }

        /// <summary>
        /// Returns 0 both for a real zero and when the counter failed to open or has been disposed,
        /// so 0 alone does not show which case applies.
        /// </summary>
        public virtual long GetValue()
        {
            var value = 0L;
            if(TotalItemsCounter != null)
                value = TotalItemsCounter.RawValue;

            return value;
        }

        /// <summary>
        /// Releases the counter before base Dispose marks the object disposed, so a repeated call
        /// skips this block.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed && disposing)
            {
                if(this.TotalItemsCounter != null)
                {
                    this.TotalItemsCounter.Close();
                    this.TotalItemsCounter = null;
                }                
            }
            base.Dispose(disposing);
        }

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
