/*
 * Returns an operation result and message alongside a list of EventViewerData records under Value.
 */
#nullable disable
namespace Obrotro.CloudServices.AgentHub.ApiClient.EventViewer;

using System.Collections.Generic;

public sealed class EventViewerResultModel
{
    public string OperationMessage { get; set; }
    
    public EventViewerOperationResult OperationResult { get; set; }

    public List<EventViewerData> Value { get; set; }
}
