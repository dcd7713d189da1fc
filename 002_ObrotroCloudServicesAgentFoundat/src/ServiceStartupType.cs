namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Enum to hold service startup types
    /// </summary>
    public enum ServiceStartupType
    {
        /// <summary>
        /// Represents the enum for when service startup is None.
        /// </summary>
        None,

        /// <summary>
        /// Represents the enum for when the service starts with OS loader.
        /// </summary>
        Boot,

        /// <summary>
        /// Represents the enum for when the service starts automatically by Service Control Manager during system startup.
        /// </summary>
        Automatic,

        /// <summary>
        /// Represents the enum for when the service starts when a process call the method.
        /// </summary>
        Manual,

        /// <summary>
        /// Represents the enum for when the service can't be started.
        /// </summary>
        Disabled,

        /// <summary>
        /// Represents the enum for when the service starts with kernel loader.
        /// </summary>
        System,

        /// <summary>
        /// Represents the enum for when the service starts automatically, shortly after the other automatic services.
        /// </summary>
        AutomaticDelayedStart,
    }
}
