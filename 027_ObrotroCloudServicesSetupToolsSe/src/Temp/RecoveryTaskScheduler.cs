/*
 * Run registers one scheduled task, AutoUpdateTask, unless a task by that name already exists. It
 * reads the updater folder from the AutoUpdater Location registry value and copies the whole tree
 * into a new GUID-named folder. The task's only action points at the Updater executable inside
 * that copy and passes the bootstrapper path under CommonApplicationData as its argument. Timing
 * values come from a Settings object built from the log context. AutoUpdaterTaskRemover deletes a
 * task with the same name.
 */
namespace Obrotro.CloudServices.SetupTools.Setup.Temp
{
    using Obrotro.CloudServices.AgentFoundation.Common.Registry;
    using Obrotro.CloudServices.SetupTools.Setup.Properties;
    using Microsoft.Win32.TaskScheduler;

    using System.Security.AccessControl;
    using System.Security.Principal;
    using System;
    using System.IO;
    using System.IO.Compression;

    using AgentFoundation.Common.Logging;

    /// <summary>
    /// Copies the updater to a new folder under the recovery folder (RecoveryMsiFolderLocation, in
    /// Program Files, which only administrators can write) and registers a repeating task that runs
    /// it as SYSTEM against the bootstrapper.
    /// </summary>
    public sealed class RecoveryTaskScheduler : IRecoveryTaskScheduler
    {
        private const string AutoUpdaterInstallRegistry = @"SOFTWARE\Obrotro\CloudServices\Install\AutoUpdater\";
        private const string AutoUpdaterExeName = "Obrotro.CloudServices.AutoUpdater.Updater.exe";
        private const string UpdaterFolderName = "Updater";
        private const string DownloadLocation = @"Obrotro\WorkspaceCloud\InstallExes";
        private const string BootstrapperExeName = "cwcconnector.exe";

        private const string RecoveryTaskName = "AutoUpdateTask";
        private readonly ILogContext _logContext;

        public RecoveryTaskScheduler(ILogContext logContext)
        {
            _logContext = logContext;
        }

        /// <summary>
        /// Returns early when the task exists, so repeated calls make no extra copies. If the
        /// existence check fails, it reads as false and the task is created or overwritten.
        /// </summary>
        public void Run()
        {
            if (TaskExists())
            {
                return;
            }

            // This folder must contain Updater with the updater executable inside, because
            // executableLocation assumes that layout in the copy.
            var autoUpdaterSource = $@"{RegistryHelper.GetValue(Microsoft.Win32.RegistryHive.LocalMachine, AutoUpdaterInstallRegistry, "Location").Value}";
            var tempDirectoryName = GetTempDirectoryName();
            var executableLocation = Path.Combine(tempDirectoryName, $@"{UpdaterFolderName}\{AutoUpdaterExeName}");
            // The copy must finish before registration, since the action points into it. A missing
            // source folder throws DirectoryNotFoundException, and then no task is registered.
            DirectoryCopy(autoUpdaterSource, tempDirectoryName, true);

            using (var taskService = new TaskService())
            {
                var task = taskService.NewTask();
                task.RegistrationInfo.Description = Resources.RecoveryTaskDescription;
                var settings = new Settings(_logContext);
                // The first run comes the configured number of minutes after registration; for
                // example, a delay of 5 starts it five minutes later.
                var timeTrigger = new TimeTrigger
                {
                    StartBoundary =
                        DateTime.Now.AddMinutes(settings.RecoveryMsiTaskStartDelay)
                };
                // A zero duration makes the repetition continue without end, at the configured
                // interval in minutes.
                timeTrigger.Repetition =
                    new RepetitionPattern(TimeSpan.FromMinutes(settings.RecoveryMsiTaskRunFrequency),
                        TimeSpan.Zero);

                task.Triggers.Add(timeTrigger);
                task.Settings.RestartCount = 999;
                // StartWhenAvailable runs a missed start as soon as possible, and IgnoreNew drops
                // a trigger that fires while a run is still active.
                task.Settings.StartWhenAvailable = true;
                task.Settings.MultipleInstances = TaskInstancesPolicy.IgnoreNew;

                var installFolder = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), DownloadLocation);
                var arguments = Path.Combine(installFolder, BootstrapperExeName) ;
                task.Actions.Add(new ExecAction(executableLocation, arguments));

                // The task runs at the highest run level as SYSTEM, through a service-account
                // logon with no password. CreateOrUpdate replaces any task that has the same name.
                task.Principal.RunLevel = TaskRunLevel.Highest;
                taskService.RootFolder.RegisterTaskDefinition(RecoveryTaskName, task,
                    TaskCreation.CreateOrUpdate, "SYSTEM", null, TaskLogonType.ServiceAccount, null);
            }
        }

        private bool TaskExists()
        {
            try
            {
                using (var taskService = new TaskService())
                {
                    return taskService.GetTask(RecoveryTaskName) != null;
                }
            }
            catch (Exception e)
            {
                _logContext.Log.Error($"Failed to check if task already exists. Assume it doesn't. Error: {e.Message}");
                return false;
            }
        }

        /// <summary>
        /// Format "N" gives 32 hex digits with no hyphens.
        /// </summary>
        private string GetTempDirectoryName()
        {
            // A unique folder under the recovery folder, where no user but an administrator can plant
            // or replace the files that the task runs as SYSTEM.
            return Path.Combine(new Settings(_logContext).RecoveryMsiFolderLocation, Guid.NewGuid().ToString("N"));
        }
        /// <summary>
        /// Handles copying files and directories over to the updater's directory so that the bootstrapper can access them.
        /// </summary>
        private static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
        {
            var dir = new DirectoryInfo(sourceDirName);
            if (!dir.Exists)
            {
                throw new DirectoryNotFoundException($"Source directory does not exist or could not be found: {sourceDirName}");
            }

            var dirs = dir.GetDirectories();

            // The rule is added only to folders this call creates, so a folder that already exists
            // keeps its ACL unchanged. Inside the new GUID folder, every subfolder is new, so each
            // one gets the rule.
            if (!Directory.Exists(destDirName))
            {
                Directory.CreateDirectory(destDirName);
                AddDirectorySecurity(destDirName);
            }

            var files = dir.GetFiles();
            foreach (var file in files)
            {
                var temppath = Path.Combine(destDirName, file.Name);
                // Overwrite is false, so a file that already exists at the target throws
                // IOException and stops the copy partway.
                file.CopyTo(temppath, false);
            }

            if (copySubDirs)
            {
                foreach (var subdir in dirs)
                {
                    var subdirPath = Path.Combine(destDirName, subdir.Name);
                    DirectoryCopy(subdir.FullName, subdirPath, true);
                }
            }
        }

        /// <summary>
        /// Reads the folder's ACL and adds one allow rule that gives Everyone read, attribute,
        /// permission-read and execute rights, inherited by subfolders and files. It writes the ACL
        /// back, keeping the existing rules.
        /// </summary>
        public static void AddDirectorySecurity(string directoryPath)
        {
            var directorySecurity = new DirectoryInfo(directoryPath).GetAccessControl();
            var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            directorySecurity.AddAccessRule(new FileSystemAccessRule(everyone, 
                FileSystemRights.ReadData | 
                FileSystemRights.ReadExtendedAttributes |
                FileSystemRights.ExecuteFile | 
                FileSystemRights.ReadAttributes | 
                FileSystemRights.ReadPermissions |
                FileSystemRights.Synchronize, 
                InheritanceFlags.ContainerInherit |
                InheritanceFlags.ObjectInherit, 
                PropagationFlags.None, AccessControlType.Allow));
            new DirectoryInfo(directoryPath).SetAccessControl(directorySecurity);
        }
    }
}
