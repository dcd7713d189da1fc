using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Obrotro.IdentityManagement.Logging.Performance;

namespace Obrotro.IdentityManagement.Logging
{
    /// <summary>
    /// Log statement consists of the following parts: 
    /// Time, Entry type, Code method, Additional properties, and a message, all of which are safe strings and can be logged in PII logs. 
    /// It may also contain request context, which contains unsafe strings which cannot be logged to PII logs (may be empty though).
    /// </summary>
    public sealed class LogEntry
    {
        /// <summary>
        /// Time is taken here in UTC. Properties are copied into a read-only list, so later changes
        /// to the passed sequence do not reach the entry; null gives the shared empty list.
        /// </summary>
        internal LogEntry(
            LogEntryType entryType,
            IRequestContext context,
            ISafeLog message = null,
            IEnumerable<LogEntryProperty> properties = null)
        {
            Time = DateTime.UtcNow;
            EntryType = entryType;
            Context = context;
            Message = message?.Message;
            var prop = properties?.ToList().AsReadOnly();
            Properties = prop ?? EmptyProperties;
        }

        /// <summary>
        /// Copies an entry and adds properties. Time, type, message and the same Context are kept,
        /// so a derived entry keeps the original timestamp. Without properties the original list is
        /// shared.
        /// </summary>
        internal LogEntry(LogEntry entry, IEnumerable<LogEntryProperty> properties = null)
        {
            Time = entry.Time;
            EntryType = entry.EntryType;
            Message = entry.Message;
            Context = entry.Context;
            Properties = properties != null ? GetCombinedProperties(entry, properties).ToList().AsReadOnly() : entry.Properties;
        }

        /// <summary>
        /// New properties come first. E.g. an entry with [Method] plus [X] gives [X, Method].
        /// </summary>
        private static IEnumerable<LogEntryProperty> GetCombinedProperties(
            LogEntry entry,
            IEnumerable<LogEntryProperty> properties)
        {
            if (properties != null)
                foreach (var property in properties)
                {
                    yield return property;
                }

            foreach (var property in entry.Properties)
            {
                yield return property;
            }
        }

        /// <summary>
        ///     Get safe log.
        /// </summary>
        /// <param name="context">Context request</param>
        /// <param name="message">Message</param>
        /// <param name="filePath">
        ///     To construct the strings in format: <paramref name="filePath"></paramref>.<paramref name="methodName"></paramref>
        /// </param>
        /// <param name="methodName">see <paramref name="filePath"></paramref></param>
        /// <returns>LogEntry</returns>
        public static LogEntry Safe(
            IRequestContext context = null,
            string message = "",
            [CallerFilePath] string filePath = "UnknownClass",
            [CallerMemberName] string methodName = "UnknownMethod")
        {
            // A null message becomes empty before it reaches SafeLog. A message that is not
            // interned, such as one built at run time, is written as the removed-string
            // placeholder; literals are kept.
            return new LogEntry(
                LogEntryType.Information,
                context,
                new SafeLog(message ?? string.Empty),
                LogHelpers.GenerateMethodProperties(filePath, methodName));
        }

        /// <summary>
        ///     Get unsafe log.
        /// </summary>
        /// <param name="context">Context request</param>
        /// <param name="message">Message</param>
        /// <param name="filePath">
        ///     To construct the strings in format: <paramref name="filePath"></paramref>.<paramref name="methodName"></paramref>
        /// </param>
        /// <param name="methodName">see <paramref name="filePath"></paramref></param>
        /// <returns>LogEntry</returns>
        public static LogEntry Unsafe(
            IRequestContext context = null,
            string message = "",
            [CallerFilePath] string filePath = "UnknownClass",
            [CallerMemberName] string methodName = "UnknownMethod")
        {
            // message is passed to UnsafeLog unchanged, null included.
            return new LogEntry(
                LogEntryType.Information,
                context,
                new UnsafeLog(message),
                LogHelpers.GenerateMethodProperties(filePath, methodName));
        }

        /// <summary>
        ///     Get safe log with a specific type.
        /// </summary>
        /// <param name="entryType">Entry Type</param>
        /// <param name="context">Context request</param>
        /// <param name="message">Message</param>
        /// <param name="filePath">
        ///     To construct the strings in format: <paramref name="filePath"></paramref>.<paramref name="methodName"></paramref>
        /// </param>
        /// <param name="methodName">see <paramref name="filePath"></paramref></param>
        /// <returns>LogEntry</returns>
        public static LogEntry Safe(
            LogEntryType entryType,
            IRequestContext context = null,
            string message = "",
            [CallerFilePath] string filePath = "UnknownClass",
            [CallerMemberName] string methodName = "UnknownMethod")
        {
            // Same as the Information overload, with the given entry type.
            return new LogEntry(
                entryType,
                context,
                new SafeLog(message ?? string.Empty),
                LogHelpers.GenerateMethodProperties(filePath, methodName));
        }

        /// <summary>
        ///     Get unsafe log with specific type.
        /// </summary>
        /// <param name="entryType">Entry Type</param>
        /// <param name="context">Context request</param>
        /// <param name="message">Message</param>
        /// <param name="filePath">
        ///     To construct the strings in format: <paramref name="filePath"></paramref>.<paramref name="methodName"></paramref>
        /// </param>
        /// <param name="methodName">see <paramref name="filePath"></paramref></param>
        /// <returns>LogEntry</returns>
        public static LogEntry Unsafe(
            LogEntryType entryType,
            IRequestContext context = null,
            string message = "",
            [CallerFilePath] string filePath = "UnknownClass",
            [CallerMemberName] string methodName = "UnknownMethod")
        {
            // Same as the Information overload, with the given entry type.
            return new LogEntry(
                entryType,
                context,
                new UnsafeLog(message),
                LogHelpers.GenerateMethodProperties(filePath, methodName));
        }

        public DateTime Time { get; }

        /// <summary>
        /// Information, Warning, Error
        /// </summary>
        public LogEntryType EntryType { get; set; }

        internal IRequestContext Context { get; }

        /// <summary>
        ///     Message field in the log entry. Should be written from SafeLog in most cases. If UnsafeLog is given (only for simple
        ///     messages), the message will be scrubbed.
        /// </summary>
        public string Message { get; set; }
        public IReadOnlyList<LogEntryProperty> Properties { get; set; }

        /// <summary>
        /// Shared by all entries created without properties.
        /// </summary>
        private static readonly IReadOnlyList<LogEntryProperty> EmptyProperties =
            Enumerable.Empty<LogEntryProperty>().ToList().AsReadOnly();
    }

    /// <summary>
    ///     Log extensions.
    /// </summary>
    public static class LogExtensions
    {
        /// <summary>
        /// Adds properties to all logs written by this ILog
        /// </summary>
        /// <param name="log">The log to wrap</param>
        /// <param name="properties">The extra properties to add to each log</param>
        /// <returns>New ILog which appends <paramref name="properties"/> to every log.</returns>
        public static ILog AddProperties(this ILog log, params LogEntryProperty[] properties)
        {
            // The properties are copied when wrapped and added to every entry written through the
            // result.
            return new LogWrapper(log, properties);
        }

        /// <summary>
        /// Adds properties to all logs written by this ILog
        /// </summary>
        /// <param name="log">The log to wrap</param>
        /// <param name="properties">The extra properties to add to each log</param>
        /// <returns>New ILog which appends <paramref name="properties"/> to every log.</returns>
        public static ILog AddProperties(this ILog log, IEnumerable<LogEntryProperty> properties = null)
        {
            // A null sequence gives a wrapper that passes entries through unchanged.
            return new LogWrapper(log, properties);
        }

        /// <summary>
        ///     Add ped information to log message
        /// </summary>
        /// <param name="entry">Specify LogEntry</param>
        /// <param name="name">Name</param>
        /// <param name="value">Value</param>
        public static LogEntry Safe<T>(this LogEntry entry, string name, T value)
        {
            // The SafeLog constructor is chosen by the runtime type of value; a type with no
            // matching constructor is written as the removed-string placeholder.
            var model = GetSafeLog(value);
            return new LogEntry(entry, new[] { LogEntryProperty.Create(new SafeLog(name), model) });
        }

        /// <summary>
        /// The log becomes a nameless property. When message is given, a second nameless property
        /// is added in front, so the order is [message, log, existing properties].
        /// </summary>
        public static LogEntry Safe(this LogEntry entry, ISafeLog log, string message = null)
        {
            var result = new LogEntry(entry, new[] { LogEntryProperty.Create(log) });
            if (message != null)
            {
                var safeLog = new SafeLog(message);
                result = Safe(result, safeLog);
            }

            return result;
        }

        public static LogEntry Unsafe(this LogEntry entry, string name, string value)
        {
            // name goes through SafeLog, so a name that is not interned is written as the
            // placeholder; only value goes through UnsafeLog.
            var model = new UnsafeLog(value);
            return new LogEntry(entry, new[] { LogEntryProperty.Create(new SafeLog(name), model) });
        }

        /// <summary>
        ///     This wraps an <see cref="ILog" /> to append the given error properties to every log that is written. This is mostly used as
        ///     a compatibility layer around older code which expects to write logs directly.
        /// </summary>
        private sealed class LogWrapper : ILog
        {
            public LogWrapper(ILog log, params LogEntryProperty[] properties) : this(log, (IEnumerable<LogEntryProperty>)properties)
            {}

            public LogWrapper(ILog log, IEnumerable<LogEntryProperty> properties = null)
            {
                Log = log;
                Properties = properties?.ToList().AsReadOnly();
            }

            public void Write(LogEntry entry)
            {
                // Wrapper properties are placed before the entry's own.
                Log.Write(Properties == null ? entry : new LogEntry(entry, Properties));
            }

            private ILog Log { get; }
            private IReadOnlyList<LogEntryProperty> Properties { get; }
        }

        /// <summary>
        ///     Write error information to the log message
        /// </summary>
        /// <param name="log">Log</param>
        /// <param name="exception">Error message</param>
        /// <param name="onlyMessage">
        ///     If it is false, Exception will contain all information in current process if not ,Exception
        ///     only contain ExceptionType and ExceptionMessage.
        /// </param>
        /// <param name="filePath">
        ///     To operate if this method has been defined in: <paramref name="filePath"></paramref>..
        ///     <paramref name="methodName"></paramref>
        /// </param>
        /// <param name="methodName">see <paramref name="filePath"></paramref></param>
        /// <param name="context">Context</param>
        public static void WriteException(
            this ILog log,
            IRequestContext context,
            Exception exception,
            IEnumerable<LogEntryProperty> properties = null,
            bool onlyMessage = true,
            [CallerFilePath] string filePath = "UnknownClass",
            [CallerMemberName] string methodName = "UnknownMethod")
        {
            // Property order is caller properties, exception properties, then Method. exception
            // must not be null: the LogEntry constructor enumerates the properties, so a null
            // exception throws here.
            var exceptionProperties = LogHelpers.GenerateProperties(properties, exception, onlyMessage, filePath, methodName);
            var entry = new LogEntry(LogEntryType.Error, context, new SafeLog("TraceException"), exceptionProperties);
            log.Write(entry);
        }

        /// <summary>
        ///     To trace running process of pointed method.
        /// </summary>
        /// <param name="log"></param>
        /// <param name="context">Request Context</param>
        /// <param name="message">Context message</param>
        /// <param name="filePath">The file path containing the method</param>
        /// <param name="methodName">Method name</param>
        public static void WriteMethod(
            this ILog log,
            IRequestContext context = null,
            string message = "",
            [CallerFilePath] string filePath = "UnknownClass",
            [CallerMemberName] string methodName = "UnknownMethod")
        {
            var properties = LogHelpers.GenerateMethodProperties(filePath, methodName);
            // message must not be null, because SafeLog checks it with string.IsInterned, which
            // throws on null; here it is not replaced by an empty string.
            var entry = new LogEntry(LogEntryType.Information, context, new SafeLog(message), properties);
            log.Write(entry);
        }

        internal static void WritePerformance(
            this ILog log,
            IRequestContext context,
            PerformanceInfo performanceInfo,
            IDictionary<string, string> props)
        {
            // Each pair is added in front of the entry's properties, so pairs end up in reverse
            // enumeration order before the performance property: {a, b} gives [b, a, performance].
            var properties = new[] { LogEntryProperty.Create(performanceInfo) };
            var entry = new LogEntry(LogEntryType.Performance, context, new SafeLog("TracePerformance"), properties);
            if (props != null)
            {
                foreach (var pair in props)
                {
                    entry = entry.Unsafe(pair.Key, pair.Value);
                }
            }

            log.Write(entry);
        }

        private static ISafeLog GetSafeLog<T>(T value)
        {
            try
            {
                // Only MissingMethodException falls back to the placeholder; any other failure
                // from CreateInstance propagates.
                return (ISafeLog)Activator.CreateInstance(typeof(SafeLog), value);
            }
            catch (MissingMethodException)
            {
                const string UnsafeString = "<Removed unsafe log string>";
                return new SafeLog(UnsafeString);
            }
        }
    }
}
