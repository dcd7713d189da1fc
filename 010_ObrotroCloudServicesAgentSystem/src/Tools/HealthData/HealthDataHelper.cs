using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData;

namespace Obrotro.CloudServices.AgentSystem.Tools.HealthData
{
    /// <summary>
    /// Reads the processes and the memory of this machine.
    /// </summary>
    public static class HealthDataHelper
    {
        /// <summary>
        /// One entry per process name running now, in name order.
        /// </summary>
        public static IList<ProcessData> GetLatestProcessesData()
        {
            var processes = Process.GetProcesses();
            try
            {
                return processes.Select(p => p.ProcessName)
                    .Distinct(StringComparer.OrdinalIgnoreCase)
                    .OrderBy(n => n, StringComparer.OrdinalIgnoreCase)
                    .Select(n => new ProcessData { Name = n })
                    .ToList();
            }
            finally
            {
                foreach (var process in processes)
                {
                    process.Dispose();
                }
            }
        }

        /// <summary>
        /// Physical memory of the machine in bytes, as far as this process may use it.
        /// </summary>
        public static ulong GetMachineTotalMemory()
        {
            return (ulong)GC.GetGCMemoryInfo().TotalAvailableMemoryBytes;
        }
    }
}
