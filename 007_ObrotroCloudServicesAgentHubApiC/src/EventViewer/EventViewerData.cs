/*
 * One event log record: level, timestamp, source, event id, task category and message.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.EventViewer;

using System;

public sealed class EventViewerData
{
    public string Level { get; set; }
    
    public DateTime DateAndTime { get; set; }
    
    public string Source { get; set; }
    
    /// <summary>
    /// A long, wider than the int event id in the command models.
    /// </summary>
    public long EventId { get; set; }
    
    public string TaskCategory { get; set; }
    
    public string Message { get; set; }
}
