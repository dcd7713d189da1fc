/*
 * Runs one auto-update pass from the command line. Main first parses positional arguments into
 * static fields, then builds an event-log logger, settings, a privileged command client and the
 * installer collaborators. It schedules the log uploader, wires everything into a
 * BootstrapperInstallationManager and an UpdateWorker, and calls Update. ParseArgs must run first,
 * because logger creation and scheduling read the transaction id and queue fields it sets. Any
 * exception from the whole sequence is caught in Main and logged when a logger exists.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AutoUpdater.Core.Settings;
using Obrotro.CloudServices.AutoUpdater.Core.Tools;
using Obrotro.CloudServices.AutoUpdater.Core.Updater;
using Obrotro.CloudServices.WindowsInstaller.Bundle;
using Obrotro.CloudServices.WindowsInstaller.Logs;
using Obrotro.CloudServices.WindowsInstaller.Services;
using Obrotro.CloudServices.WindowsInstaller.Tools;
using System;
using System.Threading;
using RegistryHelper = Obrotro.CloudServices.AgentFoundation.Common.Registry.RegistryHelper;

namespace Obrotro.CloudServices.AutoUpdater.Updater
{
    sealed class Program
    {
        /// <summary>
        /// Static state is written once by Main or ParseArgs and then read by the helper methods,
        /// so the helpers depend on that order.
        /// </summary>
        private static ILogContext _logger;
        private static ISettings _settings;
        private static string _installerLocation;
        private static string _backupInstallerLocation;
        private static string _logQueueConnectionString;
        private static string _logQueueName;
        private static string _transactionId;
        /// <summary>
        /// Comes from args[4] when it is given, otherwise from the registry.
        /// </summary>
        private static bool _disableVersionCompare;
        private static IPrivilegedCmdClient _privilegedCmdClient;

        public static void Main(string[] args)
        {
            try
            {
                // Must come before CreateLogger, CreateLoggerTaskEventLog and ScheduleLogger,
                // which read _transactionId and the queue fields.
                ParseArgs(args);

                // The token source is handed to the BootstrapperInstallationManager and disposed
                // when this block ends, whether Update returns or throws.
                using (var cts = new CancellationTokenSource())
                {
                    _logger = CreateLogger();
                    // Failures here are caught and logged through _logger, so a problem with the
                    // logger task's event log does not stop the update.
                    CreateLoggerTaskEventLog(_logger);

                    _settings = new Settings(_logger);
                    _privilegedCmdClient = new PrivilegedCmdClient(_logger);

                    var windowsInstallerSettings = new WindowsInstallerSettings();
                    var cmdHandler = new PrivilegedCmdHandler(_logger, _settings);
                    var restartManager = new RestartManager(_logger, cmdHandler, _privilegedCmdClient);
                    var agentServicesManager = new AgentServicesManager(_logger, cmdHandler, windowsInstallerSettings);
                    var bundleCodeRetriever = new BundleCodeRetriever(_logger);
                    var loggingManager = new AutoUpdaterLoggingManager(_logger);

                    // Receives the queue connection string, queue name and transaction id as
                    // parsed; each is null when its argument was not supplied.
                    ScheduleLogger(_settings, _logger);

                    var bootstrapperInstallationManager = new BootstrapperInstallationManager(
                        new BootstrapperInstallationManagerInterfaces
                        {
                            Settings = _settings,
                            PrivilegedInstallOperationsCmdClient = cmdHandler,
                            RestartManager = restartManager,
                            AgentServicesManager = agentServicesManager,
                            BundleCodeRetriever = bundleCodeRetriever,
                            LoggingManager = loggingManager,
                            LogContext = _logger,
                            WindowsInstallerSettings = windowsInstallerSettings
                        }, cts, _privilegedCmdClient);

                    var updateWorker = new UpdateWorker(
                        _installerLocation,
                        _backupInstallerLocation,
                        _logQueueConnectionString,
                        _logQueueName,
                        _disableVersionCompare,
                        _logger,
                        _settings,
                        windowsInstallerSettings,
                        bootstrapperInstallationManager);

                    updateWorker.Update();
                }
            }
            catch (Exception ex)
            {
                // The null-conditional is needed because an exception from ParseArgs, such as one
                // from the registry lookup, occurs before any logger exists, and is then silently
                // dropped.
                _logger?.Log.Error($"Error executing AutoUpdater Updater Main, ex={ex}");
            }
        }

        private static void ScheduleLogger(ISettings settings, ILogContext logger)
        {
            var taskScheduler = new TaskSchedulerHandler(settings, logger);
            taskScheduler.ScheduleLogUploader(_logQueueConnectionString, _logQueueName, _transactionId);
        }

        private static void CreateLoggerTaskEventLog(ILogContext logger)
        {
            try
            {
                // This logger is written to once and not kept; only the main AutoUpdater logger is
                // used afterwards.
                var eventLogger = new EventLoggerManager("LoggerAutoUpdater", "LoggerAutoUpdater", _transactionId);
                eventLogger.Log.Information("Creating EventViewer Log for AutoUpdateLoggerTask");
            }
            catch (Exception ex)
            {
                logger.Log.Error($"Failed to create EventViewer Log for AutoUpdateLoggerTask: {ex}");
            }
        }

        private static ILogContext CreateLogger()
        {
            try
            {
                // If construction throws, a DummyLogContext is returned instead, so callers never
                // get null from this method.
                return new EventLoggerManager("AutoUpdater", "AutoUpdater", _transactionId);
            }
            catch
            {
                return new DummyLogContext();
            }
        }

        /// <summary>
        /// Arguments are positional, so a later one can only be given if all earlier ones are
        /// present. With exactly three arguments, args[2] is ignored because the queue needs both
        /// args[2] and args[3]. With four arguments, the version-compare flag falls back to the
        /// registry.
        /// </summary>
        private static void ParseArgs(string[] args)
        {
            // args[0]=installerFolder, this can be null if we want to use default cache location
            if (args.Length != 0)
            {
                _installerLocation = args[0];
            }

            // args[1]=backupFolder, this can be null if we want to use default backup cache location
            if (args.Length > 1)
            {
                _backupInstallerLocation = args[1];
            }

            // args[2]=logQueueConnectionString, args[3]=logQueueName, this can be null to not configure the log queue
            if (args.Length > 3)
            {
                _logQueueConnectionString = args[2];
                _logQueueName = args[3];
            }

            // args[4]=disableVersionCompare, Bool value to indicate if we want to disable version comparison to determine update
            if (args.Length > 4)
            {
                // bool.TryParse accepts "true" or "false" in any case. A value such as "1" or
                // "yes" fails and gives false, not the registry setting.
                if (!bool.TryParse(args[4], out _disableVersionCompare))
                {
                    _disableVersionCompare = false;
                }
            }
            else
            {
                _disableVersionCompare = RegistryHelper.DisableVersionCompare();
            }

            // args[5]=transactionId
            if (args.Length > 5)
            {
                // Stays null with fewer than six arguments, and that null is what the loggers and
                // the log uploader schedule receive.
                _transactionId = args[5];
            }
        }        
    }
}
