/*
 * Events that select the messaging state strategies; Deleted is the zero default.
 */
namespace Obrotro.CloudServices.AgentWatchDog.Messaging
{
    enum MessagingEvent
    {
        Deleted,
        Disconnected,
        MessageReceived,
        NoMessage,
        Polling
    }
}
