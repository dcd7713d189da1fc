namespace Obrotro.CloudServices.AgentHub.Api.EventViewer
{
    /// <summary>
    /// All EventViewer operations (read, create and delete) will return this result.
    /// </summary>
    public enum EventViewerOperationResult
    {
        /// <summary>
        /// Zero means success.
        /// </summary>
        Success = 0,
        Error = 1
    }
}
