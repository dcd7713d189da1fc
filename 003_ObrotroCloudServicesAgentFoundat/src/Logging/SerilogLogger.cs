namespace Obrotro.CloudServices.AgentFoundation.Common.Logging
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using Serilog;
    using Serilog.Events;

    /// <summary>
    /// Writes an agent's log through Serilog to its provider log file, which rolls at the given interval and size. Each
    /// line carries the role name and the current transaction id.
    /// </summary>
    public class SerilogLogger : ILogger, IDisposable
    {
        private const string OutputTemplate = "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] [{Role}] [{TransactionId}] {Message:l}{NewLine}{Exception}";

        private readonly ILogContext _logContext;
        private readonly Serilog.Core.Logger _logger;

        /// <param name="logContext">The context whose transaction id each line carries.</param>
        /// <param name="roleName">Name of the role writing the log, e.g. AgentWatchDog, MessageBroker.</param>
        /// <param name="logPath">The log file; rolled files get a time stamp before the extension.</param>
        /// <param name="maxFileSize">Size in bytes at which a new file is started.</param>
        /// <param name="rollingInterval">Interval at which a new file is started.</param>
        /// <param name="minimumLevel">Lines below this level are not written.</param>
        public SerilogLogger(ILogContext logContext, string roleName, string logPath, long maxFileSize, RollingInterval rollingInterval, LogEventLevel minimumLevel)
        {
            _logContext = logContext;
            _logger = new LoggerConfiguration()
                .MinimumLevel.Is(minimumLevel)
                .Enrich.WithProperty("Role", roleName)
                .WriteTo.File(
                    logPath,
                    outputTemplate: OutputTemplate,
                    fileSizeLimitBytes: maxFileSize,
                    rollingInterval: rollingInterval,
                    rollOnFileSizeLimit: true)
                .CreateLogger();
        }

        public void Verbose(string format, params object[] args) => Write(LogEventLevel.Verbose, Format(format, args));

        public void Verbose(string message) => Write(LogEventLevel.Verbose, message);

        public void Information(string format, params object[] args) => Write(LogEventLevel.Information, Format(format, args));

        public void Information(string message) => Write(LogEventLevel.Information, message);

        public void Warning(string format, params object[] args) => Write(LogEventLevel.Warning, Format(format, args));

        public void Warning(string message) => Write(LogEventLevel.Warning, message);

        public void Error(string format, params object[] args) => Write(LogEventLevel.Error, Format(format, args));

        public void Error(string message) => Write(LogEventLevel.Error, message);

        public void Critical(string format, params object[] args) => Write(LogEventLevel.Fatal, Format(format, args));

        public void Critical(string message) => Write(LogEventLevel.Fatal, message);

        public void Dispose()
        {
            _logger.Dispose();
        }

        private static volatile bool _consoleLogging;
        private static volatile bool _eventLogging;

        /// <summary>
        /// Event log source of the entries that EventLogInformation, EventLogError and EventLogCritical write while event
        /// logging is on; services set it to their service name.
        /// </summary>
        public static string EventLogSourceName { get; set; }

        /// <summary>
        /// Every logger also writes its lines to the console (a service run in the console).
        /// </summary>
        public static void EnableConsoleLogging() => _consoleLogging = true;

        public static void DisableConsoleLogging() => _consoleLogging = false;

        /// <summary>
        /// Lines that carry an event id also go to the Windows event log under EventLogSourceName (a service run by the
        /// service control manager).
        /// </summary>
        public static void EnableEventLogging() => _eventLogging = true;

        public static void DisableEventLogging() => _eventLogging = false;

        protected void EventLogInformation(short categoryId, int eventId, string message) =>
            EventLogWrite(LogEventLevel.Information, EventLogEntryType.Information, categoryId, eventId, message);

        protected void EventLogError(short categoryId, int eventId, string message) =>
            EventLogWrite(LogEventLevel.Error, EventLogEntryType.Error, categoryId, eventId, message);

        protected void EventLogCritical(short categoryId, int eventId, string message) =>
            EventLogWrite(LogEventLevel.Fatal, EventLogEntryType.Error, categoryId, eventId, message);

        private void EventLogWrite(LogEventLevel level, EventLogEntryType entryType, short categoryId, int eventId, string message)
        {
            Write(level, message);
            if (_eventLogging && !string.IsNullOrEmpty(EventLogSourceName))
            {
                using (var eventLog = new EventLog("Application") { Source = EventLogSourceName })
                {
                    eventLog.WriteEntry(message, entryType, eventId, categoryId);
                }
            }
        }

        /// <summary>
        /// The text is written as it is, not read as a message template, so braces in it (JSON, for instance) stay.
        /// </summary>
        private void Write(LogEventLevel level, string message)
        {
            if (_consoleLogging)
            {
                Console.WriteLine("{0:HH:mm:ss.fff} [{1}] {2}", DateTime.Now, level, message);
            }

            _logger
                .ForContext("TransactionId", _logContext?.Transaction?.Id)
                .Write(level, "{Message:l}", message);
        }

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0
                ? format
                : string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
