/*
 * Builds the property lists attached to log entries, such as the calling "Method" and exception
 * details. It also flattens a LogEntry into one space-separated text line. The LogEntry factories
 * and LogExtensions.WriteException take their properties from the Generate methods.
 * CreateEntryContent then walks the entry through UnfoldEntry, together with an optional service
 * context, to produce the text.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.IdentityManagement.Logging
{
    public static class LogHelpers
    {
        internal static IEnumerable<LogEntryProperty> GenerateProperties(
            IEnumerable<LogEntryProperty> properties,
            string filePath,
            string methodName)
        {
            // A null list counts as empty. The caller's properties come first and the Method
            // property comes last.
            return (properties ?? Enumerable.Empty<LogEntryProperty>()).Concat(
                GenerateMethodProperties(filePath, methodName));
        }

        internal static IEnumerable<LogEntryProperty> GenerateProperties(
            IEnumerable<LogEntryProperty> properties,
            Exception exception,
            bool onlyMessage,
            string filePath,
            string methodName)
        {
            // Order is the caller's properties, then the exception properties, then Method. All
            // sequences are lazy, so nothing runs until the result is enumerated.
            return (properties ?? Enumerable.Empty<LogEntryProperty>())
                .Concat(GetExceptionProperties(exception, onlyMessage)).Concat(
                    GenerateMethodProperties(filePath, methodName));
        }

        internal static IEnumerable<LogEntryProperty> GetExceptionProperties(Exception exception, bool onlyMessage)
        {
            // The detailed mode adds the outer type and the inner exception's type, message and
            // stack trace. The inner values are null when there is no inner exception.
            if (!onlyMessage)
            {
                yield return LogEntryProperty.Create(
                    new SafeLog("ExceptionType"),
                    new UnsafeLog(exception.GetType().Name));
                yield return LogEntryProperty.Create(
                    new SafeLog("InnerExceptionType"),
                    new UnsafeLog(exception.InnerException?.GetType().Name));
                yield return LogEntryProperty.Create(
                    new SafeLog("InnerExceptionMessage"),
                    new UnsafeLog(exception.InnerException?.Message));
                yield return LogEntryProperty.Create(
                    new SafeLog("InnerExceptionStackTrace"),
                    new UnsafeLog(exception.InnerException?.StackTrace));
            }

            // ExceptionMessage and StackTrace are emitted in both modes. Because this is an
            // iterator, a null exception fails only when the sequence is enumerated.
            yield return LogEntryProperty.Create(new SafeLog("ExceptionMessage"), new UnsafeLog(exception.Message));
            yield return LogEntryProperty.Create(new SafeLog("StackTrace"), new UnsafeLog(exception.StackTrace));
        }

        internal static IEnumerable<LogEntryProperty> GenerateMethodProperties(string filePath, string methodName)
        {
            yield return LogEntryProperty.Create(new SafeLog("Method"), ToTraceMessage(filePath, methodName));
        }

        internal static string ToRoundTripDateString(this DateTime date)
        {
            // "o" is the culture-independent round-trip format, which keeps fractional seconds and
            // the kind or offset.
            return date.ToString("o");
        }

        internal static string ToRoundTripDateString(this DateTimeOffset date)
        {
            return date.ToString("o");
        }

        public static string ToClassName(string classFilePath)
        {
            // Splits on backslash and slash and removes ".cs", e.g. "C:\src\Orders\OrderService.cs"
            // or "/src/Orders/OrderService.cs" gives "OrderService".
            return classFilePath.Split('\\', '/').Last().Replace(".cs", string.Empty);
        }

        public static ISafeLog ToTraceMessage(ISafeLog message, string filePath, string methodName)
        {
            // A null message becomes an empty SafeLog, so the result is the trace text followed by
            // a space.
            return new SafeLog(
                "{0} {1}", ToTraceMessage(filePath, methodName), message ?? new SafeLog());
        }

        public static ISafeLog ToTraceMessage(string filePath, string methodName)
        {
            return new SafeLog(
                "{0}.{1}", new UnsafeLog(ToClassName(filePath)), new UnsafeLog(methodName));
        }

        public static string CreateEntryContent(LogEntry entry, ObrotroServiceContext serviceContext = null)
        {
            if (entry == null)
            {
                // A null entry yields an empty line instead of throwing.
                return string.Empty;
            }

            // try best to generate the log even the entry contains null object.
            return string.Join(" ", UnfoldEntry(entry, serviceContext));
        }

        private static IEnumerable<string> UnfoldEntry(LogEntry entry, ObrotroServiceContext serviceContext = null)
        {
            // Fields come out in a fixed order: EventTime, EventType, service context, request
            // context, properties, then Message.
            yield return ("EventTime=" + ToRoundTripDateString(entry.Time));
            yield return string.Format("EventType={0}", entry.EntryType);

            if (serviceContext != null)
            {
                yield return serviceContext.Message;
            }

            if (entry.Context != null)
            {
                yield return entry.Context.Message;
            }

            if (entry.Properties.Any())
            {
                // Properties without a name add their bare value, with a null value message as "".
                // Named properties add "Name=Value".
                var surrogate = string.Join(
                    " ",
                    entry.Properties.Select(
                        x => x.Name == null ? x.Value.Message ?? "" : x.Name.Message + "=" + x.Value.Message));
                yield return surrogate;
            }

            // Message is left out when it is empty or whitespace.
            if (!string.IsNullOrWhiteSpace(entry.Message))
            {
                yield return "Message=" + entry.Message;
            }
        }
    }
}
