using System;
using System.Diagnostics;
using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;

namespace Obrotro.DeliveryServices.PerformanceCounters
{
    /// <summary>
    /// Counts the number of milliseconds between construction and the <see cref="Dispose"/> method being called.
    /// </summary>
    /// <typeparam name="T">Type of counter to use.</typeparam>
    /// <remarks>
    /// <para>
    /// NOTE: This class misses measuring a very small amount of time at the start of construction and the end when
    /// <see cref="Dispose"/> is called.
    /// </para>
    /// <para>
    /// NOTE: This class must be disposed to properly record what was measured!
    /// </para>
    /// </remarks>
    public sealed class CounterStopwatch<T> : IDisposable
        where T : class, IDisposable, IPerformanceTimer, new()
    {
        private bool disposed;
        private T counter;
        private readonly Stopwatch stopwatch;

        /// <summary>
        /// Initializes a new instance of the <see cref="CounterStopwatch{T}"/> class.
        /// </summary>
        public CounterStopwatch()
        {
            // The counter is created before the stopwatch starts, so its construction time is not
            // part of the measured duration.
            counter = new T();
            stopwatch = new Stopwatch();
            stopwatch.Start();
        }

        /// <summary>
        /// Stops the underlying <see cref="Stopwatch"/>, records the measured duration on the counter and
        /// disposes the counter.
        /// </summary>
        public void Dispose()
        {
            // The guard makes repeated Dispose calls no-ops, so a duration is recorded at most
            // once per instance.
            if (!this.disposed)
            {
                if (counter != null)
                {
                    this.stopwatch.Stop();

                    // Record before disposing the counter, because a disposed counter may no
                    // longer accept a value.
                    this.counter.RecordDuration(stopwatch.Elapsed);
                    this.counter.Dispose();
                    // Clearing the reference releases the counter and lets the null check skip
                    // recording if this is ever reached again.
                    this.counter = null;
                }

                this.disposed = true;
            }
        }
    }
}
