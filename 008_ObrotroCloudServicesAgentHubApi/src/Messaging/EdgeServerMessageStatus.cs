namespace Obrotro.CloudServices.AgentHub.Api.Messaging
{
    /// <summary>
    /// Describes a message's status for Agent Hub UI
    /// </summary>
    public enum EdgeServerMessageStatus
    {
        /// <summary>
        /// Failed is 0, so an unset value reads as failed.
        /// </summary>
        Failed,
        Succeeded,
        InProgress,
    }
}
