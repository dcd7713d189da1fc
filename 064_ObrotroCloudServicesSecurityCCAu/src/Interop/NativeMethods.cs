using System;
using System.Runtime.InteropServices;
using Obrotro.CloudServices.Security.CCAuth.Logging;
using Obrotro.CloudServices.Security.CCAuth.Security;

namespace Obrotro.CloudServices.Security.CCAuth.Interop
{
    /// <summary>
    /// This wrapper class loads and wraps the sdk_impl_&lt;platform&gt; 
    /// native library and provides simple managed methods to utilize it. This class is an
    /// internal implementation class used by the Obrotro CCAuth class and is not meant to be
    /// used directly.
    /// </summary>
    internal sealed class NativeMethods
    {
        /// <summary>
        /// Every delegate below takes this calling convention, so it must match how the native
        /// library exports its functions. If they differ, the stack is cleaned up wrongly on each
        /// call and the process can be corrupted without any exception.
        /// </summary>
        public const CallingConvention CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl;

        #region Properties
        /// <summary>
        /// Records which platform build of the native library the pointers below were resolved
        /// from. Every other member of this class only works through the loaded pointers.
        /// </summary>
        public NativeLibrary LibraryType { get; set; }
        #endregion // Properties

        #region Library Constructor / Finalizer

        /// <summary>
        /// c'tor for the native methods wrapper.
        /// </summary>
        public NativeMethods(NativeLibrary library, NativeLibraryLoader loader)
        {
            // Assign the type of library that we loaded
            LibraryType = library;

            // Initialize the global function pointer for global init
            loader.Load("_global_init", out _global_init);

            // Initialize the global function pointer for global deinit
            loader.Load("_global_deinit", out _global_deinit);

            // Initialize the global function pointer for global cache clear
            loader.Load("_global_cache_clear", out _global_cache_clear);

            // Initialize the function pointer for zero_alloc
            loader.Load("_zero_alloc", out _zero_alloc);

            // Initialize the function pointer for _free
            loader.Load("_free", out _free);

            // Initialize the function delegate for Initializing a CCAuth handle
            loader.Load("_init", out _init);

            // Initialize the function pointer to deinitialize a handle
            loader.Load("_deinit", out _deinit);

            // Initialize the function pointer to get the source handle from a clone
            loader.Load("_source", out _source);

            // Initialize the function pointer to clone a handle
            loader.Load("_clone", out _clone);

            // Initialize the function pointer to async results
            loader.Load("_async_result_init", out _async_result_init);

            // Initialize the function pointer to deinit async results
            loader.Load("_async_result_deinit", out _async_result_deinit);

            // Initialize the function pointer to get async results request
            loader.Load("_async_get_request", out _async_get_request);

            // Initialize the function pointer to get the async results response
            loader.Load("_async_get_response", out _async_get_response);

            // Initialize the function pointer to complete an async operation
            loader.Load("_async_next", out _async_next);

            // Initialize the function pointer to cancel / work with async handles
            loader.Load("_async_result_cancel", out _async_result_cancel);

            // Initialize the function pointer to set a string configuration option
            loader.Load("_config_string", out _config_string);

            // Initialize the function pointer to set an integer config option
            loader.Load("_config_int", out _config_int);

            // Initialize the function pointer to set the circuit breaker requirement for Poi
            loader.Load("_config_circuitbreaker_requirement", out _config_circuitbreaker_requirement);

            // Initialize the function pointer to set the bearer token requirement for validating an identity
            loader.Load("_config_bearertoken_requirement", out _config_bearertoken_requirement);

            // Initialize the function pointer to set the service key requirement for validating an identity
            loader.Load("_config_servicekey_requirement", out _config_servicekey_requirement);

            // Initialize the function pointer to configure a request callback
            loader.Load("_config_request_callback", out _config_request_callback);

            // Initialize the function pointer to configure an async request callback
            loader.Load("_config_async_request_callback", out _config_async_request_callback);

            // Initialize the function pointer to configure a sign callback
            loader.Load("_config_sign_callback", out _config_sign_callback);

            // Initialize the function pointer to configure a verify callback
            loader.Load("_config_verify_callback", out _config_verify_callback);

            // Initialize the function pointer to configure a log callback
            loader.Load("_config_log_callback", out _config_log_callback);

            // Initialize the function pointer to configure a rand callback
            loader.Load("_config_rand_callback", out _config_rand_callback);

            // Initialize the function pointer to encode an rsa key for sending over the wire
            loader.Load("_encode_rsakey", out _encode_rsakey);

            // Initialize the function pointer to decode an rsa key from the wire
            loader.Load("_decode_rsakey", out _decode_rsakey);

            // Initialize the function pointer to copy a key parameter
            loader.Load("_copy_rsaparam", out _copy_rsaparam);

            // Initialize the function pointer to reset an rsa parameter object
            loader.Load("_reset_rsaparams", out _reset_rsaparams);

            // Initialize the function pointer to free rsa parameters
            loader.Load("_free_rsaparams", out _free_rsaparams);

            // Initialize the function pointer to create an authorization header from a token / key pair
            loader.Load("_create_autheader", out _create_autheader);

            // Initialize the function pointer to parse an authorization header
            loader.Load("_parse_autheader", out _parse_autheader);

            // Initialize the function pointer to create a service key
            loader.Load("_create_servicekey", out _create_servicekey);

            // Initialize the function pointer to decode a service key
            loader.Load("_decode_servicekey", out _decode_servicekey);

            // Initialize the function pointer to reset a service key object
            loader.Load("_reset_servicekey", out _reset_servicekey);

            // Initialize the function pointer to free a service key
            loader.Load("_free_servicekey", out _free_servicekey);

            // Initialize the function pointer to get a policy required for a given request
            loader.Load("_required_policy", out _required_policy);

            // Initialize the function pointer to free a policy
            loader.Load("_free_policy", out _free_policy);

            // Initialize the function pointer to validate a request header
            loader.Load("_validate_identity", out _validate_identity);

            // Initialize the function pointer to validate a request with poi in it
            loader.Load("_validate_identity_with_proof", out _validate_identity_with_proof);

            // Initialize the function pointer to free an identity
            loader.Load("_free_identity", out _free_identity);

            // Initialize the function pointer to perform async validation
            loader.Load("_async_validate_identity_begin", out _async_validate_identity_begin);

            // Initialize the function pointer to finish async validation
            loader.Load("_async_validate_identity_end", out _async_validate_identity_end);

            // Initialize the function pointer to perform a check access
            loader.Load("_check_access", out _check_access);

            // Initialize the function pointer to perform async check access
            loader.Load("_async_check_access_begin", out _async_check_access_begin);

            // Initialize the function pointer to finish the async check access
            loader.Load("_async_check_access_end", out _async_check_access_end);

            // Initialize the function pointer to allocate an array
            loader.Load("_alloc_array", out _alloc_array);

            // Initialize the function pointer to free an array
            loader.Load("_free_array", out _free_array);

            // Initialize the function pointer to free query admin claims
            loader.Load("_free_admin_claims", out _free_admin_claims);
        }
        #endregion // Library Constructor / Finalizer


        #region Global Methods
        /// <summary>
        /// Initializes the native library
        /// </summary>
        public CCAuthErrorCode InitializeLibrary()
        {
            // Global initialization has to succeed before any handle is created. Its error code is
            // passed straight through so that the caller can decide whether to proceed.
            return _global_init();
        }

        /// <summary>
        /// Deinitializes the native library
        /// </summary>
        public void DeinitLibrary()
        {
            // This returns nothing, so a failure during teardown cannot be observed from managed
            // code.
            _global_deinit();
        }

        /// <summary>
        /// Clears the internal cache
        /// </summary>
        public void ClearCache()
        {
            _global_cache_clear();
        }

        /// <summary>
        /// Allocates a buffer of zeroed memory within the native library
        /// </summary>
        /// <param name="size">The size of the buffer</param>
        /// <returns>A pointer to the block of memory if it was allocated, otherwise NULL</returns>
        public IntPtr Alloc(int size)
        {
            // The size is an int, so a negative value reaches the native side unchanged. A null
            // pointer signals allocation failure, and any non-null block must be released with
            // Free.
            return _zero_alloc(size);
        }

        /// <summary>
        /// Frees a buffer allocated with NativeMethods.Alloc
        /// </summary>
        /// <param name="block">The block of memory to free</param>
        public void Free(IntPtr block)
        {
            // Pass only blocks returned by Alloc. Memory from another allocator must not be freed
            // here.
            _free(block);
        }
        #endregion // Global Methods


        #region Instance Methods

        /// <summary>
        /// Wraps the public CCAuthInit function
        /// </summary>
        /// <param name="handle">A reference to the handle to initialize</param>
        /// <returns>A CCAuthErrorCode indicating the result of the operation</returns>
        public CCAuthErrorCode Initialize(ref IntPtr handle)
        {
            // The handle is passed by ref because the native side writes the new handle value into
            // it. On failure, check the returned code rather than the pointer.
            return _init(ref handle);
        }

        /// <summary>
        /// Wraps the public CCAuthFree function
        /// </summary>
        /// <param name="handle"></param>
        public void Deinitialize(IntPtr handle)
        {
            // After this call the handle value must not be used again, including by async results
            // created from it.
            _deinit(handle);
        }

        /// <summary>
        /// Gets the source handle for a given copy 
        /// </summary>
        /// <param name="handle">The copy that we want to get the source for</param>
        /// <param name="source">The destination to get the source value</param>
        /// <returns>A CCAuthErrorCode indicating the success or failure of the operation</returns>
        public CCAuthErrorCode GetHandleSource(IntPtr handle, ref IntPtr source)
        {
            // The source is written into the caller's variable only through the ref pointer, so
            // read it only after a success code.
            return _source(handle, ref source);
        }

        /// <summary>
        /// Makes a clone of the handle
        /// </summary>
        /// <param name="handle">The handle to copy</param>
        /// <param name="copy">The copy of handle</param>
        /// <returns>A CCAuthErrorCode indicating the result of the operation</returns>
        public CCAuthErrorCode Clone(IntPtr handle, ref IntPtr copy)
        {
            // Clone writes a new handle into copy that has to be deinitialized separately from the
            // original.
            return _clone(handle, ref copy);
        }

        /// <summary>
        /// Initializes an async result object
        /// </summary>
        /// <param name="handle">The parent CCAuth handle</param>
        /// <param name="asyncResult">The async result value</param>
        /// <returns>A CCAuthErrorCode indicating the result of the operation</returns>
        public CCAuthErrorCode InitializeAsyncResult(IntPtr handle, ref IntPtr asyncResult)
        {
            // The async result depends on the handle passed here and must be deinitialized with
            // DeinitializeAsyncResult.
            return _async_result_init(handle, ref asyncResult);
        }

        /// <summary>
        /// Deinitializes an async result object
        /// </summary>
        /// <param name="asyncResult">The async result value</param>
        public void DeinitializeAsyncResult(IntPtr asyncResult)
        {
            _async_result_deinit(asyncResult);
        }

        /// <summary>
        /// Gets the async request value
        /// </summary>
        /// <param name="asyncResult">The async result</param>
        /// <param name="requestPtr">The request message to send</param>
        /// <returns>A CCAuthErrorCode indicating the result of the operation</returns>
        public CCAuthErrorCode GetAsyncRequest(IntPtr asyncResult, ref IntPtr requestPtr)
        {
            // The request pointer refers to native memory owned by the async result, not to a
            // managed copy.
            return _async_get_request(asyncResult, ref requestPtr);
        }

        /// <summary>
        /// Gets the async response value
        /// </summary>
        /// <param name="asyncResult">The async result object</param>
        /// <param name="responsePtr">The async response</param>
        /// <returns>A ccauth error code indicating success or failure</returns>
        public CCAuthErrorCode GetAsyncResponse(IntPtr asyncResult, ref IntPtr responsePtr)
        {
            // The response pointer also refers to native memory tied to the async result.
            return _async_get_response(asyncResult, ref responsePtr);
        }

        /// <summary>
        /// Completes the current async operation and moves onto the next one
        /// </summary>
        /// <param name="asyncResult">The async result</param>
        public void AsyncNext(IntPtr asyncResult)
        {
            // Completes the current step before the next step is exposed through the request and
            // response getters.
            _async_next(asyncResult);
        }

        /// <summary>
        /// Cancels execution of an async handle
        /// </summary>
        public CCAuthErrorCode CancelAsyncResult(IntPtr asyncResult)
        {
            // A cancelled async result still has to be deinitialized separately.
            return _async_result_cancel(asyncResult);
        }

        /// <summary>
        /// Wraps the global library initialization
        /// </summary>
        /// <returns>CCAuthErrorCode indicating the result of the initialization</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode global_init();
        /// <summary>
        /// Every delegate field is readonly and assigned only in the constructor, so a
        /// NativeMethods instance is bound to one loaded library for its whole life.
        /// </summary>
        private readonly global_init _global_init;

        /// <summary>
        /// Wraps the global library deinitialization
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate void global_deinit();
        private readonly global_deinit _global_deinit;

        /// <summary>
        /// Wraps the global cache clear
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate void global_cache_clear();
        private readonly global_cache_clear _global_cache_clear;

        /// <summary>
        /// Allocates a zeroed block of memory within the native library
        /// </summary>
        /// <param name="size">The size of the block</param>
        /// <returns>A pointer to the block of memory</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate IntPtr zero_alloc(int size);
        /// <summary>
        /// Memory from this allocator belongs to the native library and must go back through free.
        /// Releasing it with a managed or CRT allocator would mismatch heaps.
        /// </summary>
        private readonly zero_alloc _zero_alloc;

        /// <summary>
        /// Frees a block of memory allocated within the native library
        /// </summary>
        /// <param name="block">The block of memory to free</param>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate void free(IntPtr block);
        private readonly free _free;

        /// <summary>
        /// Wraps CCAuthInit
        /// </summary>
        /// <param name="handle">The handle to initialize</param>
        /// <returns>CCAuthErrorCode indicating the result of the operation</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode init(ref IntPtr handle);
        /// <summary>
        /// The native side writes the new handle through the ref pointer. The handle is released
        /// only through deinit.
        /// </summary>
        private readonly init _init;

        /// <summary>
        /// Wraps CCAuthFree
        /// </summary>
        /// <param name="handle">The handle to deinitialize</param>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate void deinit(IntPtr handle);
        private readonly deinit _deinit;

        /// <summary>
        /// Gets the source handle of a clone
        /// </summary>
        /// <param name="handle">The clone</param>
        /// <param name="source">The destination for the source handle</param>
        /// <returns>CCAuthErrorCode indicating the result of the operation</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode source(IntPtr handle, ref IntPtr source);
        /// <summary>
        /// Source is defined only for a handle that came from clone.
        /// </summary>
        private readonly source _source;

        /// <summary>
        /// Clones a handle
        /// </summary>
        /// <param name="handle">The handle to clone</param>
        /// <param name="copy">The destination for the clone</param>
        /// <returns>CCAuthErrorCode indicating the result of the operation</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode clone(IntPtr handle, ref IntPtr copy);
        /// <summary>
        /// The clone is a separate native handle written through the ref pointer.
        /// </summary>
        private readonly clone _clone;

        /// <summary>
        /// Initializes an async result object
        /// </summary>
        /// <param name="handle">The parent handle</param>
        /// <param name="asyncResult">The destination for the async result</param>
        /// <returns>CCAuthErrorCode indicating the result of the operation</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode async_result_init(IntPtr handle, ref IntPtr asyncResult);
        /// <summary>
        /// The async result is tied to the parent handle passed in, so it should be deinitialized
        /// before that handle is.
        /// </summary>
        private readonly async_result_init _async_result_init;

        /// <summary>
        /// Deinitializes an async result object
        /// </summary>
        /// <param name="asyncResult">The async result to deinitialize</param>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate void async_result_deinit(IntPtr asyncResult);
        private readonly async_result_deinit _async_result_deinit;

        /// <summary>
        /// Gets the pending request of an async result
        /// </summary>
        /// <param name="asyncResult">The async result</param>
        /// <param name="requestPtr">The destination for the request</param>
        /// <returns>CCAuthErrorCode indicating the result of the operation</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode async_get_request(IntPtr asyncResult, ref IntPtr requestPtr);
        private readonly async_get_request _async_get_request;

        /// <summary>
        /// Gets the response of an async result
        /// </summary>
        /// <param name="asyncResult">The async result</param>
        /// <param name="responsePtr">The destination for the response</param>
        /// <returns>CCAuthErrorCode indicating the result of the operation</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode async_get_response(IntPtr asyncResult, ref IntPtr responsePtr);
        private readonly async_get_response _async_get_response;

        /// <summary>
        /// Moves an async result onto its next operation
        /// </summary>
        /// <param name="asyncResult">The async result</param>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate void async_next(IntPtr asyncResult);
        /// <summary>
        /// This returns no error code, so the managed side cannot tell whether there was a next
        /// operation.
        /// </summary>
        private readonly async_next _async_next;

        /// <summary>
        /// Cancels an async result
        /// </summary>
        /// <param name="asyncResult">The async result to cancel</param>
        /// <returns>CCAuthErrorCode indicating the result of the operation</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode async_result_cancel(IntPtr asyncResult);
        private readonly async_result_cancel _async_result_cancel;

        /// <summary>
        /// Wraps CCAuthConfigString
        /// </summary>
        /// <param name="handle">The handle to configure</param>
        /// <param name="option">The configuration option that we want to set.</param>
        /// <param name="value">The string value used to set the configuration option</param>
        /// <returns>CCAuthErrorCode indicating the status of the configuration</returns>
        [UnmanagedFunctionPointer(CallingConvention, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private delegate CCAuthErrorCode config_string(
            IntPtr handle,
            ConfigurationOption option,
            [MarshalAs(UnmanagedType.LPStr)]string value
            );
        /// <summary>
        /// BestFitMapping off with ThrowOnUnmappableChar on makes a character that has no ANSI
        /// equivalent throw during marshalling. Without it, the character would silently become a
        /// look-alike and a different value would reach the native side. The same flags on the
        /// other string delegates serve the same purpose.
        /// </summary>
        private readonly config_string _config_string;

        /// <summary>
        /// Wraps CCAuthConfigInt
        /// </summary>
        /// <param name="handle">The handle to configure</param>
        /// <param name="option">The configuration option that we want to set</param>
        /// <param name="value">The integer value used to set the configuration option</param>
        /// <returns>CCAuthErrorCode indicating the status of the configuration</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode config_int(
            IntPtr handle,
            ConfigurationOption option,
            int value
            );
        private readonly config_int _config_int;

        /// <summary>
        /// Wraps CCAuthConfigCircuitBreakerRequirement 
        /// </summary>
        /// <param name="handle">The handle to configure</param>
        /// <param name="requirement">The circuit breaker configuration</param>
        /// <returns>A CCAuthErrorCode with the status of the configuration</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode config_circuitbreaker_requirement(
            IntPtr handle,
            ref NativeCircuitBreakerRequirement requirement
            );
        private readonly config_circuitbreaker_requirement _config_circuitbreaker_requirement;

        /// <summary>
        /// Wraps CCAuthConfigBearerTokenRequirement 
        /// </summary>
        /// <param name="handle">The handle to configure</param>
        /// <param name="requirement">The requirement that we require for validating a bearer token</param>
        /// <returns>A CCAuthErrorCode with the status of the configuration</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode config_bearertoken_requirement(
            IntPtr handle,
            ref NativeBearerTokenRequirement requirement
            );
        private readonly config_bearertoken_requirement _config_bearertoken_requirement;

        /// <summary>
        /// Wraps CCAuthConfigServiceKeyRequirement
        /// </summary>
        /// <param name="handle">The handle to configure</param>
        /// <param name="requirement">The requirement to set</param>
        /// <returns>CCAuthErrorCode indicating the status of the configuration</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode config_servicekey_requirement(
            IntPtr handle,
            ref NativeServiceKeyRequirement requirement
            );
        private readonly config_servicekey_requirement _config_servicekey_requirement;

        /// <summary>
        /// Delegate for a performing a request
        /// </summary>
        /// <param name="handle">The CCAuth handle used to make the request</param>
        /// <param name="value">The request callback function pointer</param>
        /// <returns>CCAuthErrorCode indicating the status of the configuration</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode config_request_callback(
            IntPtr handle,
            RequestCallback value
            );
        /// <summary>
        /// The callback is turned into a native function pointer. That pointer stays valid only
        /// while the managed delegate is alive, so the caller must keep a reference to the delegate
        /// for as long as the handle may call it. If the delegate is collected, the native side
        /// calls into freed code.
        /// </summary>
        private readonly config_request_callback _config_request_callback;

        /// <summary>
        /// Wraps CCAuthConfigAsyncRequestCallback; configures a request callback that identifies itself as an async invocation
        /// by invoking a callback when the response has completed.
        /// </summary>
        /// <param name="handle">The CCAuth handle instance to configure</param>
        /// <param name="value">The callback to invoke within the async request function</param>
        /// <returns>CCAuthErrorCode indicating the success or failure of the operation</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode config_async_request_callback(
            IntPtr handle,
            AsyncRequestCallback value
            );
        /// <summary>
        /// The lifetime rule for the request callback applies here too. This delegate must stay
        /// referenced for as long as async requests can complete on the handle.
        /// </summary>
        private readonly config_async_request_callback _config_async_request_callback;

        /// <summary>
        /// Wraps CCAuthConfigSignCallback
        /// </summary>
        /// <param name="handle">The handle to configure</param>
        /// <param name="value">The callback to invoke to perform a signing operation</param>
        /// <returns>CCAuthErrorCode indicating the status of the configuration</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode config_sign_callback(
            IntPtr handle,
            SignCallback value
            );
        /// <summary>
        /// The sign callback delegate must be kept referenced by the caller while the handle is in
        /// use, because only a native thunk of it is stored.
        /// </summary>
        private readonly config_sign_callback _config_sign_callback;

        /// <summary>
        /// Wraps CCAuthConfigVerifyCallback
        /// </summary>
        /// <param name="handle">The handle to configure</param>
        /// <param name="value">The callback to invoke to perform a verification operation</param>
        /// <returns>CCAuthErrorCode indicating the status of the configuration</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode config_verify_callback(
            IntPtr handle,
            VerifyCallback value
            );
        /// <summary>
        /// The verify callback delegate must stay referenced by the caller while the handle is in
        /// use, for the same reason as the sign callback.
        /// </summary>
        private readonly config_verify_callback _config_verify_callback;

        /// <summary>
        /// Wraps CCAuthConfigLogCallback
        /// </summary>
        /// <param name="handle">The handle to configure</param>
        /// <param name="value">The callback to use for performing log operations</param>
        /// <param name="level">The verbosity of output to log</param>
        /// <param name="userdata">User data that's associated with the logger</param>
        /// <returns>CCAuthErrorCode indicating the status of the configuration</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode config_log_callback(
            IntPtr handle,
            LogCallback value,
            LoggingLevel level,
            IntPtr userdata
            );
        /// <summary>
        /// The userdata pointer is handed to the native side unchanged. The log callback delegate
        /// must outlive every call that the native side can make through it.
        /// </summary>
        private readonly config_log_callback _config_log_callback;

        /// <summary>
        /// The native library calls the random generation callback. As with the other callbacks,
        /// the delegate passed in has to stay reachable for as long as the handle can invoke it.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode config_rand_callback(IntPtr handle, RandCallback value);
        private readonly config_rand_callback _config_rand_callback;

        /// <summary>
        /// Wraps CCAuthEncodeRsaKey
        /// </summary>
        /// <param name="rsaParameters">The rsa parameters to encode</param>
        /// <param name="encodedKey">The destination to store the pointer to the encoded key, or null pointer if unsuccessful</param>
        /// <returns>CCAuthErrorCode referencing CCAuthEncodeRsaKey</returns>
        [UnmanagedFunctionPointer(CallingConvention, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private delegate CCAuthErrorCode encode_rsakey(
            ref NativeRsaParameters rsaParameters,
            ref IntPtr encodedKey
            );
        /// <summary>
        /// The encoded key is written back as a native pointer, not a managed string. It stays
        /// native memory that the caller must read and then release.
        /// </summary>
        private readonly encode_rsakey _encode_rsakey;

        /// <summary>
        /// Wraps CCAuthDecodeRsaKey.
        /// </summary>
        /// <param name="encodedKey">The string value that contains the encoded key</param>
        /// <param name="rsaParameters">The destination for the rsa parameters</param>
        /// <returns>CCAuthErrorCode referencing CCAuthDecodeRsaKey</returns>
        [UnmanagedFunctionPointer(CallingConvention, BestFitMapping = false, ThrowOnUnmappableChar=true)]
        private delegate CCAuthErrorCode decode_rsakey(
            [MarshalAs(UnmanagedType.LPStr)] string encodedKey,
            ref IntPtr rsaParameters
            );
        /// <summary>
        /// The decoded parameters are allocated natively and returned as a pointer. Release them
        /// with FreeRsaParameters.
        /// </summary>
        private readonly decode_rsakey _decode_rsakey;

        /// <summary>
        /// Wraps CCAuthCopyRsaParameter 
        /// </summary>
        /// <param name="parameter">The destination parameter</param>
        /// <param name="data">The source data to copy</param>
        /// <param name="size">The size of the source data</param>
        /// <returns>CCAuthErrorCode indicating the result of the operation</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode copy_rsaparam(
            ref NativeRsaParam parameter,
            byte[] data,
            int size
            );
        /// <summary>
        /// The byte array is marshalled as a pointer to its data and size tells the native side how
        /// many bytes to read. Size must not exceed data.Length.
        /// </summary>
        private readonly copy_rsaparam _copy_rsaparam;

        /// <summary>
        /// Wraps CCAuthFreeRsaParameters
        /// </summary>
        /// <param name="rsaParameters">The rsa parameters to free</param>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate void free_rsaparams(IntPtr rsaParameters);
        private readonly free_rsaparams _free_rsaparams;

        /// <summary>
        /// Wraps CCAuthResetRsaParameters
        /// </summary>
        /// <param name="rsaParameters">The rsa parameters to reset</param>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate void reset_rsaparams(IntPtr rsaParameters);
        private readonly reset_rsaparams _reset_rsaparams;

        /// <summary>
        /// Wraps CCAuthCreateAuthorizationHeader
        /// </summary>
        /// <param name="bearerToken">The bearer token to create an authorization header with</param>
        /// <param name="serviceKey">The service key to create an authorization header with</param>
        /// <param name="quoted">An integer that when non-zero indicates the headers should be quoted</param>
        /// <param name="header">The destination authorization header</param>
        /// <returns>CCAuthErrorCode indicating success or failure</returns>
        [UnmanagedFunctionPointer(CallingConvention, BestFitMapping = false, ThrowOnUnmappableChar=true)]
        private delegate CCAuthErrorCode create_authheader(
            [MarshalAs(UnmanagedType.LPStr)] string bearerToken,
            [MarshalAs(UnmanagedType.LPStr)] string serviceKey,
            int quoted,
            ref IntPtr header
            );
        /// <summary>
        /// The header is produced in native memory and returned through the ref pointer. The
        /// managed side converts it and then releases it.
        /// </summary>
        private readonly create_authheader _create_autheader;

        /// <summary>
        /// Wraps CCAuthParseAuthorizationHeader
        /// </summary>
        /// <param name="header">The authorization header to parse</param>
        /// <param name="bearerToken">The destination for the bearer token</param>
        /// <param name="serviceKey">The destination for the service key</param>
        /// <returns>A CCAuthErrorCode indicating success or failure</returns>
        [UnmanagedFunctionPointer(CallingConvention, BestFitMapping = false, ThrowOnUnmappableChar=true)]
        private delegate CCAuthErrorCode parse_autheader(
            [MarshalAs(UnmanagedType.LPStr)] string header,
            ref IntPtr bearerToken,
            ref IntPtr serviceKey
            );
        /// <summary>
        /// The bearer token and service key come back as two separate native pointers. Each one is
        /// native memory that the caller must release.
        /// </summary>
        private readonly parse_autheader _parse_autheader;

        /// <summary>
        /// Wraps CCAuthCreateServiceKey
        /// </summary>
        /// <param name="handle">The CCAuth handle to perform the operation</param>
        /// <param name="algorithm">The algorithm to use when creating the service key</param>
        /// <param name="request">The request to create a key for</param>
        /// <param name="serviceKey">The service key that was created for the request.</param>
        /// <returns>CCAuthErrorCode indicating success or failure.</returns>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode create_servicekey(
            IntPtr handle,
            SigningAlgorithm algorithm,
            ref NativeRequestMessageInfo request,
            ref IntPtr serviceKey
            );
        /// <summary>
        /// The created service key is a native object that is reset or freed with the service key
        /// routines of this class.
        /// </summary>
        private readonly create_servicekey _create_servicekey;

        /// <summary>
        /// Wraps CCAuthDecodeServiceKey. 
        /// </summary>
        /// <param name="encodedKey">The encoded service key</param>
        /// <param name="serviceKey">The destination for the service key</param>
        [UnmanagedFunctionPointer(CallingConvention, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private delegate CCAuthErrorCode decode_servicekey(
            [MarshalAs(UnmanagedType.LPStr)] string encodedKey,
            ref IntPtr serviceKey
            );
        /// <summary>
        /// The decoded service key is written back as a native pointer. Release it with
        /// FreeServiceKey.
        /// </summary>
        private readonly decode_servicekey _decode_servicekey;

        /// <summary>
        /// Wraps CCAuthResetServiceKey
        /// </summary>
        /// <param name="serviceKey">The service key to reset</param>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate void reset_servicekey(IntPtr serviceKey);
        private readonly reset_servicekey _reset_servicekey;

        /// <summary>
        /// Wraps CCAuthFreeServiceKey
        /// </summary>
        /// <param name="serviceKey">The service key to free</param>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate void free_servicekey(IntPtr serviceKey);
        private readonly free_servicekey _free_servicekey;

        /// <summary>
        /// Wraps CCAuthRequiredPolicy
        /// </summary>
        /// <param name="template">The template to use when querying for the required policy</param>
        /// <param name="customer">The customer to augment the policy with</param>
        /// <param name="service">The service to augment the policy wtih</param>
        /// <param name="profile">The profile to augment the policy with</param>
        /// <param name="policy">The destination where the required policy will be assigned</param>
        [UnmanagedFunctionPointer(CallingConvention, BestFitMapping = false, ThrowOnUnmappableChar=true)]
        private delegate CCAuthErrorCode required_policy(
            ref NativePolicy template,
            [MarshalAs(UnmanagedType.LPStr)] string customer,
            [MarshalAs(UnmanagedType.LPStr)] string service,
            [MarshalAs(UnmanagedType.LPStr)] string profile,
            ref IntPtr policy
            );
        /// <summary>
        /// The template is marshalled by reference for the duration of the call only. The resulting
        /// policy is native memory that is released with FreePolicy.
        /// </summary>
        private readonly required_policy _required_policy;

        /// <summary>
        /// Wraps CCAuthFreePolicy
        /// </summary>
        /// <param name="policy">The policy to free</param>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate void free_policy(IntPtr policy);
        private readonly free_policy _free_policy;

        /// <summary>
        /// Wraps CCAuthValidateIdentity
        /// </summary>
        /// <param name="handle">The CCAuth handle to perform the operation</param>
        /// <param name="header">The authorization header pulled from the incoming request</param>
        /// <param name="request">The request information</param>
        /// <param name="context">The context used to currently evaluate the request</param>
        /// <param name="validationResult">The validation result that maybe contain the identity or failure code</param>
        [UnmanagedFunctionPointer(CallingConvention, BestFitMapping = false, ThrowOnUnmappableChar=true)]
        private delegate CCAuthErrorCode validate_identity(
            IntPtr handle, 
            [MarshalAs(UnmanagedType.LPStr)] string header,
            ref NativeRequestMessageInfo request,
            ref NativeValidationContext context,
            ref IntPtr validationResult
            );
        /// <summary>
        /// A returned error code reports the call itself. The validation result may still hold a
        /// failure code and must be released with FreeValidationResult.
        /// </summary>
        private readonly validate_identity _validate_identity;

        /// <summary>
        /// Wraps CCAuthValidateIdentityWithPoi
        /// </summary>
        /// <param name="handle">The CCAuth handle to perform the operation</param>
        /// <param name="header">The authorization header pulled from the incoming request</param>
        /// <param name="proof">The poi header for the incoming request</param>
        /// <param name="request">The request information</param>
        /// <param name="context">The context used to currently evaluate the request</param>
        /// <param name="validationResult">The validation result that maybe contain the identity or failure code</param>
        [UnmanagedFunctionPointer(CallingConvention, BestFitMapping = false, ThrowOnUnmappableChar=true)]
        private delegate CCAuthErrorCode validate_identity_with_proof(
            IntPtr handle, 
            [MarshalAs(UnmanagedType.LPStr)] string header, 
            [MarshalAs(UnmanagedType.LPStr)] string proof,
            ref NativeRequestMessageInfo request,
            ref NativeValidationContext context,
            ref IntPtr validationResult
            );
        /// <summary>
        /// This differs from validate_identity only by the extra proof header string, and the same
        /// rules for the result and its release apply.
        /// </summary>
        private readonly validate_identity_with_proof _validate_identity_with_proof;

        /// <summary>
        /// Frees a validation result
        /// </summary>
        /// <param name="validationResult">The validation result to free</param>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate void free_identity(IntPtr validationResult);
        /// <summary>
        /// Only validation results returned by the validate identity calls should be passed here.
        /// </summary>
        private readonly free_identity _free_identity;

        /// <summary>
        /// Here the request and context arrive as raw pointers instead of ref structs, so nothing
        /// is marshalled or copied for the call. The memory they point to stays owned by the
        /// caller, and it must stay valid for as long as the native side may read it during the
        /// async operation.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private delegate CCAuthErrorCode async_validate_identity_begin(IntPtr result, [MarshalAs(UnmanagedType.LPStr)]string header,
            IntPtr request, IntPtr context, ValidateIdentityCompletionCallback completionCallback, IntPtr data);
        private readonly async_validate_identity_begin _async_validate_identity_begin;

        /// <summary>
        /// The native library hands back the finished validation result through the ref pointer.
        /// Release it with FreeValidationResult.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention, BestFitMapping = false, ThrowOnUnmappableChar = true)]
        private delegate CCAuthErrorCode async_validate_identity_end(IntPtr result, ref IntPtr validationResult);
        private readonly async_validate_identity_end _async_validate_identity_end;

        /// <summary>
        /// The policy array is marshalled as a C array and count gives its length to the native
        /// code. Count must not exceed required.Length, or the native side reads past the
        /// marshalled buffer. The access decision comes back through status, separate from the
        /// returned error code.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode check_access(IntPtr handle, [MarshalAs(UnmanagedType.LPArray)] NativePolicy[] required, int count, ref NativeQueryContext context, ref AccessStatusCode status);
        private readonly check_access _check_access;

        /// <summary>
        /// This is the async form of check access. Required and context are raw pointers, so the
        /// caller keeps ownership of them. They must outlive the operation because, unlike the
        /// synchronous overload, no marshalled copy of the policy array exists.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode async_check_access_begin(IntPtr result, IntPtr required, int count, IntPtr context, CheckAccessCompletionCallback completionCallback, IntPtr data);
        private readonly async_check_access_begin _async_check_access_begin;

        /// <summary>
        /// The access status is read once the async check access has completed. The returned error
        /// code reports the call itself and not the access decision.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode async_check_access_end(IntPtr result, ref AccessStatusCode status);
        private readonly async_check_access_end _async_check_access_end;

        /// <summary>
        /// Each managed string is marshalled to a native string for the duration of the call. The
        /// array written to output is native memory and must be released with FreeArray. Count must
        /// not exceed values.Length.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate CCAuthErrorCode alloc_array(string[] values, int count, ref IntPtr output);
        private readonly alloc_array _alloc_array;

        /// <summary>
        /// Only arrays produced by AllocArray should be passed here, because their memory belongs
        /// to the native library.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate void free_array(IntPtr array);
        private readonly free_array _free_array;

        /// <summary>
        /// Admin claims memory belongs to the native library and is released only through this
        /// export.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention)]
        private delegate void free_admin_claims(IntPtr claims);
        private readonly free_admin_claims _free_admin_claims;

        #endregion // Instance Methods


        #region Instance Methods

        /// <summary>
        /// Wraps CCAuthConfigString
        /// </summary>
        /// <param name="handle">The handle to configure</param>
        /// <param name="option">The configuration option to set</param>
        /// <param name="value">The string value to set the configuration option to</param>
        /// <returns>CCAuthErrorCode indicating the status of the configuration</returns>
        public CCAuthErrorCode Configure(IntPtr handle, ConfigurationOption option, string value)
        {
            // The string is converted to ANSI for the call, and a character with no ANSI mapping
            // throws instead of being replaced.
            return _config_string(handle, option, value);
        }

        /// <summary>
        /// Wraps CCAuthConfigInt
        /// </summary>
        /// <param name="handle">The handle to configure</param>
        /// <param name="option">The configuration option to set</param>
        /// <param name="value">The integer value to set the configuration option to</param>
        /// <returns>CCAuthErrorCode indicating the status of the configuration</returns>
        public CCAuthErrorCode Configure(IntPtr handle, ConfigurationOption option, int value)
        {
            return _config_int(handle, option, value);
        }

        /// <summary>
        /// Wraps CCAuthConfigCircuitBreakerRequirement 
        /// </summary>
        /// <param name="handle">The handle to configure</param>
        /// <param name="requirement">The circuit breaker configuration</param>
        /// <returns>A CCAuthErrorCode with the status of the configuration</returns>
        public CCAuthErrorCode Configure(IntPtr handle, ConfigurationOption d, ref NativeCircuitBreakerRequirement requirement)
        {
            // The requirement struct is passed by reference and marshalled only for the duration
            // of this call.
            return _config_circuitbreaker_requirement(handle, ref requirement);
        }

        /// <summary>
        /// Wraps CCAuthConfigBearerTokenRequirement 
        /// </summary>
        /// <param name="handle">The handle to configure</param>
        /// <param name="requirement">The requirement that we require for validating a bearer token</param>
        /// <returns>A CCAuthErrorCode with the status of the configuration</returns>
        public CCAuthErrorCode Configure(IntPtr handle, ConfigurationOption d, ref NativeBearerTokenRequirement requirement)
        {
            return _config_bearertoken_requirement(handle, ref requirement);
        }

        /// <summary>
        /// Wraps CCAuthConfigServiceKeyRequirement
        /// </summary>
        /// <param name="handle">The handle to configure</param>
        /// <param name="requirement">The requirement that we require for validating service keys</param>
        /// <returns>A CCAuthErrorCode with the status of the configuration</returns>
        public CCAuthErrorCode Configure(IntPtr handle, ConfigurationOption d, ref NativeServiceKeyRequirement requirement)
        {
            return _config_servicekey_requirement(handle, ref requirement);
        }

        /// <summary>
        /// Wraps CCAuthConfigRequestCallback 
        /// </summary>
        /// <param name="handle">The CCAuth handle whose request method is being configured</param>
        /// <param name="value">The callback to invoke for a request</param>
        /// <returns>CCAuthErrorCode indicating the status of the configuration</returns>
        public CCAuthErrorCode Configure(IntPtr handle, ConfigurationOption d, RequestCallback value)
        {
            // The native side keeps only a function pointer, so the value delegate must stay
            // referenced by the caller while the handle is alive.
            return _config_request_callback(handle, value);
        }

        /// <summary>
        /// Wraps CCAuthConfigAsyncRequestCallback; configures an async request callback handler
        /// </summary>
        /// <param name="handle">The CCAuth handle instance to configure</param>
        /// <param name="value">The callback to invoke within the async request function</param>
        /// <returns>CCAuthErrorCode indicating the success or failure of the operation</returns>
        public CCAuthErrorCode Configure(IntPtr handle, ConfigurationOption d, AsyncRequestCallback value)
        {
            // Same lifetime rule: the async request delegate must be kept referenced by the
            // caller.
            return _config_async_request_callback(handle, value);
        }

        /// <summary>
        /// Wraps CCAuthConfigSignCallback
        /// </summary>
        /// <param name="handle">The handle to configure</param>
        /// <param name="value">The callback that will perform the signing operation</param>
        /// <returns>A CCAuthErrorCode indicating the status of the configuration</returns>
        public CCAuthErrorCode Configure(IntPtr handle, ConfigurationOption d, SignCallback value)
        {
            return _config_sign_callback(handle, value);
        }

        /// <summary>
        /// Wraps CCAuthConfigVerifyCallback
        /// </summary>
        /// <param name="handle">The handle to configure</param>
        /// <param name="value">The callback that will perform the verify operation</param>
        /// <returns>A CCAuthErrorCode indicating the status of the configuration</returns>
        public CCAuthErrorCode Configure(IntPtr handle, ConfigurationOption d, VerifyCallback value)
        {
            return _config_verify_callback(handle, value);
        }

        /// <summary>
        /// Wraps CCAuthConfigLogCallback
        /// </summary>
        /// <param name="handle">The handle to configure</param>
        /// <param name="value">The callback to use for performing log operations</param>
        /// <param name="level">The verbosity of output to log</param>
        /// <param name="userdata">User data that's associated with the logger</param>
        /// <returns>CCAuthErrorCode indicating the status of the configuration</returns>
        public CCAuthErrorCode Configure(IntPtr handle, ConfigurationOption d, LogCallback value, LoggingLevel level, IntPtr userdata)
        {
            // Userdata is forwarded unchanged to the native side. The delegate must stay alive
            // while logging can happen.
            return _config_log_callback(handle, value, level, userdata);
        }

        /// <summary>
        /// Wraps CCAuthConfigRandCallback
        /// </summary>
        /// <param name="handle">The handle to configure</param>
        /// <param name="value">The callback to use for performing random generation operations</param>
        public CCAuthErrorCode Configure(IntPtr handle, ConfigurationOption d, RandCallback value)
        {
            return _config_rand_callback(handle, value);
        }

        /// <summary>
        /// Wraps CCAuthEncodeRsaKey
        /// </summary>
        /// <param name="rsaParameters">The rsa parameters to encode</param>
        /// <param name="encodedKey">The destination to store the pointer to the encoded key, or null pointer if unsuccessful</param>
        /// <returns>CCAuthErrorCode referencing CCAuthEncodeRsaKey</returns>
        public CCAuthErrorCode EncodeRsaKey(ref NativeRsaParameters rsaParameters, ref IntPtr encodedKey)
        {
            // On success the encoded key is native memory that the caller must release.
            return _encode_rsakey(ref rsaParameters, ref encodedKey);
        }

        /// <summary>
        /// Wraps CCAuthDecodeRsaKey.
        /// </summary>
        /// <param name="encodedKey">The string value that contains the encoded key</param>
        /// <param name="rsaParameters">The destination for the rsa parameters</param>
        /// <returns>CCAuthErrorCode referencing CCAuthDecodeRsaKey</returns>
        public CCAuthErrorCode DecodeRsaKey(string encodedKey, ref IntPtr rsaParameters)
        {
            // The decoded parameters are released with FreeRsaParameters, or cleared with
            // ResetRsaParameters.
            return _decode_rsakey(encodedKey, ref rsaParameters);
        }

        /// <summary>
        /// Wraps CCAuthCopyRsaParameter 
        /// </summary>
        /// <param name="parameter">The destination parameter</param>
        /// <param name="data">The source data to copy</param>
        /// <param name="size">The size of the source data</param>
        /// <returns>CCAuthErrorCode indicating the result of the operation</returns>
        public CCAuthErrorCode CopyRsaParameter(ref NativeRsaParam parameter, byte[] data, int size)
        {
            // Size must not be larger than data.Length, because the native side reads that many
            // bytes.
            return _copy_rsaparam(ref parameter, data, size);
        }


        /// <summary>
        /// Wraps CCAuthFreeRsaParameters
        /// </summary>
        /// <param name="rsaParameters">The rsa parameters to free</param>
        public void FreeRsaParameters(IntPtr rsaParameters)
        {
            _free_rsaparams(rsaParameters);
        }


        /// <summary>
        /// Wraps CCAuthResetRsaParameters
        /// </summary>
        /// <param name="rsaParameters">The rsa parameters to reset</param>
        public void ResetRsaParameters(IntPtr rsaParameters)
        {
            _reset_rsaparams(rsaParameters);
        }

        /// <summary>
        /// Wraps CCAuthCreateAuthorizationHeader
        /// </summary>
        /// <param name="bearerToken">The bearer token to create an authorization header with</param>
        /// <param name="serviceKey">The service key to create an authorization header with</param>
        /// <param name="quoted">An integer that when non-zero indicates the headers should be quoted</param>
        /// <param name="header">The destination authorization header</param>
        /// <returns>CCAuthErrorCode indicating success or failure</returns>
        public CCAuthErrorCode CreateAuthorizationHeader(string bearerToken, string serviceKey, int quoted, ref IntPtr header)
        {
            // A non-zero quoted value requests quoted headers. The resulting header is native
            // memory.
            return _create_autheader(
                bearerToken,
                serviceKey,
                quoted,
                ref header);
        }


        /// <summary>
        /// Wraps CCAuthParseAuthorizationHeader
        /// </summary>
        /// <param name="header">The authorization header to parse</param>
        /// <param name="bearerToken">The destination for the bearer token</param>
        /// <param name="serviceKey">The destination for the service key</param>
        /// <returns>A CCAuthErrorCode indicating success or failure</returns>
        public CCAuthErrorCode ParseAuthorizationHeader(string header, ref IntPtr bearerToken, ref IntPtr serviceKey)
        {
            // Both output pointers are native memory. Read them only after a success code.
            return _parse_autheader(
                header,
                ref bearerToken,
                ref serviceKey);
        }

        /// <summary>
        /// The returned service key is a native object that is released with FreeServiceKey.
        /// </summary>
        public CCAuthErrorCode CreateServiceKey(IntPtr handle, SigningAlgorithm algorithm, ref NativeRequestMessageInfo request, ref IntPtr serviceKey)
        {
            return _create_servicekey(
                handle,
                algorithm,
                ref request,
                ref serviceKey);
        }

        /// <summary>
        /// A character in the encoded key with no ANSI mapping throws during marshalling.
        /// </summary>
        public CCAuthErrorCode DecodeServiceKey(string encodedKey, ref IntPtr serviceKey)
        {
            return _decode_servicekey(encodedKey, ref serviceKey);
        }

        public void ResetServiceKey(IntPtr serviceKey)
        {
            _reset_servicekey(serviceKey);
        }

        public void FreeServiceKey(IntPtr serviceKey)
        {
            _free_servicekey(serviceKey);
        }

        /// <summary>
        /// The resulting policy is native memory that is released with FreePolicy.
        /// </summary>
        public CCAuthErrorCode GetRequiredPolicy(ref NativePolicy template, string customer, string service, string profile, ref IntPtr policy)
        {
            return _required_policy(ref template, customer, service, profile, ref policy);
        }

        public void FreePolicy(IntPtr policy)
        {
            _free_policy(policy);
        }

        /// <summary>
        /// The validation result must be freed with FreeValidationResult even when it reports a
        /// failed validation.
        /// </summary>
        public CCAuthErrorCode ValidateIdentity(
            IntPtr handle,
            string header,
            ref NativeRequestMessageInfo request,
            ref NativeValidationContext context,
            ref IntPtr validationResult)
        {
            return _validate_identity(
                handle,
                header,
                ref request,
                ref context,
                ref validationResult);
        }

        /// <summary>
        /// This is the same as ValidateIdentity plus the proof header. The result is released the
        /// same way.
        /// </summary>
        public CCAuthErrorCode ValidateIdentityWithPoi(
            IntPtr handle,
            string header,
            string proof,
            ref NativeRequestMessageInfo request,
            ref NativeValidationContext context,
            ref IntPtr validationResult)
       {
            return _validate_identity_with_proof(
                handle,
                header, 
                proof, 
                ref request, 
                ref context, 
                ref validationResult);
        }

        /// <summary>
        /// The completion callback delegate must stay referenced until it has run. The request and
        /// context pointers must stay valid until then as well.
        /// </summary>
        public CCAuthErrorCode AsyncValidateIdentityBegin(IntPtr result, string header, IntPtr request, IntPtr context, 
            ValidateIdentityCompletionCallback completionCallback, IntPtr data)
        {
            return _async_validate_identity_begin(result, header, request, context, completionCallback, data);
        }

        public CCAuthErrorCode AsyncValidateIdentityEnd(IntPtr result, ref IntPtr validationResult)
        {
            return _async_validate_identity_end(result, ref validationResult);
        }

        public void FreeValidationResult(IntPtr validationResult)
        {
            _free_identity(validationResult);
        }

        /// <summary>
        /// Count must not exceed required.Length.
        /// </summary>
        public CCAuthErrorCode CheckAccess(IntPtr handle, NativePolicy[] required, int count, ref NativeQueryContext context, ref AccessStatusCode status)
        {
            return _check_access(handle, required, count, ref context, ref status);
        }

        /// <summary>
        /// The required and context pointers, and the callback delegate, must remain valid until
        /// the operation completes.
        /// </summary>
        public CCAuthErrorCode AsyncCheckAccessBegin(IntPtr result, IntPtr required, int count, IntPtr context, CheckAccessCompletionCallback completionCallback, IntPtr data)
        {
            return _async_check_access_begin(result, required, count, context, completionCallback, data);
        }

        public CCAuthErrorCode AsyncCheckAccessEnd(IntPtr result, ref AccessStatusCode status)
        {
            return _async_check_access_end(result, ref status);
        }

        /// <summary>
        /// The output array is released only with FreeArray.
        /// </summary>
        public CCAuthErrorCode AllocArray(string[] values, int count, ref IntPtr output)
        {
            return _alloc_array(values, count, ref output);
        }

        public void FreeArray(IntPtr array)
        {
            _free_array(array);
        }

        public void FreeAdminClaims(IntPtr claims)
        {
            _free_admin_claims(claims);
        }

        #endregion // Instance Methods
    }
}
