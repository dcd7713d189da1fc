using Obrotro.DeliveryServices.PerformanceCounters.Interfaces;
using System.Diagnostics;
using System.Linq;

namespace Obrotro.DeliveryServices.PerformanceCounters
{
    /// <summary>
    /// Pass a Performance Timer object(s) to this class in order to record a duration(s), these objects can be different types.
    /// </summary>
    public sealed class OperationStopWatch : System.IDisposable
    {
        /// <summary>
        /// Timing starts on construction. A null array is not checked here and would throw on
        /// Dispose.
        /// </summary>
        public OperationStopWatch(params IPerformanceTimer[] counters)
        {
            this.counters = counters;
            this.stopwatch = new Stopwatch();
            this.stopwatch.Start();
        }

        private readonly IPerformanceTimer[] counters;
        private readonly Stopwatch stopwatch;
        private bool disposed;

        public void Dispose()
        {
            if (!this.disposed)
            {
                this.stopwatch.Stop();

                // Null entries are skipped, and every timer receives the same elapsed value.
                foreach (IPerformanceTimer counter in this.counters.Where(counter => counter != null))
                {
                    counter.RecordDuration(this.stopwatch.Elapsed);
                }

                this.disposed = true;
            }
        }
    }
}
