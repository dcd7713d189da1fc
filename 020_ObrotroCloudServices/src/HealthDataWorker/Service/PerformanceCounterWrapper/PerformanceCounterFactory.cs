/*
 * Creates PerformanceCounterWrapper instances behind IPerformanceCounterFactory, with or without
 * an instance name, so callers such as WinSampling can be given a different factory.
 */
namespace Obrotro.CloudServices.HealthDataWorker.Service.PerformanceCounterWrapper
{
    public sealed class PerformanceCounterFactory : IPerformanceCounterFactory
    {
        public IPerformanceCounterWrapper Create(string categoryName, string counterName, string instanceName, bool readOnly)
        {
            return new PerformanceCounterWrapper(categoryName, counterName, instanceName, readOnly);
        }

        /// <summary>
        /// Form for categories whose counters have no instances.
        /// </summary>
        public IPerformanceCounterWrapper Create(string categoryName, string counterName, bool readOnly)
        {
            return new PerformanceCounterWrapper(categoryName, counterName, readOnly);
        }
    }
}
