/*
 * Reads the entries of a named event log as EventViewerData, and writes one entry described by an
 * EventViewerCommand.
 */
using System.Collections.Generic;
using Obrotro.CloudServices.AgentFoundation.Common.Models;

namespace Obrotro.CloudServices.AgentFoundation.Common.EventViewer
{
    public interface IEventViewer
    {
        List<EventViewerData> GetEventLogEntryCollection(string logName);

        void SetEventLogEntry(EventViewerCommand command);
    }
}
