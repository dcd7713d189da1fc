/*
 * Adapts System.Diagnostics.PerformanceCounter to IPerformanceCounterWrapper, forwarding NextValue
 * and disposing the counter it creates.
 */
using System.Diagnostics;

namespace Obrotro.CloudServices.HealthDataWorker.Service.PerformanceCounterWrapper
{
    public sealed class PerformanceCounterWrapper : IPerformanceCounterWrapper
    {
        private bool _disposed;

        private readonly PerformanceCounter _instance;

        public PerformanceCounterWrapper(string categoryName, string counterName, string instanceName, bool readOnly)
        {
            _instance = new PerformanceCounter(categoryName, counterName, instanceName, readOnly);
        }

        public PerformanceCounterWrapper(string categoryName, string counterName, bool readOnly)
        {
            _instance = new PerformanceCounter(categoryName, counterName, readOnly);
        }

        public float NextValue()
        {
            // Rate counters need a previous call before this returns a meaningful value.
            return _instance.NextValue();
        }

        public void Dispose()
        {
            // The flag makes repeated Dispose calls return without disposing the counter a second
            // time.
            if (_disposed) return;
            _disposed = true;
            _instance.Dispose();
        }
    }
}
