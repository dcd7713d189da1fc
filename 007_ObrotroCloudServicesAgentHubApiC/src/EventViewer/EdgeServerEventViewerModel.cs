/*
 * Holds event log fields: log name, level, a day count, source, task category, event id and
 * message, with no operation field.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.EventViewer;

public sealed class EdgeServerEventViewerModel
{
    public string LogName { get; set; }
    
    public string Level { get; set; }
    
    public int Days { get; set; }
    
    public string Source { get; set; }
    
    public string TaskCategory { get; set; }

    public int EventId { get; set; }
    
    public string Message { get; set; }
}
