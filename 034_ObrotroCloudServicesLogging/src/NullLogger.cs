/*
 * Satisfies ILogger with empty methods, so code that needs a logger can run while producing no
 * output at all.
 */
using System.Collections.Generic;
namespace Obrotro.CloudServices.Logging
{
    /// <summary>
    /// Logger that discards all messages.
    /// </summary>
    public sealed class NullLogger : ILogger
    {
        public void Write(string message, IDictionary<string, string> properties, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic)
        {

        }

        public void Write(string message, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic)
        {

        }

        public void Write(string eventid, string message, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic)
        {

        }

        /// <summary>
        /// Since format is never passed to string.Format here, a format string whose placeholders
        /// do not match args raises no exception.
        /// </summary>
        public void WriteFormat(LoggingLevel loggingLevel, LoggingType loggingType, string format, params object[] args)
        {

        }
    }
}
