/*
 * Groups the counter values of one log line under that line's time.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentSystem.Tools.HealthData.Models.PerformanceCounter
{
    public sealed class PerformanceCounterDataRow
    {
        public DateTime Time { get; set; }

        public IEnumerable<PerformanceCounterDataPoint> DataPoints { get; set; }
    }
}
