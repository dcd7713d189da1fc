// Stand-in for Windows performance counters (System.Diagnostics.PerformanceCounter, CounterCreationData,
// PerformanceCounterType). The machine's counters are read from Linux: "Processor\% Processor Time" from /proc/stat,
// "Memory\Available MBytes" from /proc/meminfo, "LogicalDisk\Free Megabytes" from the drive the instance names and
// "Network Interface\Bytes Total/sec" from /proc/net/dev; other counters are custom counters kept in a store shared by
// all counters of this process, created by their first writer.
using System.Collections.Concurrent;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;

namespace System.Diagnostics
{
    public enum PerformanceCounterType
    {
        NumberOfItems64 = 65792,
        RateOfCountsPerSecond32 = 272696320,
        AverageCount64 = 1073874176,
        AverageBase = 1073939458
    }

    public class CounterCreationData
    {
        public string CounterName { get; set; } = string.Empty;

        public PerformanceCounterType CounterType { get; set; } = PerformanceCounterType.NumberOfItems64;
    }

    public sealed class PerformanceCounter : Component
    {
        private sealed class Value
        {
            public long Raw;
        }

        private static readonly ConcurrentDictionary<string, Value> CustomCounters = new ConcurrentDictionary<string, Value>(StringComparer.OrdinalIgnoreCase);

        private readonly bool _readOnly;
        private readonly string _key;
        private long[] _lastCpuSample;
        private long[] _lastNetworkSample;

        public PerformanceCounter(string categoryName, string counterName, bool readOnly) : this(categoryName, counterName, string.Empty, readOnly)
        {
        }

        public PerformanceCounter(string categoryName, string counterName, string instanceName, bool readOnly)
        {
            CategoryName = categoryName ?? throw new ArgumentNullException(nameof(categoryName));
            CounterName = counterName ?? throw new ArgumentNullException(nameof(counterName));
            InstanceName = instanceName ?? string.Empty;
            _readOnly = readOnly;
            _key = CategoryName + "\\" + CounterName + "\\" + InstanceName;
        }

        public string CategoryName { get; }

        public string CounterName { get; }

        public string InstanceName { get; }

        private bool IsProcessorTime =>
            string.Equals(CategoryName, "Processor", StringComparison.OrdinalIgnoreCase) &&
            string.Equals(CounterName, "% Processor Time", StringComparison.OrdinalIgnoreCase);

        public long RawValue
        {
            get => Read().Raw;
            set => Interlocked.Exchange(ref Writable().Raw, value);
        }

        public long Increment() => Interlocked.Increment(ref Writable().Raw);

        public long IncrementBy(long value) => Interlocked.Add(ref Writable().Raw, value);

        /// <summary>
        /// Processor time is the busy share of the CPU time since the previous call on this counter, so the
        /// first call returns 0, as a rate counter does on Windows. Custom counters return their raw value.
        /// </summary>
        public float NextValue()
        {
            if (IsCounter("Memory", "Available MBytes"))
                return ReadAvailableKilobytes() / 1024f;
            if (IsCounter("LogicalDisk", "Free Megabytes"))
                return new DriveInfo(InstanceName).TotalFreeSpace / 1024f / 1024f;
            if (IsCounter("Network Interface", "Bytes Total/sec"))
            {
                // { bytes received and sent, time in ticks }; the first call returns 0, as for processor time.
                var network = new[] { ReadNetworkBytes(), Stopwatch.GetTimestamp() };
                var previous = _lastNetworkSample;
                _lastNetworkSample = network;
                if (previous == null || network[1] <= previous[1])
                    return 0f;
                return (network[0] - previous[0]) * (float)Stopwatch.Frequency / (network[1] - previous[1]);
            }
            if (!IsProcessorTime)
                return Read().Raw;

            var sample = ReadCpuSample();
            var last = _lastCpuSample;
            _lastCpuSample = sample;
            if (last == null || sample[0] <= last[0])
                return 0f;
            return 100f * (sample[1] - last[1]) / (sample[0] - last[0]);
        }

        public void Close()
        {
            Dispose();
        }

        private Value Read()
        {
            if (IsProcessorTime)
                throw new InvalidOperationException("The counter '" + CounterName + "' has no raw value here; use NextValue.");
            if (CustomCounters.TryGetValue(_key, out var value))
                return value;
            if (_readOnly)
                throw new InvalidOperationException("Counter '" + CounterName + "' does not exist in the specified category '" + CategoryName + "'.");
            return Writable();
        }

        private Value Writable()
        {
            if (_readOnly)
                throw new InvalidOperationException("Cannot update Performance Counter, this object has been initialized as ReadOnly.");
            if (IsProcessorTime)
                throw new InvalidOperationException("The requested Performance Counter is not a custom counter, it has to be initialized as ReadOnly.");
            return CustomCounters.GetOrAdd(_key, _ => new Value());
        }

        private bool IsCounter(string category, string counter) =>
            string.Equals(CategoryName, category, StringComparison.OrdinalIgnoreCase) &&
            string.Equals(CounterName, counter, StringComparison.OrdinalIgnoreCase);

        private static long ReadAvailableKilobytes()
        {
            var line = File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemAvailable:", StringComparison.Ordinal));
            return long.Parse(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]);
        }

        /// <summary>Bytes received plus bytes sent by the interface that the instance names, from /proc/net/dev.</summary>
        private long ReadNetworkBytes()
        {
            foreach (var line in File.ReadLines("/proc/net/dev").Skip(2))
            {
                var separator = line.IndexOf(':');
                if (separator > 0 && line.Substring(0, separator).Trim() == InstanceName)
                {
                    var fields = line.Substring(separator + 1).Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    return long.Parse(fields[0]) + long.Parse(fields[8]);
                }
            }

            throw new InvalidOperationException("Instance '" + InstanceName + "' does not exist in the specified Category.");
        }

        /// <summary>Returns { total time, busy time } of the instance ("_Total" or a CPU number) from /proc/stat.</summary>
        private long[] ReadCpuSample()
        {
            var cpu = string.IsNullOrEmpty(InstanceName) || InstanceName == "_Total" ? "cpu" : "cpu" + InstanceName;
            var line = File.ReadLines("/proc/stat").FirstOrDefault(l => l.Split(' ', StringSplitOptions.RemoveEmptyEntries)[0] == cpu);
            if (line == null)
                throw new InvalidOperationException("Instance '" + InstanceName + "' does not exist in the specified Category.");

            // user nice system idle iowait irq softirq steal
            var fields = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Skip(1).Take(8).Select(long.Parse).ToArray();
            var total = fields.Sum();
            var idle = fields[3] + (fields.Length > 4 ? fields[4] : 0);
            return new[] { total, total - idle };
        }
    }
}
