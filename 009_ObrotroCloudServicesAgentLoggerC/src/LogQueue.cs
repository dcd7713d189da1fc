/*
 * Holds the connection string and name that identify one log queue.
 */
namespace Obrotro.CloudServices.AgentLogger.Common;

public sealed class LogQueue
{
    public string ConnectionString { get; set; }

    public string Name { get; set; }
}
