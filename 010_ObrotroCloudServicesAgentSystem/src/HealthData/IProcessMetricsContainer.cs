using System;
using System.Collections.Generic;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData;

namespace Obrotro.CloudServices.AgentSystem.HealthData
{
    /// <summary>
    /// Keeps samples of the processor and memory use of the agent's processes.
    /// </summary>
    public interface IProcessMetricsContainer : IDisposable
    {
        /// <summary>
        /// Two metrics per process, processor time and working set: the latest sample and the average of the samples
        /// taken within the time interval. A process seen here for the first time is sampled from then on.
        /// </summary>
        IEnumerable<MetricData> Get(IEnumerable<AgentProcess> agentProcesses, TimeSpan timeInterval);
    }
}
