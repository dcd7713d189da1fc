/*
 * Result of an event-log operation: a status message, a result enum and the list of matching
 * entries.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.Api.EventViewer
{
    public sealed class EventViewerResultModel
    {
        public string OperationMessage { get; set; }
        public EventViewerOperationResult OperationResult { get; set; }
        public List<EventViewerData> Value { get; set; }
        internal static EventViewerResultModel Sample => new EventViewerResultModel
        {
            OperationMessage = "Success",
            OperationResult = EventViewerOperationResult.Success,
            Value = new List<EventViewerData>()
            {
                new EventViewerData()
                {
                    // Uses local `DateTime.Now`, unlike the health samples, which use `UtcNow`.
                    DateAndTime = System.DateTime.Now,
                    EventId = 200, Level = "Error",
                    Message = "Error message",
                    Source = "AgentWatchDog",
                    TaskCategory = "Security System Extension"
                }
            }
        };
    }
}
