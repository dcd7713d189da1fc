/*
 * Reads Windows performance counters by creating one through a factory, priming it with a first
 * NextValue call, waiting readDelay milliseconds and returning the second reading.
 */
using System;
using System.Threading.Tasks;
using Obrotro.CloudServices.HealthDataWorker.Service.PerformanceCounterWrapper;

namespace Obrotro.CloudServices.Diagnostics.Performance.SamplingFunctions
{
    public static class WinSampling
    {
        private const string CpuCategoryName = "Processor";

        private const string CpuCounterName = "% Processor Time";

        private const string TotalInstanceName = "_Total";

        public static async Task<int> SampleCpuAsInt(IPerformanceCounterFactory factory = null)
        {
            // Reads total CPU time across all processors over a 500 ms window. The cast truncates,
            // so 37.9 becomes 37.
            var value = await SampleAsFloat(CpuCategoryName, CpuCounterName, TotalInstanceName, 500, factory).ConfigureAwait(false);
            return (int) value;
        }

        public static async Task<float> SampleAsFloat
        (
            string categoryName,
            string counterName,
            string instanceName,
            double readDelay,
            IPerformanceCounterFactory factory = null)
        {
            if (factory == null) factory = new PerformanceCounterFactory();

            var counter = factory.Create(categoryName, counterName, instanceName, true);
            // Rate counters such as processor time need two readings; the first only sets the
            // baseline that the second is measured against.
            counter.NextValue();
            await Task.Delay(TimeSpan.FromMilliseconds(readDelay)).ConfigureAwait(false);
            return counter.NextValue();
        }
    }
}
