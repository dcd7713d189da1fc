/*
 * Formats messages for code that logs without a service context and hands them to the shared
 * Log4NetLogger. Each overload puts a SourceCode value in front of the text. That value names the
 * class and method that called Write, found two stack frames up.
 */
using System.Collections.Generic;
using Obrotro.CloudServices.Logging;

namespace Obrotro.CloudServices.ServiceRuntime.Logging
{
    /// <summary>
    /// Implementation of <see cref="ILogger"/> that used by service runtime libraries themselves internally without any service context. 
    /// </summary>
    public sealed class LoggerLogger : ILogger
    {
        private readonly ILog4NetLogger _log4NetLogger;

        public LoggerLogger() : this(Log4NetLogger.Instance)
        {
        }

        internal LoggerLogger(ILog4NetLogger log4NetLogger)
        {
            _log4NetLogger = log4NetLogger;
        }

        public void Write(string message, IDictionary<string, string> properties, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic)
        {
            // A SourceCode supplied by the caller wins. Otherwise the caller's method is added,
            // into the given dictionary itself or into a new one when properties is null.
            var finalProperties = properties != null && properties.ContainsKey("SourceCode") ? 
                                    properties : 
                                    properties.AddClassAndMethodProperty("SourceCode", StackTraceHelper.GetMethodFrameFromCaller());
            
            // The key=value pairs come first, then the message, for example EventId=X
            // SourceCode=Foo.Bar hello.
            var messageContent = string.Join(" ", finalProperties.AsKeyValuePairs(), message);

            _log4NetLogger.Write(messageContent, loggingLevel);
        }

        public void Write(string message, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic)
        {
            var method = StackTraceHelper.GetMethodFrameFromCaller();
            // If the frame cannot be read the method is null, and the prefix becomes just
            // "SourceCode=." before the message.
            _log4NetLogger.Write($"SourceCode={method?.DeclaringType?.Name}.{method?.Name} {message}", loggingLevel);
        }

        public void Write(string eventid, string message, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic)
        {
            var method = StackTraceHelper.GetMethodFrameFromCaller();
            _log4NetLogger.Write($"SourceCode={method?.DeclaringType?.Name}.{method?.Name} EventId={eventid} {message}", loggingLevel);
        }

        public void WriteFormat(LoggingLevel loggingLevel, LoggingType loggingType, string format, params object[] args)
        {
            var method = StackTraceHelper.GetMethodFrameFromCaller();
            _log4NetLogger.WriteFormat(loggingLevel, $"SourceCode={method?.DeclaringType?.Name}.{method?.Name} {format}", args);
        }
    }
}
