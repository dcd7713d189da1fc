using System;
using System.Threading;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Represents a CMP asynchronous operation.
    /// </summary>
    internal class CmpAsync : IAsyncResult
    {
        /// <summary>
        /// Whether the operation has already been ended.
        /// </summary>
        private int hasEnded;

        /// <summary>
        /// The type of operation being performed.
        /// </summary>
        private readonly string operationType;

        /// <summary>
        /// Whether the operation has completed.
        /// </summary>
        private bool complete;

        /// <summary>
        /// The error that occured, or <c>null</c> if no error occured.
        /// </summary>
        private Exception error;

        /// <summary>
        /// Data associated with the operation overall.
        /// </summary>
        private object operationData;

        private object stateLock = new object();
        /// <summary>
        /// The event is created unsignalled and is set only once, by the first SetCompleted call.
        /// </summary>
        private ManualResetEvent handle = new ManualResetEvent(false);

        /// <summary>
        /// Initialises a new instance of the <see cref="CmpAsync"/> class.
        /// </summary>
        /// <param name="asyncOperationType">
        /// The type of operation being performed.
        /// </param>
        internal CmpAsync(string asyncOperationType)
            : this(asyncOperationType, null)
        {
        }

        /// <summary>
        /// Initialises a new instance of the <see cref="CmpAsync"/> class.
        /// </summary>
        /// <param name="asyncOperationType">
        /// The type of operation being performed.
        /// </param>
        /// <param name="asyncState">
        /// The operation's state.
        /// </param>
        internal CmpAsync(string asyncOperationType, object asyncState)
        {
            this.operationType = asyncOperationType;
            this.operationData = asyncState;
        }

        /// <summary>
        /// Gets the data associated with the operation.
        /// </summary>
        /// <value>
        /// The operation state.
        /// </value>
        public object AsyncState
        {
            get
            {
                lock (this.stateLock)
                {
                    return this.operationData;
                }
            }
        }

        /// <summary>
        /// Gets a wait handle that is used to wait for an asynchronous
        /// operation to complete.
        /// </summary>
        /// <value>
        /// The wait handle.
        /// </value>
        public WaitHandle AsyncWaitHandle
        {
            get { return this.handle; }
        }

        /// <summary>
        /// Gets a value indicating whether the asynchronous operation completed synchronously.
        /// </summary>
        /// <value>
        /// If <c>true</c> the operation completed synchronously.
        /// </value>
        public bool CompletedSynchronously
        {
            // This is always false, even when the work ran inline because the caller was already
            // on the worker thread.
            get { return false; }
        }

        /// <summary>
        /// Gets a value indicating whether the asynchronous operation has been completed.
        /// </summary>
        /// <value>
        /// If <c>true</c> the operation has been completed.
        /// </value>
        public bool IsCompleted
        {
            get
            {
                lock (this.stateLock)
                {
                    return this.complete;
                }
            }
        }

        /// <summary>
        /// Ends the specified asynchronous operation.
        /// </summary>
        /// <param name="asyncResult">
        /// The state for the operation to end.
        /// </param>
        internal static void EndAsyncOperation(IAsyncResult asyncResult, string asyncOperationType)
        {
            if (asyncResult is CmpAsync cmpResult)
            {
                cmpResult.EndAsyncOperation(asyncOperationType);
            }
            else
            {
                throw new ArgumentException(Properties.Resources.WrongAsyncResult);
            }
        }

        /// <summary>
        /// Ends the async operation.
        /// </summary>
        /// <param name="asyncOperationType">
        /// The type of operation that must match the original.
        /// </param>
        private void EndAsyncOperation(string asyncOperationType)
        {
            // An ordinal tag match stops a result from one operation type being ended by another
            // type's End method.
            if (!string.Equals(this.operationType, asyncOperationType, StringComparison.Ordinal))
            {
                throw new ArgumentException(Properties.Resources.WrongAsyncResult);
            }

            // Only the first End call proceeds; any later call throws ArgumentException, even
            // while the first one is still waiting.
            if (1 == Interlocked.CompareExchange(ref this.hasEnded, 1, 0))
            {
                throw new ArgumentException(Properties.Resources.DoubleEndForAsyncOperation);
            }

            try
            {
                // This blocks until SetCompleted runs, and the handle is closed afterwards, so
                // AsyncWaitHandle is unusable after End.
                this.handle.WaitOne();
            }
            finally
            {
                this.handle.Close();
            }

            if (this.error != null)
            {
                // Rethrowing here replaces the original stack trace with this location.
                throw this.error;
            }
        }

        /// <summary>
        /// Sets the operation as having completed.
        /// </summary>
        /// <param name="asyncError">
        /// The error that occured, or null if no error occured.
        /// </param>
        internal void SetCompleted(Exception asyncError)
        {
            this.SetCompleted(asyncError, null);
        }

        /// <summary>
        /// Sets the operation as having completed.
        /// </summary>
        /// <param name="asyncError">
        /// The error that occured, or null if no error occured.
        /// </param>
        /// <param name="outputState">
        /// The operation state to set, or <c>null</c> to maintain the original
        /// state instance.
        /// </param>
        internal void SetCompleted(Exception asyncError, object outputState)
        {
            lock (this.stateLock)
            {
                // Only the first completion is kept; later calls are ignored and cannot change the
                // error or the state.
                if (!this.complete)
                {
                    this.complete = true;
                    this.error = asyncError;

                    // A null output keeps the original state, so a null value can never be
                    // returned as a result.
                    if (outputState != null)
                    {
                        this.operationData = outputState;
                    }

                    this.handle.Set();
                }
            }
        }
    }
}
