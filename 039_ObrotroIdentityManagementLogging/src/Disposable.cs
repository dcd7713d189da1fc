using System;

namespace Obrotro.IdentityManagement.Logging
{
    /// <summary>
    ///     This is the base class for any finalizeable type that must not throw inside the finalizer.
    /// </summary>
    /// <remarks>
    ///     We follow the standard IDisposable / finalize pattern with the following restrictions:
    ///     1. we do not throw from Dispose if the object is already disposed
    ///     2. we swallow exceptions inside the finalize
    /// </remarks>
    public abstract class Disposable : IDisposable
    {
        /// <summary>
        ///     Dispose the resource.
        /// </summary>
        /// <param name="disposing">
        ///     TRUE relates to disposing the object while FALSE relates to finalizing the object
        /// </param>
        protected abstract void DisposeCore(bool disposing);

        /// <summary>
        /// Runs DisposeCore with disposing false; exceptions are swallowed below so they never
        /// reach the finalizer thread.
        /// </summary>
        ~Disposable()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            // After an explicit dispose the finalizer has nothing left to do, because DisposeCore
            // has already run with disposing true.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        ///     True means the object is disposed.
        /// </summary>
        protected bool IsDisposed { get; private set; }

        protected void CheckDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        /// <summary>
        /// IsDisposed is set before DisposeCore runs, so a second Dispose or the finalizer returns
        /// early even if DisposeCore threw.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }

            IsDisposed = true;
            try
            {
                DisposeCore(disposing);
            }
            catch (Exception)
            {
                // IMPORTANT - Exception cannot be thrown inside the finalize because that will terminate the process.
            }
        }
    }
}
