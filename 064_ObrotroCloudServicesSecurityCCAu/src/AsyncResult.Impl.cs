using Obrotro.CloudServices.Security.CCAuth.Interop;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Obrotro.CloudServices.Security.CCAuth
{
	public sealed class CCAuthAsyncCheckAccess : CCAuthAsyncResult<Boolean>
	{
		#region Construction & Destruction

		public CCAuthAsyncCheckAccess(CCAuthHandle handle, CancellationToken token = new CancellationToken()) : base(handle, token)
		{
			// The delegate is held in a readonly field so it stays reachable for as long as native
			// code may call through the pointer made from it.
			_checkAccessCompletionCallback = AsyncCheckAccessCompletionCallbackImpl;
			_policies = IntPtr.Zero;
			_queryContext = IntPtr.Zero;
			_nativeMethods = handle.GetNativeMethods();
			_convert = new CCAuthConvert(_nativeMethods);
		}
		/// <summary>
		/// Finalizes an instance of the <see cref="CCAuthAsyncCheckAccess"/> class.
		/// </summary>
		~CCAuthAsyncCheckAccess()
		{
			// Finalizer calls Dispose(false)
			Dispose(false);
		}

		/// <summary>
		/// Releases unmanaged resources and performs other cleanup operations before the
		/// <see cref="CCAuthAsyncResult{T}"/> is reclaimed by garbage collection.
		/// </summary>
		protected override void Dispose(Boolean disposing)
		{
			// DestroyStructure releases what StructureToPtr allocated inside the struct before the
			// block is freed. Zeroing the pointer makes a second Dispose skip this step.
			if (_queryContext != IntPtr.Zero)
			{
				Marshal.DestroyStructure<NativeQueryContext>(_queryContext);
				_nativeMethods.Free(_queryContext);
				_queryContext = IntPtr.Zero;
			}
			if (_policies != IntPtr.Zero)
			{
				// Each policy is destroyed at its own offset in the contiguous block. For example,
				// with a 24-byte struct, policy 2 starts at byte 48.
				int policySize = Marshal.SizeOf(typeof(NativePolicy));
				for (int i = 0; i < _nativePolicies.Length; i++)
				{
					Marshal.DestroyStructure<NativePolicy>(_policies + policySize * i);
				}
				_nativeMethods.Free(_policies);
				_policies = IntPtr.Zero;
			}
			// The base class deinitializes the native async result and marks this instance
			// disposed.
			base.Dispose(disposing);
		}
		#endregion Construction & Destruction

		/// <summary>
		/// Starts an asynchronous check access request.
		/// </summary>
		/// <param name="requiredPolicy">The access policy to be checked.</param>
		/// <param name="context">The context to be used for the requested access.</param>
		/// <returns>Returns a CCAuthErrorCode indicating the outcome of the operation.</returns>
		public CCAuthErrorCode Begin(AccessPolicy requiredPolicy, AccessQueryContext context)
		{
			if (requiredPolicy == null)
				throw new ArgumentNullException("requiredPolicy");
			if (context == null)
				throw new ArgumentNullException("context");

			ThrowIfDisposed();
			// Wraps the single policy in a one-element array and uses the list overload.
			return Begin(new AccessPolicy[1] { requiredPolicy }, context);
		}
		/// <summary>
		/// Starts an asynchronous check access request.
		/// </summary>
		/// <param name="requiredPolicies">The combined set of access policies to be checked together.</param>
		/// <param name="context">The context to be used for the requested access.</param>
		/// <returns>Returns a CCAuthErrorCode indicating the outcome of the operation.</returns>
		public CCAuthErrorCode Begin(IList<AccessPolicy> requiredPolicies, AccessQueryContext context)
		{
			if (requiredPolicies == null)
				throw new ArgumentNullException("requiredPolicies");
			if (context == null)
				throw new ArgumentNullException("context");

			ThrowIfDisposed();

			// check if there are any individual policy
			if (requiredPolicies.Count == 0)
				return CCAuthErrorCode.Error;

			// The array is sized to the list count, so each policy fills one slot in list order.
			_nativePolicies = new NativePolicy[requiredPolicies.Count];
			_nativeContext = new NativeQueryContext() { admin_claims = IntPtr.Zero };
			try
			{
				int policyCount = 0;

				foreach (var policy in requiredPolicies)
				{
					var nativePolicy = _convert.ToNativePolicy(policy);
					_nativePolicies[policyCount++] = nativePolicy;
				}

				// convert the managed AccessQueryContext instance to its native representation
				_nativeContext = _convert.ToNativeQueryContext(context);
                // The buffer comes from the native library's allocator and is released through its
                // Free in Dispose. It is new, so there is no old content to delete.
                _queryContext = _nativeMethods.Alloc(Marshal.SizeOf(typeof(NativeQueryContext)));
                Marshal.StructureToPtr(_nativeContext, _queryContext, false);

                // copy everything to one contiguous memory block
                int policySize = Marshal.SizeOf(typeof(NativePolicy));
				policyCount = 0;
                // One block of policySize * count bytes. For example, three policies of 24 bytes
                // take 72 bytes.
                _policies = _nativeMethods.Alloc(policySize * requiredPolicies.Count);
                foreach (var policy in _nativePolicies)
				{
					Marshal.StructureToPtr(policy, _policies + policySize * (policyCount++), false);
				}

                // The native call reads these buffers, so they are kept until Dispose rather than
                // freed here.
                var rc = _nativeMethods.AsyncCheckAccessBegin(_asyncResult, _policies, _nativePolicies.Length, _queryContext, _checkAccessCompletionCallback, IntPtr.Zero);
                // Failure and cancellation are reported both through the returned code and through
                // the task, so awaiting callers also see them.
                if (rc == CCAuthErrorCode.AsyncCanceled)
                {
                    _tcs.TrySetCanceled();
                }
                else if (rc != CCAuthErrorCode.Ok)
                {
                    _tcs.TrySetException(new CCAuthException("An error occurred while calling native ccauth_async_check_access_begin.", rc, null));
                }
                return rc;
            }
            catch (Exception ex)
			{
				// A conversion or allocation failure completes the task with the exception.
				// Buffers already allocated stay set and are released by Dispose.
				_tcs.TrySetException(ex);
				return CCAuthErrorCode.Error;
			}
		}

		#region Private Methods

		/// <summary>
		/// The async completion callback to be passed to the check access begin function to indicate an async result has been signaled.
		/// </summary>
		private void AsyncCheckAccessCompletionCallbackImpl(IntPtr asyncResult, IntPtr cbData)
		{
			try
			{
				ThrowIfDisposed();
			}
			catch (ObjectDisposedException)
			{
				// Disposed before the native check completed: end the task and free the converted data.
				_tcs.TrySetCanceled();
				_convert.FreeNativeQueryContext(_nativeContext);
				foreach (var policy in _nativePolicies)
				{
					_convert.FreeNativePolicy(policy);
				}
				_ccauthHandle.ReleaseAsyncCheckAccess(this);
				return;
			}

			// ignore callbacks for handles other than our own
			if (asyncResult != _asyncResult)
				return;

			// Starts as Denied, so only an explicit Granted from the native end call yields true.
			var access = AccessStatusCode.Denied;
			var rc = _nativeMethods.AsyncCheckAccessEnd(asyncResult, ref access);
			switch (rc)
			{
			case CCAuthErrorCode.Ok:
				_tcs.TrySetResult(access == AccessStatusCode.Granted);
				break;

			case CCAuthErrorCode.AsyncCanceled:
				_tcs.TrySetCanceled();
				break;

			default:
				_tcs.TrySetException(new CCAuthException("An error occurred while calling native ccauth_async_check_access_end.", rc, null));
				break;
			}

			// clean up querycontext
			_convert.FreeNativeQueryContext(_nativeContext);
			// Frees the per-policy data created by the converter. The contiguous policy block
			// itself is released only in Dispose.
			foreach (var policy in _nativePolicies)
			{
				_convert.FreeNativePolicy(policy);
			}

			// release us from the ccauthhandle
			_ccauthHandle.ReleaseAsyncCheckAccess(this);
		}
		#endregion Private Methods

		private readonly CheckAccessCompletionCallback _checkAccessCompletionCallback;
		private readonly NativeMethods _nativeMethods;
		private readonly CCAuthConvert _convert;

		private NativePolicy[] _nativePolicies;
		private NativeQueryContext _nativeContext;
		private IntPtr _queryContext;
		private IntPtr _policies;
	}
}
