// Stands in for the Enterprise Library Semantic Logging Application Block (Microsoft.Practices.EnterpriseLibrary.SemanticLogging):
// an EventSource event as the block hands it to a sink, the text formatter contract, and the formatting helper a sink calls.
using System;
using System.Collections.ObjectModel;
using System.Diagnostics.Tracing;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging
{
    /// <summary>
    /// What an event declares: its level and the names of its payload values, in payload order.
    /// </summary>
    public sealed class EventSchema
    {
        public EventSchema(EventLevel level, string[] payload)
        {
            Level = level;
            Payload = payload ?? Array.Empty<string>();
        }

        public EventLevel Level { get; }

        public string[] Payload { get; }
    }

    /// <summary>
    /// One written event: its formatted message and payload values, lined up by index with the schema's payload names.
    /// </summary>
    public sealed class EventEntry
    {
        public EventEntry(string formattedMessage, ReadOnlyCollection<object> payload, EventSchema schema)
        {
            FormattedMessage = formattedMessage;
            Payload = payload ?? new ReadOnlyCollection<object>(Array.Empty<object>());
            Schema = schema;
        }

        public string FormattedMessage { get; }

        public ReadOnlyCollection<object> Payload { get; }

        public EventSchema Schema { get; }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters
{
    /// <summary>
    /// Writes an event as text.
    /// </summary>
    public interface IEventTextFormatter
    {
        void WriteEvent(EventEntry eventEntry, TextWriter writer);
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Utility
{
    public static class EventEntryExtensions
    {
        /// <summary>
        /// The event as the formatter writes it, or null when the formatter fails.
        /// </summary>
        public static string TryFormatAsString(this EventEntry entry, IEventTextFormatter formatter)
        {
            try
            {
                using (var writer = new StringWriter())
                {
                    formatter.WriteEvent(entry, writer);
                    return writer.ToString();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
