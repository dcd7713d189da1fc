// Stand-in for the sampling of a running PLA data collector set: while the set runs, each performance counter collector
// of it samples its counters ("Counter" elements of its XML, every "SampleInterval" seconds) from the performance
// counter stand-in (System.Diagnostics.PerformanceCounter of Obrotro.Stubs.Windows) and writes the samples to
// "<RootPath>/<FileName>.csv" in the form of a PDH CSV log: a header with the counter paths behind the machine name,
// then one row per sample, its UTC time first. Sampling runs in the process that started the set and ends when the set
// is stopped or deleted, from any process.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;

namespace PlaLibrary
{
    internal sealed class CounterSampler : IDisposable
    {
        private static readonly ConcurrentDictionary<string, CounterSampler> Running = new ConcurrentDictionary<string, CounterSampler>(StringComparer.OrdinalIgnoreCase);
        private static readonly Regex CounterPath = new Regex(@"^\\(?<category>[^\\(]+)(\((?<instance>.*)\))?\\(?<counter>[^\\]+)$");

        private readonly string _setName;
        private readonly List<Timer> _timers = new List<Timer>();

        private CounterSampler(StoredSet set)
        {
            _setName = set.Name;
            foreach (var collector in set.Collectors)
            {
                var xml = XElement.Parse(collector.Xml);
                if ((int?)xml.Element("LogFileFormat") is int format && format != DataCollectorFileFormat.plaCsv)
                {
                    continue;
                }

                var log = new CounterLog(Path.Combine(set.RootPath ?? string.Empty, (collector.FileName ?? collector.Name) + ".csv"),
                    xml.Elements("Counter").Select(c => c.Value).ToList(), collector, set.SegmentMaxSize);
                var interval = TimeSpan.FromSeconds(Math.Max(1, (int?)xml.Element("SampleInterval") ?? 15));
                _timers.Add(new Timer(_ => Sample(log), null, TimeSpan.Zero, interval));
            }
        }

        /// <summary>Starts sampling the set, in place of any sampling of it that this process already runs.</summary>
        public static void Start(StoredSet set)
        {
            var sampler = new CounterSampler(set);
            Running.AddOrUpdate(set.Name, sampler, (name, earlier) =>
            {
                earlier.Dispose();
                return sampler;
            });
        }

        public static void Stop(string name)
        {
            if (Running.TryRemove(name, out var sampler))
            {
                sampler.Dispose();
            }
        }

        public void Dispose()
        {
            lock (_timers)
            {
                _timers.ForEach(t => t.Dispose());
                _timers.Clear();
            }
        }

        private void Sample(CounterLog log)
        {
            lock (_timers)
            {
                if (_timers.Count == 0)
                {
                    return;
                }

                if (SetStore.Read(_setName)?.Status != DataCollectorSetStatus.plaRunning)
                {
                    Running.TryRemove(new KeyValuePair<string, CounterSampler>(_setName, this));
                    _timers.ForEach(t => t.Dispose());
                    _timers.Clear();
                    return;
                }

                log.Write();
            }
        }

        /// <summary>The log file of one collector and the counters it samples.</summary>
        private sealed class CounterLog
        {
            private readonly string _path;
            private readonly List<string> _paths;
            private readonly List<System.Diagnostics.PerformanceCounter> _counters;
            private readonly long _maxBytes;
            private readonly bool _circular;
            private readonly bool _append;
            private bool _started;

            public CounterLog(string path, List<string> paths, StoredCollector collector, uint segmentMaxSizeMb)
            {
                _path = path;
                _paths = paths;
                _counters = paths.Select(p =>
                {
                    var match = CounterPath.Match(p);
                    return match.Success
                        ? new System.Diagnostics.PerformanceCounter(match.Groups["category"].Value, match.Groups["counter"].Value, match.Groups["instance"].Value, true)
                        : null;
                }).ToList();
                _maxBytes = segmentMaxSizeMb * 1024L * 1024L;
                _circular = collector.LogCircular;
                _append = collector.LogAppend;
            }

            public void Write()
            {
                var header = Quote("(PDH-CSV 4.0) (Coordinated Universal Time)(0)") + string.Concat(_paths.Select(p => "," + Quote(@"\\" + Environment.MachineName + p)));
                var row = Quote(DateTime.UtcNow.ToString("MM/dd/yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture)) + string.Concat(_counters.Select(c => "," + Quote(Read(c))));

                // A new run starts the file again unless it appends to a log of the same counters; a circular log starts
                // again when it reaches the set's segment size.
                var restart = !File.Exists(_path)
                    || (!_started && (!_append || File.ReadLines(_path).FirstOrDefault() != header))
                    || (_circular && _maxBytes > 0 && new FileInfo(_path).Length >= _maxBytes);
                _started = true;
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
                if (restart)
                {
                    File.WriteAllText(_path, header + "\r\n");
                }

                File.AppendAllText(_path, row + "\r\n");
            }

            /// <summary>A counter that cannot be read leaves its field blank, as PDH does.</summary>
            private static string Read(System.Diagnostics.PerformanceCounter counter)
            {
                try
                {
                    return counter == null ? " " : counter.NextValue().ToString(CultureInfo.InvariantCulture);
                }
                catch (Exception)
                {
                    return " ";
                }
            }

            private static string Quote(string value) => "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
