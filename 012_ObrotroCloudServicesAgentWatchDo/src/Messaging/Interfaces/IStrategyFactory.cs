/*
 * Maps a messaging event, such as Polling or MessageReceived, to its state strategy.
 */
using Obrotro.CloudServices.AgentWatchDog.Messaging.StateStrategies;

namespace Obrotro.CloudServices.AgentWatchDog.Messaging.Interfaces
{
    interface IStrategyFactory
    {
        StateStrategy CreateStateStrategy(MessagingEvent messagingEvent);
    }
}
