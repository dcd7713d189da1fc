/*
 * Implements ILogger with every method discarding its input, for use where a logger is required
 * but no output is wanted.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Logging
{
    public sealed class NullLogger : ILogger
    {
        /// <inheritdoc />
        public void Write(string message, IDictionary<string, string> properties, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic)
        {
            // ignoring
        }

        /// <inheritdoc />
        public void Write(string message, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic)
        {
            // ignoring
        }

        /// <inheritdoc />
        public void Write(string eventid, string message, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic)
		{
			// ignoring
		}

        /// <inheritdoc />
        public void WriteFormat(LoggingLevel loggingLevel, LoggingType loggingType, string format, params object[] args)
        {
            // ignoring
        }
    }
}
