/*
 * Contract for a Run method that removes the updater's scheduled tasks; AutoUpdaterTaskRemover
 * implements it.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Microsoft.Win32.TaskScheduler;
using Task = Microsoft.Win32.TaskScheduler.Task;

namespace Obrotro.CloudServices.SetupTools.Setup.Utilities
{
    public interface IAutoUpdaterTaskRemover
    {
        void Run();
    }
}
