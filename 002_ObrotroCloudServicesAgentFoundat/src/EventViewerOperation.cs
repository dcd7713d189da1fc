namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Enum to hold event viewer operations values.
    /// </summary>
    public enum EventViewerOperation
    {
        /// <summary>
        /// Get event viewer values.
        /// </summary>
        GetValue,

        /// <summary>
        /// Set event viewer values.
        /// </summary>
        SetValue
    }
}
