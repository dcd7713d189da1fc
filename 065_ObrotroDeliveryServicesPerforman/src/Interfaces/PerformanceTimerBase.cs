using System;

namespace Obrotro.DeliveryServices.PerformanceCounters.Interfaces
{
    /// <summary>
    /// Base performance counter class that conforms to <see cref="IPerformanceTimer"/> and supports <see cref="IDisposable"/>.
    /// When disposing remember to call <see cref="CounterInstanceBase.Dispose(bool)"/>
    /// </summary>
    public class PerformanceTimerBase : CounterInstanceBase, IPerformanceTimer
    {
        public PerformanceTimerBase(string categoryName, string counterName, string instanceName) : base(categoryName, counterName, instanceName) { }

        /// <summary>
        /// Subclasses override this. Calling it on a type that does not override it throws
        /// NotSupportedException.
        /// </summary>
        public virtual void RecordDuration(TimeSpan duration)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Fractions are truncated: 1.2345 ms gives 1234 microseconds.
        /// </summary>
        protected static long TimeSpanToMicroseconds(TimeSpan timeSpan)
        {
            return (long)(timeSpan.TotalMilliseconds * 1000d);
        }

        public virtual void SetDuration(TimeSpan duration)
        {
            throw new NotSupportedException();
        }
    }
}
