/*
 * Holds one sampled value together with the counter path it was read for.
 */
namespace Obrotro.CloudServices.AgentSystem.Tools.HealthData.Models.PerformanceCounter
{
    public sealed class PerformanceCounterDataPoint
    {
        public string CounterPath { get; set; }
        public double Value { get; set; }
    }
}
