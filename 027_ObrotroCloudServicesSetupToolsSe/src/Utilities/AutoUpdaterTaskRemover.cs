/*
 * Removes the AutoUpdateTask and AutoUpdateLoggerTask scheduled tasks, each only if it exists,
 * along with the folder that holds each task's executable. For a task registered by
 * RecoveryTaskScheduler, that folder is the Updater subfolder of its GUID copy. Each task
 * operation logs its failures through the log context and swallows them, so Run does not throw
 * from them.
 */
using System;
using System.IO;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Microsoft.Win32.TaskScheduler;
using Task = Microsoft.Win32.TaskScheduler.Task;

namespace Obrotro.CloudServices.SetupTools.Setup.Utilities
{
    public sealed class AutoUpdaterTaskRemover : IAutoUpdaterTaskRemover
    {
        private const string AutoUpdateTaskName = "AutoUpdateTask";
        private const string AutoUpdateLoggerTaskName = "AutoUpdateLoggerTask";
        private readonly ILogContext _logContext;

        public AutoUpdaterTaskRemover(ILogContext logContext)
        {
            _logContext = logContext;
        }

        public void Run()
        {
            if (TaskExists(AutoUpdateTaskName))
            {
                DeleteTask(AutoUpdateTaskName);
            }

            if (TaskExists(AutoUpdateLoggerTaskName))
            {
                DeleteTask(AutoUpdateLoggerTaskName);
            }
        }

        private bool TaskExists(string taskName)
        {
            try
            {
                using (var taskService = new TaskService())
                {
                    return taskService.GetTask(taskName) != null;
                }
            }
            catch (Exception e)
            {
                _logContext.Log.Error($"Failed to check if task already exists. Assume it doesn't. Error: {e.Message}");
                return false;
            }
        }

        private void DeleteTask(string taskName)
        {
            try
            {
                using (var taskService = new TaskService())
                {
                    var task = taskService.GetTask(taskName);
                    if (task == null)
                    {
                        return;
                    }

                    // The task is disabled and stopped first, so a running instance ends and no
                    // trigger starts it again before deletion.
                    task.Enabled = false;
                    task.Stop();
                  
                    // The path is read before the task is deleted, because the definition is gone
                    // afterwards. The first action must be an ExecAction; otherwise the cast
                    // throws and the task stays in place.
                    var path = Path.GetDirectoryName(((ExecAction)task.Definition.Actions[0]).Path);
                    taskService.RootFolder.DeleteTask(taskName);

                    if (path != null && Directory.Exists(path))
                    {
                        // The delete is recursive: the folder and everything under it are removed.
                        Directory.Delete(path, true);
                    }
                }
            }
            catch (Exception e)
            {
                _logContext.Log.Error($"AutoUpdaterTaskRemover.DeleteTask failed to delete task {taskName}: {e.Message}");
            }
        }
    }
}
