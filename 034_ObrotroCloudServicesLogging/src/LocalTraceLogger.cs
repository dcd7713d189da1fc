/*
 * Sends every message to System.Diagnostics.Trace as one line that starts with the level name; the
 * properties dictionary and the logging type play no part in the output.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Web;

namespace Obrotro.CloudServices.Logging
{
    /// <summary>
    /// Local trace logger which writes messages to the trace output.
    /// </summary>
    public sealed class LocalTraceLogger : ILogger
    {
        public LocalTraceLogger()
        {
        }
        public void Write(string message, IDictionary<string, string> properties, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic)
        {
            // Concatenating the enum uses its name, so level Warn with message "disk low" prints
            // "Warn: disk low".
            Trace.WriteLine(loggingLevel + ": " + message);

        }

        public void Write(string message, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic)
        {
            Trace.WriteLine(loggingLevel + ": " + message);
        }
        public void Write(string eventid, string message, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic)
        {
            // Level Error, event id "42" and message "failed" give "Error: [42] failed".
            Trace.WriteLine(string.Format("{0}: [{1}] {2}", loggingLevel, eventid, message));
        }

        public void WriteFormat(LoggingLevel loggingLevel, LoggingType loggingType, string format, params object[] args)
        {
            // The message is built first and then sent through the plain Write, so a placeholder
            // index beyond args throws FormatException before anything is traced.
            this.Write(string.Format(format, args), loggingLevel, LoggingType.Diagnostic);
        }
    }
}
