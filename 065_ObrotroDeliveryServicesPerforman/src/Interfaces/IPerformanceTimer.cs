using System;

namespace Obrotro.DeliveryServices.PerformanceCounters.Interfaces
{
    /// <summary>
    /// Interface to support the recording of Durations.
    /// </summary>
    public interface IPerformanceTimer
    {
        /// <summary>
        /// Adds a duration to the counter.
        /// </summary>
        void RecordDuration(TimeSpan duration);

        void SetDuration(TimeSpan duration);
    }
}
