namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Enum to hold various service status types
    /// </summary>
    public enum ServiceStatusType
    {
        /// <summary>
        /// Represents the enum for service status None.
        /// </summary>
        None,

        /// <summary>
        /// Represents the enum for service status Stopped.
        /// </summary>
        Stopped,

        /// <summary>
        /// Represents the enum for service status StartPending.
        /// </summary>
        StartPending,

        /// <summary>
        /// Represents the enum for service status StopPending.
        /// </summary>
        StopPending,

        /// <summary>
        /// Represents the enum for service status Running.
        /// </summary>
        Running,

        /// <summary>
        /// Represents the enum for service status ContinuePending.
        /// </summary>
        ContinuePending,

        /// <summary>
        /// Represents the enum for service status PausePending.
        /// </summary>
        PausePending,

        /// <summary>
        /// Represents the enum for service status Paused.
        /// </summary>
        Paused,

        /// <summary>
        /// Represents the enum for service status Restarting.
        /// </summary>
        Restarting,
    }
}
