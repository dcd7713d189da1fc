/*
 * Text formatter that writes an event's already formatted message unchanged, with no prefix and no
 * trailing newline.
 */
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging;
using Microsoft.Practices.EnterpriseLibrary.SemanticLogging.Formatters;

namespace Obrotro.CloudServices.AgentWatchDog
{
  internal sealed class EventLogFormatter : IEventTextFormatter
  {
    public void WriteEvent(EventEntry eventEntry, TextWriter writer)
    {
      writer.Write(eventEntry.FormattedMessage);
    }
  }
}
