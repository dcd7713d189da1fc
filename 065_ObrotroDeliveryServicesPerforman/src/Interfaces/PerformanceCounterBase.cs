using System;

namespace Obrotro.DeliveryServices.PerformanceCounters.Interfaces
{
    /// <summary>
    /// Base performance counter class that conforms to <see cref="IPerformanceCounter"/> and supports <see cref="IDisposable"/>.
    /// When disposing remember to call <see cref="CounterInstanceBase.Dispose(bool)"/>
    /// </summary>
    public class PerformanceCounterBase : CounterInstanceBase, IPerformanceCounter
    {
        public PerformanceCounterBase(string categoryName, string counterName, string instanceName) : base(categoryName, counterName, instanceName) { }

        /// <summary>
        /// These defaults throw, so a subclass must override the operations its counter type
        /// supports.
        /// </summary>
        public virtual void SetValue(long value)
        {
            throw new NotSupportedException();
        }

        public virtual void Increment()
        {
            throw new NotSupportedException();
        }

        public virtual void Increment(long value)
        {
            throw new NotSupportedException();
        }
    }
}
