namespace Obrotro.DeliveryServices.PerformanceCounters.Interfaces
{
    /// <summary>
    /// Interface that provides description information a particular counter instance.
    /// </summary>
    public interface ICounterInstance
    {
        /// <summary>
        /// Gets the category name that this counter resides in.
        /// </summary>
        string CategoryName { get; }

        /// <summary>
        /// Gets the name of the counter.
        /// </summary>
        string CounterName { get; }

        /// <summary>
        /// Gets the name of the instance that this counter is collecting data for or null if it doesn't support instances.
        /// </summary>
        string InstanceName { get; }


    }
}
