using System;

namespace Obrotro.CloudServices.Security.CCAuth.Logging
{
    /// <summary>
    /// Receives the SDK's log messages at or above the configured level.
    /// </summary>
    public interface ILogger : IDisposable
    {
        void Write(LoggingLevel level, string message);
    }

    /// <summary>
    /// Log levels, lowest first; Off logs nothing.
    /// </summary>
    public enum LoggingLevel
    {
        Debug = 0,
        Info = 1,
        Warning = 2,
        Error = 3,
        Off = 4
    }
}
