namespace Obrotro.CloudServices.AgentFoundation.Common.Models
{
    /// <summary>
    /// Reasons a reboot flag is cleared or reported; their order sets the underlying values that
    /// are serialized.
    /// </summary>
    public enum RebootReason
    {
        /// <summary>
        /// Delete the existing reboot required value.
        /// </summary>
        Deleted,

        /// <summary>
        /// Get non empty string from the reboot message value.
        /// </summary>
        Message,

        /// <summary>
        /// Zero value from the old reboot value.
        /// </summary>
        Outdated
    }
}
