/*
 * Picks the folder, Archive or Logs, whose log size is tracked.
 */
namespace Obrotro.CloudServices.AgentLogger.Core
{
    public enum LogFileLocation
    {
        Archive,
        Logs
    }
}
