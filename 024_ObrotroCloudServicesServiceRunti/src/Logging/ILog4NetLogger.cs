using System;
using Obrotro.CloudServices.Logging;

namespace Obrotro.CloudServices.ServiceRuntime.Logging
{
    /// <summary>
    /// Defines an interface for logging to Log4Net.
    /// </summary>
    [Obsolete("This interface has been deprecated. Instead use the ILogger from the LogBundle.")]
    public interface ILog4NetLogger
    {
        /// <summary>
        /// Write the specified message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <param name="loggingLevel">The logging level.</param>
        void Write(string message, LoggingLevel loggingLevel = LoggingLevel.Information);

        /// <summary>
        /// Write a formatted log message with an optionally specified parameters.
        /// </summary>
        /// <param name="format">The format of the logging message.</param>
        /// <param name="loggingLevel">The logging level</param>
        /// <param name="args">The arguments.</param>
        void WriteFormat(LoggingLevel loggingLevel, string format, params object[] args);
    }
}
