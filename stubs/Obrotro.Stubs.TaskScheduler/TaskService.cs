// Stand-in for the task types of Microsoft.Win32.TaskScheduler (TaskService, TaskFolder, Task, TaskDefinition and its
// parts, TimeTrigger, ExecAction and the enums), with the members the code calls, over the task files of TaskStore.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Win32.TaskScheduler
{
    public enum TaskCreation
    {
        Create = 2,
        Update = 4,
        CreateOrUpdate = 6
    }

    public enum TaskLogonType
    {
        None = 0,
        Password = 1,
        S4U = 2,
        InteractiveToken = 3,
        Group = 4,
        ServiceAccount = 5,
        InteractiveTokenOrPassword = 6
    }

    public enum TaskInstancesPolicy
    {
        Parallel = 0,
        Queue = 1,
        IgnoreNew = 2,
        StopExisting = 3
    }

    public sealed class TaskService : IDisposable
    {
        public TaskFolder RootFolder { get; } = new TaskFolder();

        public TaskDefinition NewTask() => new TaskDefinition();

        /// <summary>The registered task of that name, or null when there is none.</summary>
        public Task GetTask(string taskPath)
        {
            var stored = TaskStore.Read(taskPath);
            return stored == null ? null : new Task(stored);
        }

        /// <summary>
        /// Releases nothing here, unlike the library's TaskService, whose Dispose releases its
        /// connection to the Windows Task Scheduler.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public sealed class TaskFolder
    {
        /// <summary>
        /// Records the task under its name with the account it runs as. CreateOrUpdate replaces a task of the same name,
        /// Create fails on one and Update needs one.
        /// </summary>
        public Task RegisterTaskDefinition(string path, TaskDefinition definition, TaskCreation createType, string userId,
            string password = null, TaskLogonType logonType = TaskLogonType.S4U, string sddl = null)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("The task needs a name.", nameof(path));
            }

            if (definition.Actions.Count == 0)
            {
                throw new ArgumentException("The task definition has no action.", nameof(definition));
            }

            var existing = TaskStore.Read(path);
            if (existing != null && createType == TaskCreation.Create)
            {
                throw new InvalidOperationException("The task " + path + " already exists.");
            }

            if (existing == null && createType == TaskCreation.Update)
            {
                throw new System.IO.FileNotFoundException("The task " + path + " does not exist.");
            }

            // The stored copy keeps only the name, account, logon type, description, the three
            // settings, time triggers with their start and repetition interval, and exec actions.
            // The password, sddl, run level, a repetition's duration and stop flag, and every
            // other trigger or action kind are dropped, whereas the Windows Task Scheduler
            // registers the whole definition.
            var stored = definition.ToStored(path.TrimStart('\\'), userId, logonType);
            TaskStore.Write(stored);
            return new Task(stored);
        }
    }

    public sealed class Task
    {
        private readonly StoredTask _stored;

        internal Task(StoredTask stored)
        {
            _stored = stored;
            Definition = TaskDefinition.FromStored(stored);
        }

        public TaskDefinition Definition { get; }

        /// <summary>Setting it changes the registered task at once.</summary>
        public bool Enabled
        {
            get => _stored.Enabled;
            set
            {
                var current = TaskStore.Read(_stored.Name) ?? throw new InvalidOperationException("The task " + _stored.Name + " no longer exists.");
                current.Enabled = value;
                TaskStore.Write(current);
                _stored.Enabled = value;
            }
        }
    }

    public sealed partial class TaskDefinition
    {
        public RegistrationInfo RegistrationInfo { get; } = new RegistrationInfo();

        public TaskSettings Settings { get; } = new TaskSettings();

        public TriggerCollection Triggers { get; } = new TriggerCollection();

        public ActionCollection Actions { get; } = new ActionCollection();

        internal StoredTask ToStored(string name, string userId, TaskLogonType logonType) => new StoredTask
        {
            Name = name,
            UserId = userId,
            LogonType = logonType,
            Description = RegistrationInfo.Description,
            RegistrationDate = DateTime.Now,
            RestartCount = Settings.RestartCount,
            StartWhenAvailable = Settings.StartWhenAvailable,
            MultipleInstances = Settings.MultipleInstances,
            Triggers = Triggers.OfType<TimeTrigger>().Select(t => new StoredTrigger { StartBoundary = t.StartBoundary, RepetitionInterval = t.Repetition.Interval }).ToArray(),
            Actions = Actions.OfType<ExecAction>().Select(a => new StoredExecAction { Path = a.Path, Arguments = a.Arguments, WorkingDirectory = a.WorkingDirectory }).ToArray()
        };

        internal static TaskDefinition FromStored(StoredTask stored)
        {
            var definition = new TaskDefinition();
            definition.RegistrationInfo.Description = stored.Description;
            definition.RegistrationInfo.Date = stored.RegistrationDate;
            definition.Settings.RestartCount = stored.RestartCount;
            definition.Settings.StartWhenAvailable = stored.StartWhenAvailable;
            definition.Settings.MultipleInstances = stored.MultipleInstances;
            foreach (var trigger in stored.Triggers)
            {
                var timeTrigger = new TimeTrigger { StartBoundary = trigger.StartBoundary };
                timeTrigger.Repetition.Interval = trigger.RepetitionInterval;
                definition.Triggers.Add(timeTrigger);
            }

            foreach (var action in stored.Actions)
            {
                definition.Actions.Add(new ExecAction(action.Path, action.Arguments, action.WorkingDirectory));
            }

            return definition;
        }
    }

    public sealed class RegistrationInfo
    {
        public string Description { get; set; }

        public DateTime Date { get; set; }
    }

    public sealed class TaskSettings
    {
        public int RestartCount { get; set; }

        public bool StartWhenAvailable { get; set; }

        public TaskInstancesPolicy MultipleInstances { get; set; } = TaskInstancesPolicy.IgnoreNew;
    }

    public sealed partial class RepetitionPattern
    {
        public TimeSpan Interval { get; set; }
    }

    public abstract class Trigger : IDisposable
    {
        public DateTime StartBoundary { get; set; }

        public RepetitionPattern Repetition { get; set; } = new RepetitionPattern();

        public void Dispose()
        {
        }
    }

    public sealed partial class TimeTrigger : Trigger
    {
    }

    public sealed class TriggerCollection : IEnumerable<Trigger>
    {
        private readonly List<Trigger> _triggers = new List<Trigger>();

        /// <summary>Disposing a trigger releases nothing here, so the caller may dispose the one it added.</summary>
        public Trigger Add(Trigger trigger)
        {
            _triggers.Add(trigger);
            return trigger;
        }

        public IEnumerator<Trigger> GetEnumerator() => _triggers.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public abstract class Action
    {
    }

    public sealed class ExecAction : Action
    {
        public ExecAction(string path, string arguments = null, string workingDirectory = null)
        {
            Path = path;
            Arguments = arguments;
            WorkingDirectory = workingDirectory;
        }

        public string Path { get; set; }

        public string Arguments { get; set; }

        public string WorkingDirectory { get; set; }
    }

    public sealed class ActionCollection : IEnumerable<Action>
    {
        private readonly List<Action> _actions = new List<Action>();

        public Action this[int index] => _actions[index];

        public int Count => _actions.Count;

        public Action Add(Action action)
        {
            _actions.Add(action);
            return action;
        }

        public IEnumerator<Action> GetEnumerator() => _actions.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
