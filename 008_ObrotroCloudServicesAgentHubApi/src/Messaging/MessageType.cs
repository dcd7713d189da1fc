using System;
namespace Obrotro.CloudServices.AgentHub.Api.Messaging
{
    public enum MessageType
    {
        // the empty message has a valid use case which is to do a message pump/poll on messages that are in the pending state and ready to go (can only be done via Notifications webservice)
        // the messages returned that are in a chain cannot be completed until head item processing is completed, overall this prevents queue locking while still preventing starvation of messages which would occur if it just pulled regardless
        Empty = 0,
        /// <summary>
        /// Implicit values follow Empty, starting at 1.
        /// </summary>
        GetServiceBusConnection,
        Reboot,
        Upgrade,
        Outdated,
        Configuration,
        /// <summary>
        /// Maximum value as the sentinel.
        /// </summary>
        Undefined = Int32.MaxValue // temporary until Cloudbridge sends it
    }
}
