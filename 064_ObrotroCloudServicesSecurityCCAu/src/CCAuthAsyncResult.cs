using System;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Security.CCAuth.Interop;

namespace Obrotro.CloudServices.Security.CCAuth
{
	/// <summary>
	/// A generic async result that completes with a result of a specific, generic type.
	/// </summary>
	/// <typeparam name="T">The result type of the async operations.</typeparam>
	public class CCAuthAsyncResult<T> : IDisposable
	{
		#region Construction & Destruction

		/// <summary>
		/// Initializes this instance.
		/// </summary>
		/// <param name="handle">The instance of CCAuthHandle that is to be used as the base for this call.</param>
		/// <param name="token">A cancellation token to cancel the operation.</param>
		public CCAuthAsyncResult(CCAuthHandle handle, CancellationToken token = new CancellationToken())
		{
			_ccauthHandle = handle;
			_nativeHandle = handle.GetHandle();
			// Continuations run asynchronously, so TrySet* calls made from the native completion
			// callback do not run awaiting code inline on that thread.
			_tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
			_token = token;

			_nativeMethods = handle.GetNativeMethods();
			// The constructor throws if the native async result cannot be initialized.
			ExceptionHelper.EnsureIsSuccessCode(_nativeMethods.InitializeAsyncResult(_nativeHandle, ref _asyncResult), "Could not initialize native async result.", null);

			// Without a cancellable token no registration is made. Cancellation only asks the
			// native side to stop.
			if (_token != CancellationToken.None)
				_cancellationRegistration = _token.Register(HandleCancellation);
		}
		/// <summary>
		/// Finalizes an instance of the <see cref="CCAuthAsyncResult{T}"/> class.
		/// </summary>
		~CCAuthAsyncResult()
		{
			// Finalizer calls Dispose(false)
			Dispose(false);
		}
		/// <summary>
		/// Closes this instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			// Native resources are already released, so finalization is not needed.
			GC.SuppressFinalize(this);
		}
		protected virtual void Dispose(bool disposing)
		{
			// Repeated Dispose calls, including the finalizer after an explicit Dispose, do
			// nothing.
			if (_disposed)
				return;

			if (disposing)
				_cancellationRegistration.Dispose();

			if (_asyncResult != IntPtr.Zero)
			{
				_nativeMethods.DeinitializeAsyncResult(_asyncResult);
				_asyncResult = IntPtr.Zero;
			}

			_disposed = true;
		}
		protected void ThrowIfDisposed()
		{
			if (_disposed)
			{
				throw new ObjectDisposedException(GetType().Name);
			}
		}
        #endregion Construction & Destruction

        /// <summary>
        /// Returns the task handling the underlying async operation.
        /// </summary>
        public Task<T> Task { get { return _tcs.Task;  } }

		private void HandleCancellation()
		{
			// The task is not completed here. It completes later, when the native end call reports
			// AsyncCanceled in the completion callback.
			_nativeMethods.CancelAsyncResult(_asyncResult);
		}
		protected CCAuthHandle _ccauthHandle;
		protected IntPtr _asyncResult;
		protected IntPtr _nativeHandle;
		protected readonly TaskCompletionSource<T> _tcs;
		protected CancellationToken _token;
		private CancellationTokenRegistration _cancellationRegistration;
        private bool _disposed = false;
        private readonly NativeMethods _nativeMethods;
	}
}
