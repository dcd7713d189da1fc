namespace Obrotro.CloudServices.AgentFoundation.Common.Logging
{
    /// <summary>
    /// Interface for Logger service that is used for all Agent logging.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Logs a verbose message.
        /// </summary>
        /// <param name="format">A formattable string to be used in combination with args</param>
        /// <param name="args">List of arguments to be formatted as part of the string</param>
        void Verbose(string format, params object[] args);

        /// <summary>
        /// Logs a verbose message.
        /// </summary>
        /// <param name="message">The uninterpreted message</param>
        void Verbose(string message);

        /// <summary>
        /// Logs an informational message.
        /// </summary>
        /// <param name="format">A formattable string to be used in combination with args</param>
        /// <param name="args">List of arguments to be formatted as part of the string</param>
        void Information(string format, params object[] args);

        /// <summary>
        /// Logs an informational message.
        /// </summary>
        /// <param name="message">The uninterpreted message</param>
        void Information(string message);

        /// <summary>
        /// Logs a warning message.
        /// </summary>
        /// <param name="format">A formattable string to be used in combination with args</param>
        /// <param name="args">List of arguments to be formatted as part of the string</param>
        void Warning(string format, params object[] args);

        /// <summary>
        /// Logs a warning message.
        /// </summary>
        /// <param name="message">The uninterpreted message</param>
        void Warning(string message);

        /// <summary>
        /// Logs an error message.
        /// </summary>
        /// <param name="format">A formattable string to be used in combination with args</param>
        /// <param name="args">List of arguments to be formatted as part of the string</param>
        void Error(string format, params object[] args);

        /// <summary>
        /// Logs an error message.
        /// </summary>
        /// <param name="message">The uninterpreted message</param>
        void Error(string message);

        /// <summary>
        /// Logs a critical message.
        /// </summary>
        /// <param name="format">A formattable string to be used in combination with args</param>
        /// <param name="args">List of arguments to be formatted as part of the string</param>
        void Critical(string format, params object[] args);

        /// <summary>
        /// Logs a critical message.
        /// </summary>
        /// <param name="message">The uninterpreted message</param>
        void Critical(string message);
    }
}
