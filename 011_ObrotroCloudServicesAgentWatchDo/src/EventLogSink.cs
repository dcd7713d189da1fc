/*
 * Writes semantic logging events to a Windows event log. OnNext formats each event with the given
 * formatter and reads the eventId and categoryId fields from the payload by name. It writes an
 * entry only when a non-zero event id was found, and the entry's severity comes from the event
 * level. Errors and completion from the observed stream are ignored.
 */
using System;
using System.Diagnostics;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Utility;

namespace Obrotro.CloudServices.AgentWatchDog
{
  public sealed class EventLogSink : IObserver<EventEntry>
  {
    private readonly EventLog _eventLog;
    private readonly IEventTextFormatter _formatter;

    public EventLogSink(EventLog eventLog, IEventTextFormatter formatter)
    {
      _eventLog = eventLog;
      _formatter = formatter;
    }

    public void OnNext(EventEntry value)
    {
      // A null result from the formatter skips the event entirely.
      var result = value.TryFormatAsString(_formatter);

      if (result == null)
        return;

      short category = 0;
      int eventId = 0;

      var schemaPayload = value.Schema.Payload;
      for (int i = 0; i < schemaPayload.Length; i++)
      {
        // Payload values line up with schema names by index. The casts unbox, so eventId must be a
        // boxed int and categoryId a boxed short, or an InvalidCastException is thrown.
        switch (schemaPayload[i])
        {
          case "eventId":
            eventId = (int)value.Payload[i];
            break;
          case "categoryId":
            category = (short)value.Payload[i];
            break;
        }
      }

      // 0 -> normal logging, no eventId from EventSource
      if (eventId == 0)
        return;

      var entryType = ConvertToEventEntryType(value.Schema.Level);
      _eventLog.WriteEntry(value.FormattedMessage, entryType, eventId, category);
    }

    /// <summary>
    /// Critical and Error map to Error, Warning maps to Warning, and LogAlways, Informational and
    /// Verbose map to Information; any other value falls back to Error.
    /// </summary>
    private static EventLogEntryType ConvertToEventEntryType(System.Diagnostics.Tracing.EventLevel eventLevel)
    {
      switch (eventLevel)
      {
        case System.Diagnostics.Tracing.EventLevel.Critical:
        case System.Diagnostics.Tracing.EventLevel.Error:
          return EventLogEntryType.Error;

        case System.Diagnostics.Tracing.EventLevel.Warning:
          return EventLogEntryType.Warning;

        case System.Diagnostics.Tracing.EventLevel.LogAlways:
        case System.Diagnostics.Tracing.EventLevel.Informational:
        case System.Diagnostics.Tracing.EventLevel.Verbose:
          return EventLogEntryType.Information;

        default:
          return EventLogEntryType.Error;
      }
    }

    public void OnError(Exception error)
    {
    }

    public void OnCompleted()
    {
    }
  }
}
