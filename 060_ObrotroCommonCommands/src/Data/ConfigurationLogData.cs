namespace Obrotro.Common.Commands.Data
{
    using System;

    /// <summary>
    /// One entry of the configuration log report, as Get-CtxConfigurationLogReport returns it.
    /// </summary>
    public sealed class CtxConfigurationLogEntry
    {
        public string EntryId { get; internal set; }

        public DateTime Date { get; internal set; }

        public string Account { get; internal set; }

        /// <summary>
        /// Null for a log event that is neither an admin task nor a log creation or clearing.
        /// </summary>
        public LogTaskType? TaskType { get; internal set; }

        public LogItemType ItemType { get; internal set; }

        public string ItemName { get; internal set; }

        public string Description { get; internal set; }

        public LogPropertyDetail[] Details { get; internal set; }

        public LogReference[] References { get; internal set; }

        public override string ToString()
        {
            return EntryId;
        }
    }

    /// <summary>
    /// One changed property of a log entry.
    /// </summary>
    public class LogPropertyDetail
    {
        public string PropertyName { get; internal set; }

        public string OldValue { get; internal set; }

        public string NewValue { get; internal set; }

        public override string ToString()
        {
            return PropertyName;
        }
    }

    /// <summary>
    /// The names added to and removed from one kind of reference of a logged item.
    /// </summary>
    public class LogReference
    {
        public string ReferenceType { get; internal set; }

        public string[] Added { get; internal set; }

        public string[] Removed { get; internal set; }

        public override string ToString()
        {
            return ReferenceType;
        }
    }

    /// <summary>
    /// The task an entry logs; the values of Added, Modified and Removed are the log's admin task
    /// types.
    /// </summary>
    public enum LogTaskType
    {
        None = 0,
        Added = 1,
        Modified = 2,
        Removed = 3,
        Cleared = 4
    }

    /// <summary>
    /// The type of a logged item; the values are the log's object types (LogObjectType), which the
    /// report filters on.
    /// </summary>
    public enum LogItemType
    {
        Application = 0,
        Farm = 4,
        FileAssociation = 5,
        Folder = 6,
        Printer = 8,
        Server = 9,
        ServerGroup = 10,
        User = 11,
        Policy = 12,
        LoadManager = 14,
        VipFarmRange = 15,
        VipServerRange = 16,
        PrinterDriver = 17,
        Database = 18,
        Zone = 19,
        ConfigurationLog = 20,
        Worker = 21
    }
}
