using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api.Messaging
{
    /// <summary>
    /// All service bus message defines a state to follow.
    /// </summary>
    public enum MessageState
    {
        /// <summary>
        /// Expired is 0 and is the default.
        /// </summary>
        Expired,
        RemoteProcessing,
        Succeeded,
        Unprocessed,
        Failed
    }


}
