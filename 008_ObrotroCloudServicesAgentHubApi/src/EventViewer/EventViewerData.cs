/*
 * One returned event-log entry. `EventId` is a `long` here, while the filter models use `int`.
 */
using System;

namespace Obrotro.CloudServices.AgentHub.Api.EventViewer
{
    public sealed class EventViewerData
    {
        public string Level { get; set; }
        public DateTime DateAndTime { get; set; }
        public string Source { get; set; }
        public long EventId { get; set; }
        public string TaskCategory { get; set; }
        public string Message { get; set; }
    }
}
