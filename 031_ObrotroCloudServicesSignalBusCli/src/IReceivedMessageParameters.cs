using Obrotro.CloudServices.SignalBus.Client.Models;

namespace Obrotro.CloudServices.SignalBus.Client
{
    /// <summary>
    /// Parameters passed to a listener; Reply is meant for request messages that carry a reply
    /// address.
    /// </summary>
    public interface IReceivedMessageParameters
    {
        /// <summary>
        /// The message being sent to a listener.
        /// </summary>
        Message Request { get; }

        /// <summary>
        /// For request messages that supply a reply address, this will provide a reply service for sending the reply.
        /// </summary>
        ReplyContext Reply { get; }
    }
}
