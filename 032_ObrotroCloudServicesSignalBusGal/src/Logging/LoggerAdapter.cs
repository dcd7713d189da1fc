/*
 * Forwards each ILogger call to the delegate given for its level, with the message and the raw
 * arguments unformatted, so the host does its own formatting.
 */
using System;

namespace Obrotro.CloudServices.SignalBus.Galnozo.Logging
{
    /// <summary>
    /// Passes the kernel's log lines to the host's own logger, one delegate per level.
    /// </summary>
    public sealed class LoggerAdapter : ILogger
    {
        private readonly Action<string, object[]> _info;
        private readonly Action<string, object[]> _warning;
        private readonly Action<string, object[]> _error;

        public LoggerAdapter(Action<string, object[]> info, Action<string, object[]> warning, Action<string, object[]> error)
        {
            _info = info;
            _warning = warning;
            _error = error;
        }

        /// <summary>
        /// A null delegate turns its level into a no-op, and the line is dropped without error.
        /// </summary>
        public void WriteInfo(string message, params object[] args) => _info?.Invoke(message, args);

        public void WriteWarning(string message, params object[] args) => _warning?.Invoke(message, args);

        public void WriteError(string message, params object[] args) => _error?.Invoke(message, args);
    }
}
