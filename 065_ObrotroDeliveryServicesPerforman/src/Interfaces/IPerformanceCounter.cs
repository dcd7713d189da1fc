namespace Obrotro.DeliveryServices.PerformanceCounters.Interfaces
{
    /// <summary>
    /// Interface for performance counters (ints).
    /// </summary>
    public interface IPerformanceCounter
    {
        /// <summary>
        /// Replaces the counter's raw value.
        /// </summary>
        void SetValue(long value);

        void Increment();

        void Increment(long value);
    }
}
