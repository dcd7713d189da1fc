/*
 * Samples processor and working-set use for process names and reports them through Get. Get
 * registers each new name and samples it at once. A timer then samples every registered name at
 * each interval. Both paths take _lock, which guards the name table and every sample list. Dispose
 * sets _disposed under that lock, so a later tick returns without sampling.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Models;
using Obrotro.CloudServices.AgentFoundation.Common.Models.HealthData;
using Obrotro.CloudServices.AgentSystem.Tools.HealthData;

namespace Obrotro.CloudServices.AgentSystem.HealthData
{
    /// <summary>
    /// Samples every process asked for in Get, by process name, at the sampling interval and keeps the samples for
    /// the retention time. All instances of a name are summed.
    /// </summary>
    public sealed class ProcessMetricsContainer : IProcessMetricsContainer
    {
        public static readonly TimeSpan DefaultSamplingInterval = TimeSpan.FromSeconds(15);
        public static readonly TimeSpan DefaultRetention = TimeSpan.FromHours(1);

        private const string MetricDataType = "Process";

        private sealed class Sample
        {
            public DateTime Time;
            public double ProcessorPercent;
            public double WorkingSetMegabytes;
        }

        /// <summary>
        /// Holds the previous reading, so the next processor share covers only the time between two
        /// samples; LastTime at its default marks a name not yet sampled.
        /// </summary>
        private sealed class TrackedProcess
        {
            public readonly List<Sample> Samples = new List<Sample>();
            public TimeSpan LastProcessorTime;
            public DateTime LastTime;
        }

        private readonly ILogger _log;
        private readonly TimeSpan _retention;
        private readonly object _lock = new object();
        /// <summary>
        /// Matching ignores case, so "Agent" and "agent" share one entry; entries are never
        /// removed.
        /// </summary>
        private readonly Dictionary<string, TrackedProcess> _processes = new Dictionary<string, TrackedProcess>(StringComparer.OrdinalIgnoreCase);
        private readonly Timer _timer;
        private bool _disposed;

        private ProcessMetricsContainer(ILogger log, TimeSpan samplingInterval, TimeSpan retention)
        {
            _log = log;
            _retention = retention;
            _timer = new Timer(_ => SampleAll(), null, samplingInterval, samplingInterval);
        }

        /// <summary>
        /// A zero interval or retention takes the default.
        /// </summary>
        public static IProcessMetricsContainer Create(ILogger log, TimeSpan samplingInterval, TimeSpan retention)
        {
            // Negative values take the default too, since only a value above zero is kept; the
            // timer therefore never gets a zero or negative period.
            return new ProcessMetricsContainer(log,
                samplingInterval > TimeSpan.Zero ? samplingInterval : DefaultSamplingInterval,
                retention > TimeSpan.Zero ? retention : DefaultRetention);
        }

        public IEnumerable<MetricData> Get(IEnumerable<AgentProcess> agentProcesses, TimeSpan timeInterval)
        {
            var metrics = new List<MetricData>();
            // Maximum for the working-set metric, converted with the same two divisions by 1024 as
            // the working set.
            var totalMemoryMegabytes = HealthDataHelper.GetMachineTotalMemory() / 1024F / 1024F;

            lock (_lock)
            {
                foreach (var agentProcess in agentProcesses)
                {
                    if (!_processes.TryGetValue(agentProcess.ProcessName, out var tracked))
                    {
                        tracked = new TrackedProcess();
                        _processes.Add(agentProcess.ProcessName, tracked);
                        // Sampled at once so a new name can report in this call; if no instance
                        // runs yet, its list stays empty and it is skipped below until a sample
                        // exists.
                        SampleProcess(agentProcess.ProcessName, tracked);
                    }

                    var samples = tracked.Samples;
                    if (samples.Count == 0)
                    {
                        continue;
                    }

                    // When no instance has run since, this keeps its older time.
                    var latest = samples[samples.Count - 1];
                    // Samples within the last timeInterval; a zero or negative interval leaves
                    // none, and then the latest sample alone is averaged.
                    var window = samples.Where(s => s.Time > DateTime.UtcNow.Subtract(timeInterval)).ToList();
                    if (window.Count == 0)
                    {
                        window.Add(latest);
                    }

                    metrics.Add(ToMetric(agentProcess, "% Processor Time", latest, window, s => s.ProcessorPercent, 100));
                    metrics.Add(ToMetric(agentProcess, "Working Set", latest, window, s => s.WorkingSetMegabytes, totalMemoryMegabytes));
                }
            }

            return metrics;
        }

        /// <summary>
        /// For ProcessName "agent", SubType reads \Process(agent)\% Processor Time or
        /// \Process(agent)\Working Set; the average spans the window's earliest to latest sample
        /// time.
        /// </summary>
        private static MetricData ToMetric(AgentProcess agentProcess, string counterName, Sample latest, List<Sample> window, Func<Sample, double> value, float maxValue)
        {
            return new MetricData
            {
                Provider = agentProcess.Name,
                Identifier = MetricDataType.ToLowerInvariant(),
                Type = MetricDataType,
                SubType = $"\\{MetricDataType}({agentProcess.ProcessName})\\{counterName}",
                LiveData = new LiveDataPoint { TimeStamp = latest.Time, Value = (float)value(latest) },
                SampledAverageData = new SampledAverageDataPoint
                {
                    StartTimeStamp = window.Min(s => s.Time),
                    EndTimeStamp = window.Max(s => s.Time),
                    Value = (float)window.Average(value)
                },
                MaxValue = maxValue
            };
        }

        private void SampleAll()
        {
            lock (_lock)
            {
                if (_disposed)
                {
                    return;
                }

                foreach (var process in _processes)
                {
                    SampleProcess(process.Key, process.Value);
                }
            }
        }

        /// <summary>
        /// The processor share is the processor time used since the previous sample, or since the process started
        /// for the first sample, over the elapsed time of all processors.
        /// </summary>
        private void SampleProcess(string processName, TrackedProcess tracked)
        {
            var now = DateTime.UtcNow;
            // Each Process object returned here is disposed in the finally block, whatever
            // happens.
            var processes = Process.GetProcessesByName(processName);
            try
            {
                if (processes.Length == 0)
                {
                    return;
                }

                var processorTime = TimeSpan.Zero;
                long workingSet = 0;
                // Starts at now, so if no instance's start time could be read, the first sample
                // sees zero elapsed time and reports 0%.
                var earliestStart = now;
                foreach (var process in processes)
                {
                    try
                    {
                        processorTime += process.TotalProcessorTime;
                        workingSet += process.WorkingSet64;
                        var start = process.StartTime.ToUniversalTime();
                        if (start < earliestStart)
                        {
                            earliestStart = start;
                        }
                    }
                    catch (Exception ex) when (ex is InvalidOperationException || ex is System.ComponentModel.Win32Exception)
                    {
                        // The process ended while it was read.
                    }
                }

                // Example: the first sample of a name whose earliest instance started 10 s ago on
                // 4 processors gives elapsed 40000 ms, and 2000 ms of processor time then gives
                // 5%. Later samples measure from LastTime and LastProcessorTime instead.
                var since = tracked.LastTime == default(DateTime) ? earliestStart : tracked.LastTime;
                var previousProcessorTime = tracked.LastTime == default(DateTime) ? TimeSpan.Zero : tracked.LastProcessorTime;
                var elapsed = (now - since).TotalMilliseconds * Environment.ProcessorCount;
                // If an instance exits between samples, the summed processor time can drop below
                // the previous sum; the clamp below turns that into 0%.
                var used = (processorTime - previousProcessorTime).TotalMilliseconds;

                tracked.Samples.Add(new Sample
                {
                    Time = now,
                    ProcessorPercent = elapsed > 0 ? Math.Min(100, Math.Max(0, used * 100 / elapsed)) : 0,
                    WorkingSetMegabytes = workingSet / 1024.0 / 1024.0
                });
                tracked.LastProcessorTime = processorTime;
                tracked.LastTime = now;
                // Retention is applied only here, so a name that no longer runs keeps its last
                // samples.
                tracked.Samples.RemoveAll(s => s.Time < now - _retention);
            }
            catch (Exception ex)
            {
                // Logged only; the next tick tries this name again.
                _log?.Warning($"ProcessMetricsContainer : Sampling {processName} failed : {ex.Message}");
            }
            finally
            {
                foreach (var process in processes)
                {
                    process.Dispose();
                }
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                _disposed = true;
            }

            // Disposed outside the lock; a tick already waiting on _lock finds _disposed set and
            // returns.
            _timer.Dispose();
        }
    }
}
