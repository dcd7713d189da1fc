using System;
using System.Diagnostics;

namespace Obrotro.DeliveryServices.PerformanceCounters
{
    /// <summary>
    /// Combines the common counters for a simple operation measure:
    /// * Average time (microseconds)
    /// * Calls per second
    /// * Total calls
    /// This variation uses the Stopwatch class allow you to record a duration yourself rather than timing the span of an IDisposable usage
    /// </summary>
    public class AverageRateTotalCounterStopWatch : AveragingRateTotalCounter
    {
        /// <summary>
        /// Passing null as the instance name registers the three counters without an instance.
        /// </summary>
        public AverageRateTotalCounterStopWatch(string categoryName, string counterName, bool startWatch) : this(categoryName, counterName, null, startWatch) { }

        protected readonly Stopwatch stopwatch = new Stopwatch();

        public AverageRateTotalCounterStopWatch(string categoryName, string counterName, string instanceName, bool startWatch) : base(categoryName, counterName, instanceName)
        {
            if (startWatch)
                Start();
        }

        /// <summary>
        /// Calling Start again after StopAndRecord resumes the same watch, so the next recorded
        /// duration includes the earlier elapsed time as well.
        /// </summary>
        public void Start()
        {
            this.stopwatch.Start();
        }

        public void StopAndRecord()
        {
            // Records only when running, so a second call or a dispose after an explicit stop does
            // not record the same duration twice.
            if(this.stopwatch.IsRunning)
            {
                this.stopwatch.Stop();
                this.RecordDuration(this.stopwatch.Elapsed);
            }
        }

        /// <summary>
        /// Records any running duration before the underlying counters are released by the base
        /// class; a reversed order would write to counters already set to null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!this.disposed && disposing)
            {
                this.StopAndRecord();
            }
            base.Dispose(disposing);
        }

        public new static CounterCreationData[] CreateCounterCreationData(string counterName)
        {
            return AveragingRateTotalCounter.CreateCounterCreationData(counterName);
        }
    }
}
