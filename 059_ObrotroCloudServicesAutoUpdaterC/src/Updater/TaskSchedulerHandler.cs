namespace Obrotro.CloudServices.AutoUpdater.Core.Updater
{
    using System;
    using Obrotro.CloudServices.AgentFoundation.Common.Logging;
    using Obrotro.CloudServices.AgentFoundation.Common.Registry;
    using Obrotro.CloudServices.AutoUpdater.Core.Interfaces;
    using Obrotro.CloudServices.AutoUpdater.Core.Properties;
    using Microsoft.Win32.TaskScheduler;

    /// <summary>
    /// Wraps the Windows Task Scheduler for the auto-updater's own task and the log uploader task;
    /// every public method reports failure as false and logs it rather than throwing.
    /// </summary>
    public sealed class TaskSchedulerHandler : ITaskSchedulerHandler
    {
        /// <summary>
        ///     Name of the task that will be configured at execution time, created at installation with another name.
        /// </summary>
        private const string AutoUpdaterTaskName = "AutoUpdateTask";

        private readonly ILogContext _logger;
        private readonly ISettings _settings;

        /// <summary>
        ///     Name of the log uploader scheduled task.
        /// </summary>
        private const string AutoUpdaterLoggerTaskName = "AutoUpdateLoggerTask";

        /// <summary>
        ///     Name of log uploader executable.
        /// </summary>
        private const string AutoUpdaterLoggerExeName = "Obrotro.CloudServices.AutoUpdater.Logger.exe";

        /// <summary>
        ///     Name of the folder where the log uploader is installed.
        /// </summary>
        private const string AutoUpdaterLoggerFolderName = "Logger";

        public TaskSchedulerHandler(ISettings settings, ILogContext logger)
        {
            _settings = settings;
            _logger = logger;
        }

        /// <summary>
        ///     This method serves to schedule the task, which uploads logs about bootstrapper update steps and ultimate result.
        /// </summary>
        /// <param name="logQueueConnectionString">Connection string to the logging Azure Service Bus queue.</param>
        /// <param name="logQueueName">Logging Azure Service Bus queue name.</param>
        /// <param name="transactionId">Transaction id, which logs will be tagged with.</param>
        /// <returns>True on success, false otherwise.</returns>
        public bool ScheduleLogUploader(string logQueueConnectionString, string logQueueName, string transactionId)
        {
            // Missing connection details mean there is nothing to upload to, so this counts as
            // success; callers then go on to disable the auto-updater as if the uploader had been
            // scheduled.
            if (string.IsNullOrEmpty(logQueueConnectionString) || string.IsNullOrEmpty(logQueueName) ||
                string.IsNullOrEmpty(transactionId))
            {
                return true;
            }

            try
            {
                _logger.Log.Information("TaskSchedulerHandler: ScheduleLogUploader: Scheduling Log Uploader.");

                using (var ts = new TaskService())
                {
                    var td = ts.NewTask();
                    td.RegistrationInfo.Description = Resources.AutoUpdaterLoggerTaskDescription;

                    using (var timeTrigger = new TimeTrigger())
                    {
                        // The first run is delayed by AutoUpdaterLoggerStartDelay minutes from
                        // local time now, and the task then repeats every
                        // AutoUpdaterLoggerRunFrequency minutes, e.g. delay 5 and frequency 60
                        // give a first run five minutes out and hourly runs after that.
                        timeTrigger.StartBoundary =
                            DateTime.Now.AddMinutes(_settings.AutoUpdaterLoggerStartDelay);
                        timeTrigger.Repetition.Interval =
                            TimeSpan.FromMinutes(_settings.AutoUpdaterLoggerRunFrequency);
                        td.Triggers.Add(timeTrigger);
                    }

                    // Restart as many times as the scheduler allows, run as soon as possible after a missed
                    // start, and drop a new run while one is still going, so uploads never
                    // overlap.
                    td.Settings.RestartCount = 999;
                    td.Settings.StartWhenAvailable = true;
                    td.Settings.MultipleInstances = TaskInstancesPolicy.IgnoreNew;

                    // Arguments are joined by single spaces without quoting, so none of the three
                    // values may contain a space or the logger will see the pieces shifted.
                    var cmdLineArgument = logQueueConnectionString + " " + logQueueName + " " + transactionId;
                    var autoUpdateLoggerDirectory = GetAutoUpdateLoggerDirectory();
                    // Checked before registering so a task pointing at a missing executable is
                    // never created.
                    if (autoUpdateLoggerDirectory == null)
                    {
                        return false;
                    }

                    var filename = System.IO.Path.Combine(autoUpdateLoggerDirectory, AutoUpdaterLoggerExeName);

                    td.Actions.Add(new ExecAction(filename, cmdLineArgument));

                    // CreateOrUpdate replaces any earlier uploader task of the same name, so
                    // calling this again only refreshes its trigger and arguments.
                    ts.RootFolder.RegisterTaskDefinition(AutoUpdaterLoggerTaskName, td,
                        TaskCreation.CreateOrUpdate,
                        "NT AUTHORITY\\NETWORKSERVICE", null, TaskLogonType.ServiceAccount, null);
                    return true;
                }
            }
            catch (Exception e)
            {
                _logger.Log.Error($"Something went wrong Scheduling Log Uploader: {e}");
                return false;
            }
        }

        /// <summary>
        ///     This method disables auto-updater so it no longer runs.
        /// </summary>
        /// <returns>TRUE if the auto-updater is successfully disabled or if it's does not exist.</returns>
        public bool DisableAutoUpdater()
        {
            return DisableScheduledTask(AutoUpdaterTaskName);
        }

        /// <summary>
        ///     This method disables log uploader so it no longer runs.
        /// </summary>
        /// <returns>TRUE if the log uploader is successfully disabled or if it's does not exist.</returns>
        public bool DisableAutoUpdaterLogger()
        {
            return DisableScheduledTask(AutoUpdaterLoggerTaskName);
        }

        /// <summary>
        ///     This method disables scheduled task with provided name.
        /// </summary>
        /// <returns>TRUE if task is successfully disabled or if it's does not exist.</returns>
        public bool DisableScheduledTask(string taskName)
        {
            try
            {
                _logger.Log.Information($"TaskSchedulerHandler: DisableScheduledTask: Disabling {taskName}.");

                using (var ts = new TaskService())
                {
                    var task = ts.GetTask(taskName);
                    if (task == null)
                    {
                        // A task that does not exist is already as good as disabled, so this is
                        // reported as success.
                        return true;
                    }

                    task.Enabled = false;
                    return true;
                }
            }
            catch (Exception e)
            {
                _logger.Log.Error($"An error occured while disabling {taskName} task, details: {e.Message}");
                return false;
            }
        }

        /// <summary>
        ///     Retrieve AutoUpdateLogger installation directory.
        ///     AutoUpdaterLogger installation directory is a subdirectory of AutoUpdater installation directory.
        /// </summary>
        private string GetAutoUpdateLoggerDirectory()
        {
            try
            {
                _logger.Log.Information("TaskSchedulerHandler: GetAutoUpdateLoggerDirectory: Execution started.");

                using (var ts = new TaskService())
                {
                    var task = ts.GetTask(AutoUpdaterTaskName);
                    if (task == null)
                    {
                        return null;
                    }

                    // Only the first action of the auto-updater task is read, and it must be an
                    // ExecAction; anything else throws and ends up as null below.
                    var action = (ExecAction)task.Definition.Actions[0];

                    var installationDirectory = System.IO.Path.GetDirectoryName(action.Path);
                    if (installationDirectory == null)
                    {
                        return null;
                    }

                    // Goes one folder up from the auto-updater executable's folder and into
                    // Logger, e.g. C:\App\Updater\x.exe gives C:\App\Logger. A path with no
                    // directory separator gives index -1 and Substring throws, which is caught below.
                    var index = installationDirectory.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                    var loggerExeDirectory =
                        System.IO.Path.Combine(installationDirectory.Substring(0, index),
                            AutoUpdaterLoggerFolderName);
                    return System.IO.Directory.Exists(loggerExeDirectory) ? loggerExeDirectory : null;
                }
            }
            catch (Exception e)
            {
                _logger.Log.Error("AutoUpdaterTask.GetAutoUpdateDirectory failed: " + e.Message);
                return null;
            }
        }
    }
}
