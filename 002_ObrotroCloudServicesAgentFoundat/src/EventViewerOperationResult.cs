namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Enum to hold event viewer operation result.
    /// </summary>
    public enum EventViewerOperationResult
    {
        /// <summary>
        /// Operation was sucessfully.
        /// </summary>
        Success,

        /// <summary>
        ///  Operation response with error.
        /// </summary>
        Error
    }
}
