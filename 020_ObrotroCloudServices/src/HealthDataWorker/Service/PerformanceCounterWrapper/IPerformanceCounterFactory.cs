/*
 * Creates performance counter wrappers from a category and counter name, with an optional instance
 * name and a read-only flag.
 */
namespace Obrotro.CloudServices.HealthDataWorker.Service.PerformanceCounterWrapper
{
    public interface IPerformanceCounterFactory
    {
        IPerformanceCounterWrapper Create(string categoryName, string counterName, string instanceName, bool readOnly);
        IPerformanceCounterWrapper Create(string categoryName, string counterName, bool readOnly);
    }
}
