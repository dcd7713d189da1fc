// Stand-in for the Windows event log (System.Diagnostics.EventLog, EventLogEntry, EventLogEntryType):
// each log is a file of JSON lines in the "eventlog" folder of the stand-in state folder
// (OBROTRO_WINDOWS_STATE_DIR), so that separate processes write to and read the same log.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text.Json;
using System.Threading;
using Obrotro.Stubs.Windows;

namespace System.Diagnostics
{
    public enum EventLogEntryType
    {
        Error = 1,
        Warning = 2,
        Information = 4,
        SuccessAudit = 8,
        FailureAudit = 16
    }

    public class EventLog : Component
    {
        /// <summary>
        /// The framework's parameterless constructor leaves Log empty and lets the registered
        /// source decide the log; this stub names Application outright.
        /// </summary>
        public EventLog() : this("Application")
        {
        }

        public EventLog(string logName)
        {
            Log = logName;
        }

        public string Log { get; set; }

        public string Source { get; set; }

        public EventLogEntryCollection Entries => new EventLogEntryCollection(EventLogStore.Read(Log));

        public void WriteEntry(string message)
        {
            WriteEntry(message, EventLogEntryType.Information, 0, 0);
        }

        public void WriteEntry(string message, EventLogEntryType type)
        {
            WriteEntry(message, type, 0, 0);
        }

        public void WriteEntry(string message, EventLogEntryType type, int eventID)
        {
            WriteEntry(message, type, eventID, 0);
        }

        /// <summary>
        /// Unlike Windows, writing here neither registers Source as an event source nor limits the
        /// message length; any nonempty Source is accepted, and the entry goes to the file named by
        /// Log.
        /// </summary>
        public void WriteEntry(string message, EventLogEntryType type, int eventID, short category)
        {
            if (string.IsNullOrEmpty(Source))
                throw new ArgumentException("Source property was not set before writing to the event log.");
            if (eventID < 0 || eventID > ushort.MaxValue)
                throw new ArgumentException("Invalid eventID value '" + eventID + "'. It must be in the range between '0' and '65535'.");

            EventLogStore.Append(Log, new EventLogStore.Record
            {
                Source = Source,
                InstanceId = eventID,
                CategoryNumber = category,
                EntryType = type,
                Message = message ?? string.Empty,
                Time = DateTime.Now
            });
        }
    }

    /// <summary>
    /// The framework's collection also has an indexer and CopyTo; here entries are reached only by
    /// enumeration.
    /// </summary>
    public sealed class EventLogEntryCollection : IEnumerable
    {
        private readonly List<EventLogEntry> _entries;

        internal EventLogEntryCollection(List<EventLogEntry> entries)
        {
            _entries = entries;
        }

        public int Count => _entries.Count;

        public IEnumerator GetEnumerator() => _entries.GetEnumerator();
    }

    public sealed class EventLogEntry
    {
        internal EventLogEntry(EventLogStore.Record record)
        {
            Source = record.Source;
            InstanceId = record.InstanceId;
            // Without a category message file Windows shows the number in brackets, and "None" for 0.
            Category = record.CategoryNumber == 0 ? "None" : "(" + record.CategoryNumber + ")";
            EntryType = record.EntryType;
            Message = record.Message;
            TimeGenerated = record.Time;
            TimeWritten = record.Time;
        }

        public string Source { get; }

        public long InstanceId { get; }

        public string Category { get; }

        public EventLogEntryType EntryType { get; }

        public string Message { get; }

        public DateTime TimeGenerated { get; }

        public DateTime TimeWritten { get; }
    }

    internal static class EventLogStore
    {
        internal sealed class Record
        {
            public string Source { get; set; }
            public long InstanceId { get; set; }
            public short CategoryNumber { get; set; }
            public EventLogEntryType EntryType { get; set; }
            public string Message { get; set; }
            public DateTime Time { get; set; }
        }

        private static string PathOf(string logName) =>
            Path.Combine(StubState.Folder("eventlog"), StubState.SafeFileName(string.IsNullOrEmpty(logName) ? "Application" : logName) + ".log");

        public static void Append(string logName, Record record)
        {
            var line = JsonSerializer.Serialize(record) + Environment.NewLine;
            Retry(() =>
            {
                // Exclusive while appending, so lines of separate processes do not interleave.
                using (var stream = new FileStream(PathOf(logName), FileMode.Append, FileAccess.Write, FileShare.None))
                using (var writer = new StreamWriter(stream))
                {
                    writer.Write(line);
                }
            });
        }

        public static List<EventLogEntry> Read(string logName)
        {
            var entries = new List<EventLogEntry>();
            var path = PathOf(logName);
            if (!File.Exists(path))
                return entries;

            string[] lines = null;
            Retry(() =>
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream))
                {
                    lines = reader.ReadToEnd().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                }
            });

            foreach (var line in lines)
            {
                entries.Add(new EventLogEntry(JsonSerializer.Deserialize<Record>(line)));
            }

            return entries;
        }

        private static void Retry(Action action)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    action();
                    return;
                }
                catch (IOException) when (attempt < 50)
                {
                    Thread.Sleep(20);
                }
            }
        }
    }
}
