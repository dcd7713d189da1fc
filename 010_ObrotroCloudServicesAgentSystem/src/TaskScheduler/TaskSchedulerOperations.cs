/*
 * Wraps the Microsoft.Win32.TaskScheduler library to remove a scheduled task together with the
 * folder of its program, and to report whether a task is enabled and not yet expired. Each method
 * opens its own TaskService and disposes it before returning.
 */
using System;
using System.IO;

using Obrotro.CloudServices.AgentFoundation.Common.Logging;

using Microsoft.Win32.TaskScheduler;

namespace Obrotro.CloudServices.AgentSystem.TaskScheduler
{
    internal static class TaskSchedulerOperations
    {
        public static bool DeleteTask(string taskName, ILogContext logContext)
        {
            try
            {
                using (var ts = new TaskService())
                {
                    // GetTask returns null for an unknown name, which is reported as false without
                    // logging.
                    Task task = ts.GetTask(taskName);
                    if (task == null)
                    {
                        return false;
                    }

                    task.Enabled = false;
                    task.Stop();

                    // The folder of the first action's executable is read while the definition is
                    // still loaded, and is deleted recursively only after the task itself is
                    // removed.
                    string taskBasePath = Path.GetDirectoryName(((ExecAction)task.Definition.Actions[0]).Path);

                    ts.RootFolder.DeleteTask(taskName, true);

                    if (taskBasePath != null && Directory.Exists(taskBasePath))
                    {
                        Directory.Delete(taskBasePath, true);
                    }

                    return true;
                }
            }
            catch (Exception e)
            {
                // Any failure, including an I/O error while deleting the folder, is logged and
                // reported as false.
                logContext.Log.Error("DeleteTask, failed to delete task " + taskName + ": " + e.Message);
                return false;
            }
        }
        
        public static bool IsTaskEnabled(string taskName)
        {
            using (var ts = new TaskService())
            {
                var task = ts.GetTask(taskName);

                if (task != null)
                {
                    // A missing task also yields false, through the return after the using block.
                    return task.Enabled && !TaskExpired(task);
                }
            }
            return false;
        }

        public static bool TaskExpired(Task task)
        {
            // A task counts as expired five hours after its registration date; registered at
            // 09:00, it expires after 14:00 local time.
            return task.Definition.RegistrationInfo.Date.AddHours(5) < DateTime.Now;
        }
    }
}
