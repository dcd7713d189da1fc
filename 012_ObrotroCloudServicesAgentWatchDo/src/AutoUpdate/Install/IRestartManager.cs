/*
 * Restarts the machine if required, after a delay given in seconds, returning a bool.
 */
namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install
{
    public interface IRestartManager
    {
        bool RestartMachineIfRequired(string message, string logMessage, int secondsBeforeRestart, bool force = false);
        bool IsSafeToRestart { get; }
    }
}
