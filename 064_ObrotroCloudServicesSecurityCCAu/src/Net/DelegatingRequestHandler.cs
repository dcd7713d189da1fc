using System;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Security.CCAuth.Net
{
    /// <summary>
    /// <see cref="IRequestHandler"/> implementation that sends HTTP requests using delegate.
    /// </summary>
    public class DelegatingRequestHandler : IRequestHandler
    {
        /// <summary>
        /// The delegate owns the whole send; this class only adds the disposed check and the null
        /// guard.
        /// </summary>
        private readonly Func<RequestMessage, System.Threading.CancellationToken, Task<ResponseMessage>> _handler;
        private bool _disposed;

        /// <summary>
        /// Initializes new instance of <see cref="DelegatingRequestHandler"/>.
        /// </summary>
        /// <param name="handler">Handler that maps request message to response message.</param>
        public DelegatingRequestHandler(Func<RequestMessage, System.Threading.CancellationToken, Task<ResponseMessage>> handler)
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
            // Nothing is released here; the flag only makes later SendAsync calls throw.
            // Subclasses overriding this should call the base to keep that behaviour.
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
        public Task<ResponseMessage> SendAsync(RequestMessage request, System.Threading.CancellationToken cancellationToken)
        {
            // The check runs before the delegate, so a disposed handler never invokes it.
            ThrowIfDisposed();

            return _handler(request, cancellationToken);
        }

        /// <summary>
        /// Helper function for instantiating the delegating request handler.
        /// </summary>
        /// <param name="handler">Request send method delegate</param>
        /// <returns></returns>
        public static DelegatingRequestHandler Wrap(Func<RequestMessage, System.Threading.CancellationToken, Task<ResponseMessage>> handler)
        {
            return new DelegatingRequestHandler(handler);
        }
    }
}
