/*
 * Carries the same event log fields as EdgeServerEventViewerModel plus the operation to perform.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.EventViewer;

public sealed class EventViewerCommand
{
    public EventViewerOperation Operation { get; set; }
    
    public string LogName { get; set; }
    
    public string Level { get; set; }
    
    /// <summary>
    /// A plain int, so an unset day count is zero.
    /// </summary>
    public int Days { get; set; }
    
    public string Source { get; set; }
    
    public string TaskCategory { get; set; }

    public int EventId { get; set; }
    
    public string Message { get; set; }
}
