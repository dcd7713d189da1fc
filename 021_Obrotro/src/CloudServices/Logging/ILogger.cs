/*
 * Logging contract with three Write overloads that default to Info level and Diagnostic type, plus
 * WriteFormat, which takes level and type first, then a format string and its arguments.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.Logging
{
    public interface ILogger
    {
        void Write(string message, IDictionary<string, string> properties, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic);
        void Write(string message, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic);
        /// <summary>
        /// A call with two strings binds here, treating the first as the event id.
        /// </summary>
        void Write(string eventid, string message, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic);
        void WriteFormat(LoggingLevel loggingLevel, LoggingType loggingType, string format, params object[] args);
    }

    public enum LoggingLevel
    {
        Debug,
        Info,
        Warn,
        Error, 
        Fatal, 
        Off
    }

    public enum LoggingType
    {
        Diagnostic, 
        Performance,
        SystemUsage
    }
}
