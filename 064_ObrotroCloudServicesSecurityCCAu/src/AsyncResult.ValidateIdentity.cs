using Obrotro.CloudServices.Security.CCAuth.Interop;
using Obrotro.CloudServices.Security.CCAuth.Net;
using Obrotro.CloudServices.Security.CCAuth.Security;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Obrotro.CloudServices.Security.CCAuth
{
	/// <summary>
	/// An asynchronous result object that completes with the result of an identity validation workflow.
	/// </summary>
	public sealed class CCAuthAsyncValidateIdentity : CCAuthAsyncResult<IIdentityValidationResult>
	{
		#region Construction & Destruction

		public CCAuthAsyncValidateIdentity(CCAuthHandle handle, CancellationToken token = new CancellationToken()) : base(handle, token)
		{
			// The delegate is held in a readonly field so it stays reachable for as long as native
			// code may call through the pointer made from it.
			_validateIdentityCompletionCallback = AsyncValidateIdentityCompletionCallbackImpl;
			_requestInfoInt = IntPtr.Zero;
			_validationContextInt = IntPtr.Zero;

			_nativeMethods = handle.GetNativeMethods();
		}
		/// <summary>
		/// Finalizes an instance of the <see cref="CCAuthAsyncValidateIdentity"/> class.
		/// </summary>
		~CCAuthAsyncValidateIdentity()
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
			// DestroyStructure frees the strings marshalled into the struct before the block
			// itself is freed. Zeroing the pointer makes a second Dispose skip this step.
			if (_validationContextInt != IntPtr.Zero)
			{
				Marshal.DestroyStructure<NativeValidationContext>(_validationContextInt);
				_nativeMethods.Free(_validationContextInt);
				_validationContextInt = IntPtr.Zero;
			}
			if (_requestInfoInt != IntPtr.Zero)
			{
				Marshal.DestroyStructure<NativeRequestMessageInfo>(_requestInfoInt);
				_nativeMethods.Free(_requestInfoInt);
				_requestInfoInt = IntPtr.Zero;
			}
			base.Dispose(disposing);
		}
		#endregion Construction & Destruction

		/// <summary>
		/// Starts an asynchronous identity validation.
		/// </summary>
		/// <param name="authorizationHeader">The required Authorization header.</param>
		/// <param name="validationContext">The context used for the identity validation.</param>
		public CCAuthErrorCode Begin(String authorizationHeader, IdentityValidationContext validationContext)
		{
			// Passing a null request leaves the native request info zeroed, with no URL or
			// callbacks.
			return Begin(authorizationHeader, null, validationContext);
		}
		/// <summary>
		/// Starts an asynchronous identity validation.
		/// </summary>
		/// <param name="authorizationHeader">The required Authorization header.</param>
		/// <param name="request">Information about the service request message.</param>
		/// <param name="validationContext">The context used for the identity validation.</param>
		public CCAuthErrorCode Begin(String authorizationHeader, RequestMessage request, IdentityValidationContext validationContext)
		{
			// Null is checked first so that it raises ArgumentNullException rather than
			// ArgumentException. Empty or whitespace-only headers are then rejected.
			if (authorizationHeader == null)
				throw new ArgumentNullException("authorizationHeader");
			if (String.IsNullOrWhiteSpace(authorizationHeader))
				throw new ArgumentException("authorizationHeader");

			ThrowIfDisposed();

			// Kept so the completion callback can compare the result against the requested
			// AuthorizationMode.
			_validationContext = validationContext;

			// marshal managed IdentityValidationContext to native
            var allowsCustomAdmins = validationContext.AllowCustomAdministrators == null ? -1 : validationContext.AllowCustomAdministrators == true ? 1 : 0;
			// AllowCustomAdministrators is tri-state: null maps to -1, true to 1 and false to 0.
			// For the fetch and skip flags, null counts as false.
			_nativeValidationContext = new NativeValidationContext()
			{
				customer = validationContext.CustomerId,
				allow_custom_admins = allowsCustomAdmins,
				user_mode = (int)validationContext.UserMode,
				fetch_user_claims = validationContext.FetchUserClaims == true ? 1 : 0,
				fetch_directory_claims = validationContext.FetchDirectoryClaims == true ? 1 : 0,
				fetch_admin_claims = validationContext.FetchAdminClaims == true ? 1 : 0,
                fetch_user_groups = validationContext.FetchUserGroups == true ? 1 : 0,
                skip_service_profile = validationContext.SkipServiceProfileValidation == true ? 1 : 0,
                caller_service_name = validationContext.CallerServiceName,
				caller_service_instance = validationContext.CallerServiceInstanceId
			};

			// marshal any following data
			NativeRequestMessageInfo requestInfo = new NativeRequestMessageInfo();
			if (request != null)
			{
				// Native code receives function pointers for these callbacks, so it can pull the
				// request content and headers.
				// Held in fields so they stay reachable until the native completion callback.
				_contentCallback = _ccauthHandle.GetContentCallback(request.Content, null);
				_headerCallback = _ccauthHandle.GetHeaderCallback(request.Headers);

				requestInfo.method = (int)request.Method;
				requestInfo.url = request.Uri;
				requestInfo.userdata = IntPtr.Zero;
				requestInfo.content_callback = _contentCallback != null ? Marshal.GetFunctionPointerForDelegate(_contentCallback) : IntPtr.Zero;
				requestInfo.header_callback = _headerCallback != null ? Marshal.GetFunctionPointerForDelegate(_headerCallback) : IntPtr.Zero;
			}

			// Both structures are copied into native memory before the call. They stay allocated
			// until Dispose.
			_validationContextInt = _nativeMethods.Alloc(Marshal.SizeOf(typeof(NativeValidationContext)));
			Marshal.StructureToPtr(_nativeValidationContext, _validationContextInt, false);

			_requestInfoInt = _nativeMethods.Alloc(Marshal.SizeOf(typeof(NativeRequestMessageInfo)));
			Marshal.StructureToPtr(requestInfo, _requestInfoInt, false);

			try
			{
                // A failed begin also completes the task, so callers awaiting it see the error or
                // cancellation.
                var rc = _nativeMethods.AsyncValidateIdentityBegin(_asyncResult, authorizationHeader, _requestInfoInt, _validationContextInt, _validateIdentityCompletionCallback, IntPtr.Zero);
                if (rc == CCAuthErrorCode.AsyncCanceled)
                {
                    _tcs.TrySetCanceled();
                }
                else if (rc != CCAuthErrorCode.Ok)
                {
                    _tcs.TrySetException(new CCAuthException("An error occurred while calling native ccauth_async_validate_identity_begin.", rc, null));
                }
                return rc;
            }
            catch (Exception ex)
			{
				_tcs.TrySetException(ex);
				return CCAuthErrorCode.Error;
			}
		}

		#region Private Methods

		/// <summary>
		/// The async completion callback to be passed to the validate identity begin function to indicate an async result has been signaled.
		/// </summary>
		private void AsyncValidateIdentityCompletionCallbackImpl(IntPtr asyncResult, IntPtr cbData)
		{
			try
			{
				ThrowIfDisposed();
			}
			catch (ObjectDisposedException)
			{
				// already disposed: complete the task and release us from the ccauthhandle
				_tcs.TrySetCanceled();
				_ccauthHandle.ReleaseAsyncValidateIdentity(this);
				return;
			}

			// ignore callbacks for handles other than our own
			if (asyncResult != _asyncResult)
				return;

			// Stays zero unless the native end call hands back a result, which is freed below once
			// converted.
			IntPtr nativeResult = IntPtr.Zero;
			CCAuthErrorCode rc = _nativeMethods.AsyncValidateIdentityEnd(asyncResult, ref nativeResult);
			if (rc == CCAuthErrorCode.Ok)
			{
				try
				{
					// convert from native to managed result
					IdentityValidationResult result = CCAuthConvert.FromNativeValidationResult(nativeResult);

                    // check if the authorization mode matches the result
                    if (result != null && _validationContext.AuthorizationMode != AuthorizationMode.Unspecified && _validationContext.AuthorizationMode != AuthorizationMode.Either)
                    {
                        // A result that fails the requested mode is replaced. Service-key mode
                        // requires a ServiceName, and bearer-token mode requires a UserId.
                        // Unspecified and Either skip this check.
                        if (_validationContext.AuthorizationMode.HasFlag(AuthorizationMode.ServiceKey) && String.IsNullOrEmpty(result.ServiceName))
                            result = IdentityValidationResult.FromCode(AuthorizationCode.InvalidServiceKey, result);
                        else if (_validationContext.AuthorizationMode.HasFlag(AuthorizationMode.BearerToken) && String.IsNullOrEmpty(result.UserId))
                            result = IdentityValidationResult.FromCode(AuthorizationCode.InvalidBearerToken, result);
                    }

                    _tcs.TrySetResult(result);
				}
				finally
				{
					// free the native result in any case
					if (nativeResult != IntPtr.Zero)
						_nativeMethods.FreeValidationResult(nativeResult);
				}
			}
			else
			{
				// Any other non-Ok code completes the task with a CCAuthException carrying that
				// code.
				if (rc == CCAuthErrorCode.AsyncCanceled)
				{
					_tcs.TrySetCanceled();
				}
				else
				{
					_tcs.TrySetException(new CCAuthException("An error occurred while calling native ccauth_async_validate_identity_end.", rc, null));
				}
			}

			// release us from the ccauthhandle
			_ccauthHandle.ReleaseAsyncValidateIdentity(this);
		}
		#endregion Private Methods

		private readonly ValidateIdentityCompletionCallback _validateIdentityCompletionCallback;
		private ResponseCallback _contentCallback;
		private HeaderCallback _headerCallback;
		private readonly NativeMethods _nativeMethods;

		private IdentityValidationContext _validationContext;
		private NativeValidationContext _nativeValidationContext;
		private IntPtr _validationContextInt;
		private IntPtr _requestInfoInt;
	}
}
