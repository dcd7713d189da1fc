/*
 * Two upload priority levels for queued log files, Low and High.
 */
namespace Obrotro.CloudServices.AgentLogger.Core
{
    public enum ProcessingPriority
    {
        Low,
        High
    }
}
