/*
 * Writes log messages to a Windows event log as JSON that pairs each message with the current
 * transaction id, and turns such entries back into objects. Every level funnels through
 * BuildLogEntry and uses one event id and category. Verbose shares the Information entry type, and
 * Critical shares Error. EventLogEntry.Parse is the reverse step and falls back to the raw text
 * when an entry is not valid JSON.
 */
namespace Obrotro.CloudServices.AutoUpdater.Core.Tools
{
    using System;
    using System.Diagnostics;
    using AgentFoundation.Common.Logging;

    public sealed class EventLogEntry
    {
        public string Message { get; set; }

        public string TransactionId { get; set; }

        /// <summary>
        /// A plain-text message makes the deserializer throw, and the text is kept as Message with
        /// TransactionId left null.
        /// </summary>
        public static EventLogEntry Parse(string message)
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.DeserializeObject<EventLogEntry>(message);
            }
            catch (Exception)
            {
                return new EventLogEntry
                {
                    Message = message
                };
            }
        }
    }

    public sealed class EventLogger : ILogger
    {
        /// <summary>
        /// With one id and category for all levels, entries differ only by entry type and JSON
        /// content.
        /// </summary>
        private const int LogEventId = 101;
        private const short LogEventCategory = 1;

        private readonly EventLog _eventLog;
        private readonly ITransactionContext _transactionContext;

        public EventLogger(string logName, string source, ITransactionContext transactionContext)
        {
            // Entries are written under this Source name; the log name and source are used exactly
            // as passed in.
            this._eventLog = new EventLog(logName)
            {
                Source = source
            };
            this._transactionContext = transactionContext;
        }

        public void Verbose(string format, params object[] args)
        {
            // string.Format throws when the format refers to more arguments than were supplied;
            // the exception reaches the caller and nothing is written.
            this._eventLog.WriteEntry(BuildLogEntry(string.Format(format, args)), EventLogEntryType.Information, LogEventId, LogEventCategory);
        }

        public void Verbose(string message)
        {
            this._eventLog.WriteEntry(BuildLogEntry(message), EventLogEntryType.Information, LogEventId, LogEventCategory);
        }

        public void Information(string format, params object[] args)
        {
            this._eventLog.WriteEntry(BuildLogEntry(string.Format(format, args)), EventLogEntryType.Information, LogEventId, LogEventCategory);
        }

        public void Information(string message)
        {
            this._eventLog.WriteEntry(BuildLogEntry(message), EventLogEntryType.Information, LogEventId, LogEventCategory);
        }

        public void Warning(string format, params object[] args)
        {
            this._eventLog.WriteEntry(BuildLogEntry(string.Format(format, args)), EventLogEntryType.Warning, LogEventId, LogEventCategory);
        }

        public void Warning(string message)
        {
            this._eventLog.WriteEntry(BuildLogEntry(message), EventLogEntryType.Warning, LogEventId, LogEventCategory);
        }

        public void Error(string format, params object[] args)
        {
            this._eventLog.WriteEntry(BuildLogEntry(string.Format(format, args)), EventLogEntryType.Error, LogEventId, LogEventCategory);
        }

        public void Error(string message)
        {
            this._eventLog.WriteEntry(BuildLogEntry(message), EventLogEntryType.Error, LogEventId, LogEventCategory);
        }

        public void Critical(string format, params object[] args)
        {
            // Event logs have no critical entry type, so Critical messages are written as Error.
            this._eventLog.WriteEntry(BuildLogEntry(string.Format(format, args)), EventLogEntryType.Error, LogEventId, LogEventCategory);
        }

        public void Critical(string message)
        {
            this._eventLog.WriteEntry(BuildLogEntry(message), EventLogEntryType.Error, LogEventId, LogEventCategory);
        }

        /// <summary>
        /// The transaction id is read on each write, so an entry carries the id that is current at
        /// that moment.
        /// </summary>
        private string BuildLogEntry(string message)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(new EventLogEntry
                {
                    Message = message, 
                    TransactionId = this._transactionContext.Id
                }
            );
        }
    }
}
