// Stand-in for the Windows Task Scheduler service behind Microsoft.Win32.TaskScheduler: each registered task is a JSON
// file "tasks/<name>.json" in the Windows stand-in state folder (OBROTRO_WINDOWS_STATE_DIR, default
// <temp>/obrotro-windows), holding its definition, the account it runs as and whether it is enabled, so that one
// process can register a task and another find and change it. Tasks are recorded, not run.
using System;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace Microsoft.Win32.TaskScheduler
{
    internal sealed class StoredTask
    {
        public string Name { get; set; }
        public string UserId { get; set; }
        public TaskLogonType LogonType { get; set; }
        public bool Enabled { get; set; } = true;
        public string Description { get; set; }
        public DateTime RegistrationDate { get; set; }
        public int RestartCount { get; set; }
        public bool StartWhenAvailable { get; set; }
        public TaskInstancesPolicy MultipleInstances { get; set; }
        public StoredTrigger[] Triggers { get; set; } = Array.Empty<StoredTrigger>();
        public StoredExecAction[] Actions { get; set; } = Array.Empty<StoredExecAction>();
    }

    internal sealed class StoredTrigger
    {
        public DateTime StartBoundary { get; set; }
        public TimeSpan RepetitionInterval { get; set; }
    }

    internal sealed class StoredExecAction
    {
        public string Path { get; set; }
        public string Arguments { get; set; }
        public string WorkingDirectory { get; set; }
    }

    internal static partial class TaskStore
    {
        private static string Folder
        {
            get
            {
                var root = Environment.GetEnvironmentVariable("OBROTRO_WINDOWS_STATE_DIR");
                if (string.IsNullOrEmpty(root))
                {
                    root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "obrotro-windows");
                }

                return Directory.CreateDirectory(System.IO.Path.Combine(root, "tasks")).FullName;
            }
        }

        private static string PathOf(string name)
        {
            // Task names may carry a folder path ("\AutoUpdateTask"); the root folder is the only one here.
            name = name.TrimStart('\\');
            foreach (var c in System.IO.Path.GetInvalidFileNameChars())
            {
                name = name.Replace(c, '_');
            }

            return System.IO.Path.Combine(Folder, name + ".json");
        }

        public static StoredTask Read(string name)
        {
            var path = PathOf(name);
            return File.Exists(path) ? Retry(() => JsonSerializer.Deserialize<StoredTask>(File.ReadAllText(path))) : null;
        }

        public static void Write(StoredTask task)
        {
            var path = PathOf(task.Name);
            var temp = path + "." + Environment.ProcessId + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(task, new JsonSerializerOptions { WriteIndented = true }));
            Retry(() =>
            {
                File.Move(temp, path, true);
                return true;
            });
        }

        private static T Retry<T>(Func<T> action)
        {
            for (var attempt = 1; ; attempt++)
            {
                try
                {
                    return action();
                }
                catch (IOException) when (attempt < 50)
                {
                    Thread.Sleep(20);
                }
            }
        }
    }
}
