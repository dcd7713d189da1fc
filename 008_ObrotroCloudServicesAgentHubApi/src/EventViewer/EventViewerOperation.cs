namespace Obrotro.CloudServices.AgentHub.Api.EventViewer
{
    /// <summary>
    /// All possible Event log operations: GetValue, SetValue
    /// </summary>
    public enum EventViewerOperation
    {
        /// <summary>
        /// Explicit zero for GetValue.
        /// </summary>
        GetValue  = 0,
        SetValue
    }
}
