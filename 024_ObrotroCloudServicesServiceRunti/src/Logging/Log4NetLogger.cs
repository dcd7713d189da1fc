/*
 * Sends scrubbed text to log4net through one lazily built instance. The first read of Instance
 * runs the private constructor, whose Setup resets the root logger. It clears all its appenders,
 * sets the level to Debug, adds a rolling file appender and a trace appender as
 * LoggingConfiguration allows, and marks the repository configured. After that, Write scrubs each
 * message and calls the log4net method for its level. LoggerLogger and ServiceLogger build their
 * lines and pass them here.
 */
using System;
using System.Collections.Generic;
using System.IO;
using log4net;
using log4net.Layout;
using Obrotro.CloudServices.Logging;

namespace Obrotro.CloudServices.ServiceRuntime.Logging
{
    /// <summary>
    /// internal API contract that can be mocked in test.
    /// </summary>
    internal interface ILog4NetLogger
    {
        /// <summary>
        /// Log erro, info, debug etc messages to log file.
        /// </summary>
        /// <param name="message">log message</param>
        /// <param name="loggingLevel">log level</param>
        void Write(string message, LoggingLevel loggingLevel = LoggingLevel.Info);

        /// <summary>
        /// Log erro, info, debug etc messages to log file.
        /// </summary>
        /// <param name="loggingLevel">log level</param>
        /// <param name="format">message template</param>
        /// <param name="args">message tokens</param>
        void WriteFormat(LoggingLevel loggingLevel, string format, params object[] args);
    }

    /// <summary>
    /// Logging implementation based on Log4Net
    /// </summary>
    internal sealed class Log4NetLogger : ILog4NetLogger
    {
        /// <summary>
        /// Lazy in its default mode runs the constructor once even when several threads read it
        /// first, so Setup runs once per process. LoggingConfiguration changes made after that
        /// first read are not picked up.
        /// </summary>
        private static readonly Lazy<Log4NetLogger> LazyLogger = new Lazy<Log4NetLogger>(() => new Log4NetLogger());

        public static ILog4NetLogger Instance => LazyLogger.Value;
        
        /// <summary>
        /// Must stay above LogMap, because static initializers run in textual order and LogMap
        /// binds its delegates to this instance.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(Log4NetLogger));

        /// <summary>
        /// Each level maps to the log4net level of the same name. A level missing from the map
        /// (Off) throws KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<LoggingLevel, Action<string>> LogMap = new Dictionary<LoggingLevel, Action<string>>()
        {
            { LoggingLevel.Fatal, Log.Fatal },
            { LoggingLevel.Error, Log.Error },
            { LoggingLevel.Warn, Log.Warn },
            { LoggingLevel.Info, Log.Info },
            { LoggingLevel.Debug, Log.Debug }
        };

        public void Write(string message, LoggingLevel loggingLevel = LoggingLevel.Info)
        {
            var safeMessage = Security.Scrubber.ScrubSecrets(message);
            LogMap[loggingLevel].Invoke(safeMessage);
        }

        public void WriteFormat(LoggingLevel loggingLevel, string format, params object[] args)
        {
            // Formatting happens before Write, so argument values are scrubbed along with the rest
            // of the text. A format with unmatched braces throws FormatException.
            Write(string.Format(format, args), loggingLevel);
        }

        private Log4NetLogger()
        {
            Setup();
        }

        private static void Setup()
        {
            log4net.Util.LogLog.InternalDebugging = true;
            var root = ((log4net.Repository.Hierarchy.Hierarchy)LogManager.GetRepository()).Root;
            // Clearing first drops any appenders that earlier configuration put on the root
            // logger, leaving only the ones added below.
            root.RemoveAllAppenders();
            root.Level = log4net.Core.Level.Debug;

            if (LoggingConfiguration.IsLocalLoggingEnabled)
            {
                root.AddAppender(CreateLocalLoggingAppender());
            }
            if (LoggingConfiguration.IsTraceLoggingEnabled)
            {
                root.AddAppender(CreateTraceAppender());
            }

            ((log4net.Repository.Hierarchy.Hierarchy)LogManager.GetRepository()).Configured = true;
        }

        private static log4net.Appender.IAppender CreateLocalLoggingAppender()
        {
            var appender = new log4net.Appender.RollingFileAppender();

            // The directory is not null here, since this appender is only created when local
            // logging is enabled, and that is when LoggingConfiguration returns a directory.
            var logFilePath = Path.Combine(LoggingConfiguration.LocalLoggingDirectory, LoggingConfiguration.LocalLoggingFileName);

            var layout = new PatternLayout("EventTime=%date{yyyy-MM-ddTHH:mm:ss} Level=%level %message%newline");

            appender.Name = "ServiceRuntimeAppender";
            appender.AppendToFile = true;
            appender.File = logFilePath;
            appender.Layout = layout;
            appender.MaximumFileSize = LoggingConfiguration.LocalLoggingMaximumFileSize;
            appender.MaxSizeRollBackups = LoggingConfiguration.LocalLoggingMaxSizeRollBackup;
            // Keeps the extension at the end of rolled files, so with the default name the backups
            // look like ServiceRuntime.1.log rather than ServiceRuntime.log.1.
            appender.PreserveLogFileNameExtension = true;
            appender.RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Size;
            // Applies the settings above and opens the file, so it must come after every property
            // is set.
            appender.ActivateOptions();

            return appender;
        }

        private static log4net.Appender.TraceAppender CreateTraceAppender()
        {
            var layout = new PatternLayout("EventTime=%date{yyyy-MM-ddTHH:mm:ss} Level=%level %message%newline");
            layout.ActivateOptions();

            var appender = new log4net.Appender.TraceAppender();
            appender.Layout = layout;

            return appender;
        }
    }
}
