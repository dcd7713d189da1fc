// Stand-in for Microsoft.WindowsAzure.ServiceRuntime (the Azure Cloud Services role runtime, which only exists inside an
// Azure role host). The role this process runs as is described by a local JSON file named by the environment variable
// OBROTRO_ROLE_ENVIRONMENT:
//   { "DeploymentId": "...", "RoleName": "...", "InstanceId": "...", "IsEmulated": false, "Settings": { "name": "value" } }
// Without that file no role environment is available, as for a process started outside Azure. Editing the file while
// the process runs raises Changing and Changed, as a configuration change of the deployment does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Microsoft.WindowsAzure.ServiceRuntime
{
    public static class RoleEnvironment
    {
        public const string FileVariable = "OBROTRO_ROLE_ENVIRONMENT";

        private static readonly object Gate = new object();
        private static FileSystemWatcher _watcher;
        private static EventHandler<RoleEnvironmentChangingEventArgs> _changing;
        private static EventHandler<RoleEnvironmentChangedEventArgs> _changed;

        private sealed class RoleFile
        {
            public string DeploymentId { get; set; }
            public string RoleName { get; set; }
            public string InstanceId { get; set; }
            public bool IsEmulated { get; set; }
            public Dictionary<string, string> Settings { get; set; }
        }

        private static string FilePath => Environment.GetEnvironmentVariable(FileVariable);

        public static bool IsAvailable
        {
            get
            {
                var path = FilePath;
                return !string.IsNullOrEmpty(path) && File.Exists(path);
            }
        }

        public static bool IsEmulated => Load().IsEmulated;

        public static string DeploymentId => Load().DeploymentId ?? string.Empty;

        public static RoleInstance CurrentRoleInstance
        {
            get
            {
                var file = Load();
                return new RoleInstance(file.InstanceId ?? string.Empty, new Role(file.RoleName ?? string.Empty));
            }
        }

        public static string GetConfigurationSettingValue(string configurationSettingName)
        {
            var settings = Load().Settings;
            if (settings == null || !settings.TryGetValue(configurationSettingName, out var value))
            {
                throw new RoleEnvironmentException("Configuration setting '" + configurationSettingName + "' was not found in the role environment.");
            }

            return value;
        }

        public static event EventHandler<RoleEnvironmentChangingEventArgs> Changing
        {
            add { lock (Gate) { _changing += value; Watch(); } }
            remove { lock (Gate) { _changing -= value; } }
        }

        public static event EventHandler<RoleEnvironmentChangedEventArgs> Changed
        {
            add { lock (Gate) { _changed += value; Watch(); } }
            remove { lock (Gate) { _changed -= value; } }
        }

        private static RoleFile Load()
        {
            if (!IsAvailable)
            {
                throw new InvalidOperationException("The role environment is not available (" + FileVariable + " names no file).");
            }

            using (var stream = new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                return JsonSerializer.Deserialize<RoleFile>(stream) ?? new RoleFile();
            }
        }

        private static void Watch()
        {
            if (_watcher != null || !IsAvailable)
            {
                return;
            }

            var path = Path.GetFullPath(FilePath);
            _watcher = new FileSystemWatcher(Path.GetDirectoryName(path), Path.GetFileName(path))
            {
                NotifyFilter = NotifyFilters.LastWrite | NotifyFilters.Size | NotifyFilters.FileName
            };
            FileSystemEventHandler onChange = (sender, e) =>
            {
                _changing?.Invoke(null, new RoleEnvironmentChangingEventArgs());
                _changed?.Invoke(null, new RoleEnvironmentChangedEventArgs());
            };
            _watcher.Changed += onChange;
            _watcher.Created += onChange;
            _watcher.Renamed += (sender, e) => onChange(sender, e);
            _watcher.EnableRaisingEvents = true;
        }
    }

    public sealed class RoleInstance
    {
        internal RoleInstance(string id, Role role)
        {
            Id = id;
            Role = role;
        }

        public string Id { get; }

        public Role Role { get; }
    }

    public sealed class Role
    {
        internal Role(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class RoleEnvironmentException : Exception
    {
        public RoleEnvironmentException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// Both argument classes are empty in this stub. In the role runtime, each of them carries a
    /// Changes collection, and the changing arguments also have a Cancel flag that makes the
    /// runtime recycle the instance. Here a handler cannot see what changed or cancel the change,
    /// and Changed is raised right after Changing.
    /// </summary>
    public class RoleEnvironmentChangingEventArgs : EventArgs
    {
    }

    public class RoleEnvironmentChangedEventArgs : EventArgs
    {
    }
}
