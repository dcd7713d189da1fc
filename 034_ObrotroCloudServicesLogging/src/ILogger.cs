/*
 * Declares the logging contract and the level and type enums it uses; most overloads default to
 * Info and Diagnostic, so a bare message is enough.
 */
using System.Collections.Generic;
namespace Obrotro.CloudServices.Logging
{
    public interface ILogger
    {
        void Write(string message, IDictionary<string, string> properties, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic);
        void Write(string message, LoggingLevel loggingLevel = LoggingLevel.Info, LoggingType type = LoggingType.Diagnostic);
        /// <summary>
        /// Given two strings, this overload wins over the message-and-level one, so the first
        /// string is taken as the event id.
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
        Performance
    }
}
