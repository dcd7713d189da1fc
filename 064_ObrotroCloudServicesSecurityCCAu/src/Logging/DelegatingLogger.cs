using System;

namespace Obrotro.CloudServices.Security.CCAuth.Logging
{
    /// <summary>
    /// <see cref="ILogger"/> implementation that writes using delegate.
    /// </summary>
    public class DelegatingLogger : ILogger
    {
        /// <summary>
        /// The delegate receives every message; any level filtering must happen inside the
        /// delegate.
        /// </summary>
        private readonly Action<LoggingLevel, string> _handler;
        private bool _disposed;

        /// <summary>
        /// Initializes new instance of <see cref="DelegatingLogger"/>.
        /// </summary>
        /// <param name="handler">Logging delegate.</param>
        public DelegatingLogger(Action<LoggingLevel, string> handler)
        {
            if (handler == null)
            {
                throw new ArgumentNullException(nameof(handler));
            }

            _handler = handler;
        }

        /// <inheritdoc />
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Default dispose implementation for sub-classes.
        /// </summary>
        /// <param name="disposing">true if called explicitly; otherwise false.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Nothing is released here; the flag only makes later Write calls throw. Overrides
            // should call the base to keep that behaviour.
            _disposed = true;
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        /// <inheritdoc />
        public void Write(LoggingLevel level, string message)
        {
            // After disposal Write throws instead of silently dropping messages, so late log calls
            // raise ObjectDisposedException.
            ThrowIfDisposed();

            _handler(level, message);
        }

        /// <summary>
        /// Helper function for instantiating the delegating logger.
        /// </summary>
        /// <param name="handler">Logging delegate</param>
        /// <returns></returns>
        public static DelegatingLogger Wrap(Action<LoggingLevel, string> handler)
        {
            return new DelegatingLogger(handler);
        }
    }
}
