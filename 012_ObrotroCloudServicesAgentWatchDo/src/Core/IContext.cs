/*
 * Context passed to upgrades and installs, carrying the retry information.
 */
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

namespace Obrotro.CloudServices.AgentWatchDog.Core
{
    public interface IContext
    {
        RetryInformation RetryInformation { get; }
    }
}
