// Stand-in for further members of Microsoft.Win32.TaskScheduler that the agent system calls: deleting a task from a
// folder, stopping a task, a time trigger made with its start, a repetition made with its interval and duration, and the
// run level of the task's principal. Deleting removes the task's file from TaskStore.cs.
using System;
using System.IO;

namespace Microsoft.Win32.TaskScheduler
{
    public enum TaskRunLevel
    {
        LUA = 0,
        Highest = 1
    }

    public sealed class TaskPrincipal
    {
        public TaskRunLevel RunLevel { get; set; }
    }

    public sealed partial class TaskDefinition
    {
        public TaskPrincipal Principal { get; } = new TaskPrincipal();
    }

    public sealed partial class TimeTrigger
    {
        public TimeTrigger()
        {
        }

        public TimeTrigger(DateTime startBoundary)
        {
            StartBoundary = startBoundary;
        }
    }

    public sealed partial class RepetitionPattern : IDisposable
    {
        public RepetitionPattern()
        {
        }

        /// <summary>A zero duration repeats without end.</summary>
        public RepetitionPattern(TimeSpan interval, TimeSpan duration, bool stopAtDurationEnd = false)
        {
            Interval = interval;
            Duration = duration;
            StopAtDurationEnd = stopAtDurationEnd;
        }

        public TimeSpan Duration { get; set; }

        public bool StopAtDurationEnd { get; set; }

        public void Dispose()
        {
        }
    }

    public static class TaskControlExtensions
    {
        /// <summary>
        /// Removes the registered task; a missing task throws only when exceptionOnNotExists is set.
        /// </summary>
        public static void DeleteTask(this TaskFolder folder, string name, bool exceptionOnNotExists = true)
        {
            if (!TaskStore.Delete(name) && exceptionOnNotExists)
            {
                throw new FileNotFoundException("The task " + name + " does not exist.");
            }
        }

        /// <summary>
        /// Tasks are recorded, not run, so no instance of one runs that could be stopped.
        /// </summary>
        public static void Stop(this Task task)
        {
        }
    }

    internal static partial class TaskStore
    {
        /// <summary>False when there was no such task.</summary>
        public static bool Delete(string name)
        {
            var path = PathOf(name);
            if (!File.Exists(path))
            {
                return false;
            }

            File.Delete(path);
            return true;
        }
    }
}
