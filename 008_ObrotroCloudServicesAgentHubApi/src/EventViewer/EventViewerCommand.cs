/*
 * Command sent to run an event-log operation: the `Operation` plus the same filter fields as the
 * edge-server model, here without validation attributes.
 */
namespace Obrotro.CloudServices.AgentHub.Api.EventViewer
{
    public sealed class EventViewerCommand
    {
        public EventViewerOperation Operation { get; set; }
        public string LogName { get; set; }
        public string Level { get; set; }
        public int Days { get; set; }
        public string Source { get; set; }
        public string TaskCategory { get; set; }
        public int EventId { get; set; }
        public string Message { get; set; }
    }
}
