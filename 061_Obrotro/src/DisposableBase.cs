using System;

namespace Obrotro
{
    /// <summary>
    /// Provides for resource clean-up and dispose pattern implementation.
    /// </summary>
    public abstract class DisposableBase : IDisposable
    {
        /// <summary>
        /// Gets a value indicating if exceptions will be ignored on clean-up.
        /// </summary>
        protected bool IgnoreDisposeExceptions { get; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="DisposableBase" /> class.
        /// </summary>
        protected DisposableBase()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DisposableBase" /> class.
        /// </summary>
        /// <param name="ignoreDisposeExceptions">
        /// True if exceptions should be ignored on clean-up; false otherwise.
        /// </param>
        protected DisposableBase(bool ignoreDisposeExceptions)
        {
            // The default is true. Passing false lets a DisposeCore exception escape from Dispose,
            // and also from the finalizer.
            IgnoreDisposeExceptions = ignoreDisposeExceptions;
        }

        /// <summary>
        /// Finalizer.
        /// </summary>
        ~DisposableBase()
        {
            // False tells DisposeCore to release only native resources, because other managed
            // objects may already have been finalized.
            Dispose(false);
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // This is not reached if DisposeCore throws. The later finalizer still does nothing,
            // because IsDisposed is already set.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Gets a value indicating if this instance is disposed.
        /// </summary>
        /// <returns>
        /// True if this instance is disposed; false otherwise.
        /// </returns>
        protected bool IsDisposed { get; private set; }

        /// <summary>
        /// Throws an <see cref="ObjectDisposedException" /> if this instance has been
        /// disposed.
        /// </summary>
        protected void CheckDisposed()
        {
            if (IsDisposed)
            {
                throw new ObjectDisposedException(GetType().Name);
            }
        }

        /// <summary>
        /// Core disposal of managed and native resources.
        /// </summary>
        /// <param name="disposing">
        /// True when dispose is called explicitly by the consumer; false when
        /// called from the garbage collector finalizer.
        /// </param>
        protected virtual void DisposeCore(bool disposing)
        {
        }

        // Dispose with explicit exception handling.
        private void Dispose(bool disposing)
        {
            if (IsDisposed)
            {
                return;
            }

            // The flag is set before DisposeCore runs. A repeated, reentrant or finalizer call
            // therefore returns early, even when the first cleanup threw.
            IsDisposed = true;

            try
            {
                DisposeCore(disposing);
            }
            catch (Exception) when (IgnoreDisposeExceptions)
            {
                // Ignore.
            }
        }
    }
}
