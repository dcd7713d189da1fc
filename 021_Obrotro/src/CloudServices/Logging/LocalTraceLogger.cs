/*
 * Writes each log message to System.Diagnostics.Trace as one line prefixed with the level name;
 * properties and logging type are accepted but not written.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace Obrotro.CloudServices.Logging
{
    public sealed class LocalTraceLogger : ILogger
    {
        /// <summary>
        /// The properties dictionary is never read, so any custom properties are dropped.
        /// </summary>
        public void Write(string message, IDictionary<string, string> properties, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic)
        {
            Trace.WriteLine(loggingLevel + ": " + message);
        }
        public void Write(string message, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic)
        {
            Trace.WriteLine(loggingLevel + ": " + message);
        }

        /// <inheritdoc />
        public void Write(string eventid, string message, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic)
        {
            // For eventid "e1", message "hi" and Warn this writes "Warn: [e1] hi".
            Trace.WriteLine($"{loggingLevel}: [{eventid}] {message}");
        }

        /// <inheritdoc />
        public void WriteFormat(LoggingLevel loggingLevel, LoggingType loggingType, string format, params object[] args)
        {
            // loggingType is not passed on.
            Write(string.Format(format, args), loggingLevel);
        }

    }
}
