// Stand-in for the data collector sets of Performance Logs and Alerts (PlaLibrary: DataCollectorSet,
// DataCollectorSetCollection and the collector interfaces), with the members the code calls. Each committed set is a
// JSON file "pla/<name>.json" in the Windows stand-in state folder (OBROTRO_WINDOWS_STATE_DIR, default
// <temp>/obrotro-windows) holding its properties, its collectors and whether it runs, so that one process can commit a
// set and another query, start, stop or delete it. A started set samples its counters, see CounterSampler.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.Json;

namespace PlaLibrary
{
    public enum DataCollectorSetStatus
    {
        plaStopped = 0,
        plaRunning = 1,
        plaCompiling = 2,
        plaPending = 3,
        plaUndefined = 4
    }

    /// <summary>
    /// Lacks the real flags plaValidateOnly, plaUpdateRunningInstance and plaFlushTrace.
    /// </summary>
    public enum CommitMode
    {
        plaCreateNew = 1,
        plaModify = 2,
        plaCreateOrModify = 3
    }

    /// <summary>
    /// Holds four of the real AutoPathFormat members; others, such as plaYearMonthDay and
    /// plaSerialNumber, are absent.
    /// </summary>
    public enum AutoPathFormat
    {
        plaNone = 0,
        plaPattern = 1,
        plaComputer = 2,
        plaMonthDayHour = 256
    }

    /// <summary>Log file formats of a performance counter collector.</summary>
    public static class DataCollectorFileFormat
    {
        public const int plaCsv = 0;
        public const int plaTsv = 1;
        public const int plaSql = 2;
        public const int plaBinary = 3;
    }

    /// <summary>Validation results of a collector read from XML; the stand-in reports none.</summary>
    public interface IValueMap
    {
        int Count { get; }
    }

    public interface IDataCollector
    {
        string name { get; set; }
        string FileName { get; set; }
        AutoPathFormat FileNameFormat { get; set; }
        string LatestOutputLocation { get; set; }
        bool LogAppend { get; set; }
        bool LogCircular { get; set; }
        bool LogOverwrite { get; set; }
    }

    public interface IDataCollectorCollection : IEnumerable
    {
        int Count { get; }
        IDataCollector CreateDataCollectorFromXml(string bstrXml, out IValueMap pValidation);
        void Add(object collector);
    }

    public interface IDataCollectorSet
    {
        string name { get; }
        string DisplayName { get; set; }
        string RootPath { get; set; }
        uint SegmentMaxSize { get; set; }
        DataCollectorSetStatus Status { get; }
        IDataCollectorCollection DataCollectors { get; }
        IValueMap Commit(string name, string server, CommitMode mode);
        void Query(string name, string server);
        void Delete();
        void start(bool synchronous);
        void Stop(bool synchronous);
    }

    public interface IDataCollectorSetCollection : IEnumerable
    {
        int Count { get; }
        void GetDataCollectorSets(string server, string filter);
    }

    internal sealed class StoredCollector
    {
        public string Name { get; set; }
        public string Xml { get; set; }
        public string FileName { get; set; }
        public AutoPathFormat FileNameFormat { get; set; }
        public string LatestOutputLocation { get; set; }
        public bool LogAppend { get; set; }
        public bool LogCircular { get; set; }
        public bool LogOverwrite { get; set; }
    }

    internal sealed class StoredSet
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string RootPath { get; set; }
        public uint SegmentMaxSize { get; set; }
        public DataCollectorSetStatus Status { get; set; }
        public List<StoredCollector> Collectors { get; set; } = new List<StoredCollector>();
    }

    internal static class SetStore
    {
        /// <summary>PLA_E_DCS_NOT_FOUND: no set has the name.</summary>
        public const int NotFound = unchecked((int)0x80300002);

        /// <summary>PLA_E_DCS_IN_USE: the set runs.</summary>
        public const int InUse = unchecked((int)0x803000AA);

        /// <summary>PLA_E_DCS_ALREADY_EXISTS.</summary>
        public const int AlreadyExists = unchecked((int)0x803000B7);

        public static string Folder
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("OBROTRO_WINDOWS_STATE_DIR");
                if (string.IsNullOrEmpty(root))
                {
                    root = Path.Combine(Path.GetTempPath(), "obrotro-windows");
                }

                return Directory.CreateDirectory(Path.Combine(root, "pla")).FullName;
            }
        }

        private static string PathOf(string name)
        {
            foreach (var c in Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }

            return Path.Combine(Folder, name + ".json");
        }

        public static StoredSet Read(string name)
        {
            var path = PathOf(name ?? string.Empty);
            return File.Exists(path) ? JsonSerializer.Deserialize<StoredSet>(File.ReadAllText(path)) : null;
        }

        public static IEnumerable<StoredSet> ReadAll() =>
            Directory.GetFiles(Folder, "*.json").Select(f => JsonSerializer.Deserialize<StoredSet>(File.ReadAllText(f)));

        public static void Write(StoredSet set)
        {
            var path = PathOf(set.Name);
            var pending = path + "." + Environment.ProcessId + ".tmp";
            File.WriteAllText(pending, JsonSerializer.Serialize(set, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(pending, path, true);
        }

        public static void Delete(string name) => File.Delete(PathOf(name));
    }

    internal sealed class DataCollector : IDataCollector
    {
        public string Xml { get; set; }
        public string name { get; set; }
        public string FileName { get; set; }
        public AutoPathFormat FileNameFormat { get; set; }
        public string LatestOutputLocation { get; set; }
        public bool LogAppend { get; set; }
        public bool LogCircular { get; set; }
        public bool LogOverwrite { get; set; }
    }

    internal sealed class ValueMap : IValueMap
    {
        public int Count => 0;
    }

    internal sealed class DataCollectorCollection : IDataCollectorCollection
    {
        private readonly List<DataCollector> _collectors = new List<DataCollector>();

        public int Count => _collectors.Count;

        internal List<DataCollector> Items => _collectors;

        /// <summary>The XML must be well formed; it is kept as given.</summary>
        public IDataCollector CreateDataCollectorFromXml(string bstrXml, out IValueMap pValidation)
        {
            // Only checks that the XML is well formed. Unlike PLA, it does not read the collector
            // type or properties from it, so name, FileName and the log flags stay unset, and
            // pValidation is always empty.
            try
            {
                System.Xml.Linq.XElement.Parse(bstrXml);
            }
            catch (System.Xml.XmlException ex)
            {
                throw new COMException("The data collector XML is not valid: " + ex.Message, unchecked((int)0x80300113));
            }

            pValidation = new ValueMap();
            return new DataCollector { Xml = bstrXml };
        }

        public void Add(object collector)
        {
            // Accepts only collectors made by CreateDataCollectorFromXml; any other IDataCollector
            // throws InvalidCastException.
            _collectors.Add((DataCollector)collector);
        }

        public IEnumerator GetEnumerator() => _collectors.GetEnumerator();
    }

    /// <summary>
    /// A set is either new (properties set, then Commit) or bound to a committed set by Query or Commit.
    /// </summary>
    public class DataCollectorSet : IDataCollectorSet
    {
        private readonly DataCollectorCollection _collectors = new DataCollectorCollection();
        private string _boundName;

        public DataCollectorSet()
        {
        }

        internal DataCollectorSet(StoredSet stored)
        {
            Load(stored);
        }

        public string name { get; private set; }
        public string DisplayName { get; set; }
        public string RootPath { get; set; }
        public uint SegmentMaxSize { get; set; }
        public DataCollectorSetStatus Status { get; private set; } = DataCollectorSetStatus.plaUndefined;
        public IDataCollectorCollection DataCollectors => _collectors;

        public void Query(string name, string server)
        {
            // The server argument is ignored: sets are read from the local state folder, not from
            // PLA on that machine.
            Load(SetStore.Read(name) ?? throw new COMException("The data collector set " + name + " was not found.", SetStore.NotFound));
        }

        /// <summary>
        /// Writes this set under the name. A set that already runs keeps running; a new one is stopped.
        /// </summary>
        public IValueMap Commit(string name, string server, CommitMode mode)
        {
            var existing = SetStore.Read(name);
            if (existing != null && mode == CommitMode.plaCreateNew)
            {
                throw new COMException("The data collector set " + name + " already exists.", SetStore.AlreadyExists);
            }

            if (existing == null && mode == CommitMode.plaModify)
            {
                throw new COMException("The data collector set " + name + " was not found.", SetStore.NotFound);
            }

            var stored = new StoredSet
            {
                Name = name,
                DisplayName = DisplayName,
                RootPath = RootPath,
                SegmentMaxSize = SegmentMaxSize,
                Status = existing?.Status ?? DataCollectorSetStatus.plaStopped,
                Collectors = _collectors.Items.Select(c => new StoredCollector
                {
                    Name = c.name,
                    Xml = c.Xml,
                    FileName = c.FileName,
                    FileNameFormat = c.FileNameFormat,
                    LatestOutputLocation = c.LatestOutputLocation,
                    LogAppend = c.LogAppend,
                    LogCircular = c.LogCircular,
                    LogOverwrite = c.LogOverwrite
                }).ToList()
            };
            // Commit always returns an empty value map and writes the set as given, without PLA's
            // validation. Committing a running set leaves its sampling running with the collectors
            // it started with.
            SetStore.Write(stored);
            Load(stored);
            return new ValueMap();
        }

        public void Delete()
        {
            var stored = Bound();
            if (stored.Status == DataCollectorSetStatus.plaRunning)
            {
                throw new COMException("The data collector set " + stored.Name + " is running.", SetStore.InUse);
            }

            SetStore.Delete(stored.Name);
            _boundName = null;
            Status = DataCollectorSetStatus.plaUndefined;
        }

        /// <summary>
        /// The synchronous argument is ignored: the set counts as running as soon as its status is
        /// written. Sampling runs on timers in this process and ends with it, unlike PLA, whose
        /// service keeps collecting after the caller exits.
        /// </summary>
        public void start(bool synchronous)
        {
            var stored = Bound();
            if (stored.Status == DataCollectorSetStatus.plaRunning)
            {
                throw new COMException("The data collector set " + stored.Name + " is already running.", SetStore.InUse);
            }

            SetStatus(stored, DataCollectorSetStatus.plaRunning);
            CounterSampler.Start(stored);
        }

        public void Stop(bool synchronous)
        {
            var stored = Bound();
            SetStatus(stored, DataCollectorSetStatus.plaStopped);
            CounterSampler.Stop(stored.Name);
        }

        private void SetStatus(StoredSet stored, DataCollectorSetStatus status)
        {
            stored.Status = status;
            SetStore.Write(stored);
            Status = status;
        }

        private StoredSet Bound()
        {
            if (_boundName == null)
            {
                throw new COMException("The data collector set has not been committed or queried.", SetStore.NotFound);
            }

            return SetStore.Read(_boundName) ?? throw new COMException("The data collector set " + _boundName + " was not found.", SetStore.NotFound);
        }

        private void Load(StoredSet stored)
        {
            _boundName = stored.Name;
            name = stored.Name;
            DisplayName = stored.DisplayName;
            RootPath = stored.RootPath;
            SegmentMaxSize = stored.SegmentMaxSize;
            Status = stored.Status;
            _collectors.Items.Clear();
            _collectors.Items.AddRange(stored.Collectors.Select(c => new DataCollector
            {
                name = c.Name,
                Xml = c.Xml,
                FileName = c.FileName,
                FileNameFormat = c.FileNameFormat,
                LatestOutputLocation = c.LatestOutputLocation,
                LogAppend = c.LogAppend,
                LogCircular = c.LogCircular,
                LogOverwrite = c.LogOverwrite
            }));
        }
    }

    public class DataCollectorSetCollection : IDataCollectorSetCollection
    {
        private List<DataCollectorSet> _sets = new List<DataCollectorSet>();

        public int Count => _sets.Count;

        /// <summary>All committed sets; the server and filter are not used.</summary>
        public void GetDataCollectorSets(string server, string filter)
        {
            _sets = SetStore.ReadAll().Where(s => s != null).Select(s => new DataCollectorSet(s)).ToList();
        }

        public IEnumerator GetEnumerator() => _sets.GetEnumerator();
    }
}
