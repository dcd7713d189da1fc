/*
 * Extends the shared ILogContext so callers also reach the watchdog's event logger.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AgentWatchDog.Logging
{
    public interface IAgentWatchDogLogContext : ILogContext
    {
        IEventLogger EventLogger { get; }
    }
}
