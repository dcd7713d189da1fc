using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Security.CCAuth.Cryptography;
using Obrotro.CloudServices.Security.CCAuth.Interop;
using Obrotro.CloudServices.Security.CCAuth.Logging;
using Obrotro.CloudServices.Security.CCAuth.Net;
using Obrotro.CloudServices.Security.CCAuth.Security;

namespace Obrotro.CloudServices.Security.CCAuth
{
    public sealed class CCAuthHandle : IDisposable
    {
        /// <summary>
        /// Reported to native code as the host version: "ccauth-dotnet-" followed by this
        /// assembly's file version.
        /// </summary>
        private readonly string hostVersion = $"ccauth-dotnet-{typeof(CCAuthOptions).GetTypeInfo().Assembly.GetCustomAttribute<AssemblyFileVersionAttribute>().Version}";
        private readonly IRequestHandler _requestHandler;
        private readonly bool _disposeHandler;
        private readonly ISigner _signer;
        private readonly bool _disposeSigner;
        private readonly ILogger _logger;
        private readonly bool _disposeLogger;
        private readonly LoggingLevel _loggingLevel;
        private readonly IList<ResponseCallback> _pendingResponseCallbacks;
        private readonly object _pendingCallbacksLock;
        private readonly IList<CCAuthAsyncCheckAccess> _pendingAsyncCheckAccess;
        /// <summary>
        /// Five minutes expressed in seconds, which is 300.
        /// </summary>
        private static readonly int MaxTimeoutSeconds = (int)TimeSpan.FromMinutes(5).TotalSeconds;
        private readonly IList<CCAuthAsyncValidateIdentity> _pendingAsyncValidateIdentity;
        private readonly object _pendingAsyncResultsLock;
        /// <summary>
        /// These delegate fields stay reachable as long as this instance does. Native code holds
        /// only the function pointers made from them, and a collected delegate would leave those
        /// pointers dangling.
        /// </summary>
        private readonly SignCallback _signCallback;
        private readonly VerifyCallback _verifyCallback;
        private readonly RequestCallback _requestCallback;
        private readonly AsyncRequestCallback _asyncRequestCallback;
        private readonly LogCallback _logCallback;
        private readonly RandCallback _randCallback;
        private readonly RNGCryptoServiceProvider _rng;
        private bool _asyncCacheRefreshEnabled = false;
        private long _asyncRequestCounter = 0;
        private IntPtr _handle;
        private TimeSpan? _dnsRefreshTimeout = null;
        private TimeSpan? _connectionLeaseTimeout = null;
        private bool _disposed;
        private readonly NativeMethods _nativeMethods;
        private readonly CCAuthConvert _convert;
        private static long _cntValidateWithProof = 0;
        private static long _cntValidateWithoutProof = 0;
        private readonly Boolean _enableProofOfIdentity;

        /// <summary>
        /// Initializes a new instance of the <see cref="CCAuthHandle"/> class.
        /// </summary>
        public CCAuthHandle(CCAuthHandleOptions options)
        {
            // Without options, the default NativeLibrary value selects the native methods.
            _nativeMethods = NativeMethodsFactory.GetNativeMethods(options?.ConfigurationOptions?.NativeLibrary ?? default(NativeLibrary));
            _convert = new CCAuthConvert(_nativeMethods);
            // The native handle must exist before ConfigureHandle, since every Configure call
            // passes it.
            ExceptionHelper.EnsureIsSuccessCode(_nativeMethods.Initialize(ref _handle), "Could not initialize native handle.");
            _requestCallback = RequestCallbackImpl;
            _asyncRequestCallback = AsyncRequestCallbackImpl;
            _signCallback = SignCallbackImpl;
            _verifyCallback = VerifyCallbackImpl;
            _logCallback = LogCallbackImpl;
            _rng = new RNGCryptoServiceProvider();
            _randCallback = RandCallbackImpl;
            _logger = options?.Logger;
            // options cannot be null here, because _logger is non-null only when options supplied
            // it. Disposal defaults to true.
            _disposeLogger = _logger != null && options.DisposeLogger.GetValueOrDefault(true);
            // _loggingLevel must be set before ConfigureHandle, which passes it along with the log
            // callback.
            _loggingLevel = _logger != null && options != null
                ? options.LoggingLevel.GetValueOrDefault(LoggingLevel.Off)
                : LoggingLevel.Off;
            ConfigureHandle(options?.ConfigurationOptions);
            _requestHandler = options?.RequestHandler ?? new HttpRequestHandler(null, true);
            // A handler created here is always disposed. A supplied one is disposed unless
            // DisposeRequestHandler is false.
            _disposeHandler = options?.RequestHandler == null || options.DisposeRequestHandler.GetValueOrDefault(true);
            _signer = options?.Signer;
            _disposeSigner = _signer != null && options.DisposeSigner.GetValueOrDefault(true);
            _pendingResponseCallbacks = new List<ResponseCallback>();
            _pendingAsyncCheckAccess = new List<CCAuthAsyncCheckAccess>();
            _pendingAsyncValidateIdentity = new List<CCAuthAsyncValidateIdentity>();
            _pendingAsyncResultsLock = new object();
            _pendingCallbacksLock = new object();
            _enableProofOfIdentity = options?.ConfigurationOptions?.EnableProofOfIdentity ?? false;
        }

        [Obsolete]
        public CCAuthHandle(CCAuthOptions options, IRequestHandler handler, bool disposeHandler = true) :
            this(new CCAuthHandleOptions() { ConfigurationOptions = options, RequestHandler = handler, DisposeRequestHandler = disposeHandler })
        { }

        [Obsolete]
        public CCAuthHandle(CCAuthOptions options, ISigner signer, bool disposeSigner = true) :
            this(new CCAuthHandleOptions() { ConfigurationOptions = options, Signer = signer, DisposeSigner = disposeSigner })
        { }

        /// <summary>
        /// The disposal flags are left unset here, so both the handler and the signer default to
        /// being disposed.
        /// </summary>
        [Obsolete]
        public CCAuthHandle(CCAuthOptions options, IRequestHandler handler, ISigner signer) :
            this(new CCAuthHandleOptions() { ConfigurationOptions = options, RequestHandler = handler, Signer = signer })
        { }

        [Obsolete]
        public CCAuthHandle(CCAuthOptions options, IRequestHandler handler, bool disposeHandler, ISigner signer, bool disposeSigner) :
            this(new CCAuthHandleOptions() { ConfigurationOptions = options, RequestHandler = handler, DisposeRequestHandler = disposeHandler, Signer = signer, DisposeSigner = disposeSigner })
        { }

        /// <summary>
        /// Destructor for <see cref="CCAuthHandle"/>
        /// </summary>
        ~CCAuthHandle()
        {
            // The finalizer path never touches managed objects; only the native handle is
            // deinitialized.
            Dispose(false);
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the specified handle.
        /// </summary>
        /// <param name="disposing">Invoked from <see cref="Dispose()"/>.</param>
        private void Dispose(bool disposing)
        {
            if (_disposed)
                return;

            if (disposing)
            {
                // With async cache refresh on and requests still in flight, managed cleanup is
                // skipped here. It is done later by DecrementAsyncRequestCounter when the counter
                // reaches zero.
                if (_asyncCacheRefreshEnabled)
                {
                    // Only dispose managed objects, if we are doing async work and no async work is in progress
                    if (GetAsyncRequestCounter() == 0)
                        DisposeManaged();
                }
                else
                {
                    DisposeManaged();
                }
            }

            if (_handle != IntPtr.Zero && !_disposed)
                _nativeMethods.Deinitialize(_handle);

            // Set even when managed cleanup was deferred. DecrementAsyncRequestCounter checks this
            // flag to know it must finish the cleanup.
            _disposed = true;
        }

        private void DisposeManaged()
        {
            if (_disposeHandler)
                _requestHandler?.Dispose();
            if (_disposeSigner)
                _signer?.Dispose();
            if (_disposeLogger)
                _logger?.Dispose();
            lock (_pendingCallbacksLock)
                _pendingResponseCallbacks.Clear();
            lock (_pendingAsyncResultsLock)
            {
                _pendingAsyncCheckAccess.Clear();
                _pendingAsyncValidateIdentity.Clear();
            }
            _rng.Dispose();
        }

        /// <summary>
        /// Validates that the current object's state is not disposed.
        /// </summary>
        /// <exception cref="ObjectDisposedException">
        /// Current instance has been disposed.
        /// </exception>
        private void ThrowIfDisposed()
        {
            if (_disposed)
                throw new ObjectDisposedException(GetType().Name);
        }

        /// <summary>
        /// Configures the native handle with the provided configuration options.
        /// </summary>
        /// <param name="options">The configuration options.</param>
        /// <exception cref="CCAuthException">
        /// Invalid timeout value provided.
        /// </exception>
        private void ConfigureHandle(CCAuthOptions options)
        {
            // Only the ANE library routes HTTP, signing, verification and random numbers through
            // managed callbacks. The async request, log and host version settings are applied for
            // every library.
            if (_nativeMethods.LibraryType == NativeLibrary.ANE)
            {
                Configure(ConfigurationOption.RequestCallback, _requestCallback);
                Configure(ConfigurationOption.SignCallback, _signCallback);
                Configure(ConfigurationOption.VerifyCallback, _verifyCallback);
                Configure(ConfigurationOption.RandCallback, _randCallback);
            }

            // Following configs apply to both iCA Proxy and Default lib
            Configure(ConfigurationOption.AsyncRequestCallback, _asyncRequestCallback);
            Configure(ConfigurationOption.LogCallback, _logCallback, _loggingLevel);
            Configure(ConfigurationOption.HostVersion, hostVersion);

            // With no options, only the callbacks and host version are configured; all other
            // settings keep native defaults.
            if (options == null)
                return;

            // Empty strings are skipped like nulls, leaving the native default in place.
            if (!string.IsNullOrEmpty(options.TrustPublicKeys))
                Configure(ConfigurationOption.TrustPublicKeys, options.TrustPublicKeys);
            if (!string.IsNullOrEmpty(options.SigningKey))
                Configure(ConfigurationOption.SigningKey, options.SigningKey);
            if (!string.IsNullOrEmpty(options.RouteTemplate))
                Configure(ConfigurationOption.RouteTemplate, options.RouteTemplate);
            if (options.CircuitBreakerRequirement.HasValue)
                Configure(ConfigurationOption.CircuitBreakerRequirement, options.CircuitBreakerRequirement.Value);
            if (!string.IsNullOrEmpty(options.ServiceName))
                Configure(ConfigurationOption.ServiceName, options.ServiceName);
            if (!string.IsNullOrEmpty(options.ServiceInstanceId))
                Configure(ConfigurationOption.ServiceInstanceId, options.ServiceInstanceId);
            if (options.SigningAlgorithm != null)
                Configure<int>(ConfigurationOption.SigningAlgorithm, (int)options.SigningAlgorithm.Value);
            if (options.CapabilitiesCacheTtl != null)
                Configure(ConfigurationOption.CapabilitiesCacheTtl, options.CapabilitiesCacheTtl.Value);
            if (options.PublicKeyCacheTtl != null)
                Configure(ConfigurationOption.PublicKeyCacheTtl, options.PublicKeyCacheTtl.Value);
            if (options.RefreshPublicKeysOnFailure != null)
                Configure(ConfigurationOption.RefreshPublicKeysOnFailure, options.RefreshPublicKeysOnFailure.Value);
            if (options.AccessCacheTtl != null)
                Configure(ConfigurationOption.AccessCacheTtl, options.AccessCacheTtl.Value);
            if (options.TokenBlacklistCacheTtl != null)
                Configure(ConfigurationOption.TokenBlacklistCacheTtl, options.TokenBlacklistCacheTtl.Value);
            if (options.RefreshCacheAsynchronously != null)
            {
                // NOTE: Keep a copy of this for us to monitor on the application side to know if the application
                //       was using async calls or not
                _asyncCacheRefreshEnabled = options.RefreshCacheAsynchronously.Value;
                Configure(ConfigurationOption.RefreshCacheAsynchronously, _asyncCacheRefreshEnabled);
            }
            if (options.TokenRequirement != null)
                Configure(ConfigurationOption.BearerTokenRequirement, options.TokenRequirement.Value);
            if (options.ServiceKeyRequirement != null)
                Configure(ConfigurationOption.ServiceKeyRequirement, options.ServiceKeyRequirement.Value);
            if (options.AllowCustomAdministrators != null)
                Configure(ConfigurationOption.AllowCustomAdministrators, options.AllowCustomAdministrators.Value);
            if (options.CacheGracePeriod != null)
                Configure(ConfigurationOption.CacheGracePeriod, options.CacheGracePeriod.Value);
            if (options.MaxContentLength != null)
                Configure(ConfigurationOption.MaxContentLength, options.MaxContentLength.Value);
            if (options.RequestTimeout != null)
                Configure(ConfigurationOption.RequestTimeout, options.RequestTimeout.Value);
            // These two timeouts are not sent to native code. They are kept here and attached to
            // each outgoing request by PrepareRequest.
            if (options.ConnectionLeaseTimeout != null)
                _connectionLeaseTimeout = GetTimeoutTimeSpan(options.ConnectionLeaseTimeout.Value, nameof(options.ConnectionLeaseTimeout));
            if (options.DnsRefreshTimeout != null)
                _dnsRefreshTimeout = GetTimeoutTimeSpan(options.DnsRefreshTimeout.Value, nameof(options.DnsRefreshTimeout));
        }

        /// <summary>
        /// Validates and gets <see cref="TimeSpan"/> from seconds timeout provided in the configuration.
        /// </summary>
        /// <param name="value">Value provided in the configuration.</param>
        /// <param name="option">Name of the option (for exception message formatting).</param>
        /// <returns>Validated <see cref="TimeSpan"/> instance.</returns>
        private TimeSpan GetTimeoutTimeSpan(int value, string option)
        {
            // Accepts 1 to 300 seconds inclusive. 30 gives 00:00:30, while 0 or 301 throws
            // InvalidArgument.
            if (value < 1 || value > MaxTimeoutSeconds)
                throw new CCAuthException($"Invalid value provided for option {option}.", CCAuthErrorCode.InvalidArgument, null);

            return TimeSpan.FromSeconds(value);
        }

        /// <summary>
        /// Configures the specified native handle with the configured value.
        /// </summary>
        /// <typeparam name="T">Type of value being configured.</typeparam>
        /// <param name="option">Option being configured.</param>
        /// <param name="value">Value being configured.</param>
        [SuppressMessage("Major Code Smell", "S3776:Cognitive Complexity of methods should not be too high", Justification = "Maintained a single method for configuring.")]
        private void Configure<T>(ConfigurationOption option, T value, params object[] args)
        {
            var errorCode = CCAuthErrorCode.Error;
            switch (option)
            {
                case ConfigurationOption.RouteTemplate:
                case ConfigurationOption.ServiceName:
                case ConfigurationOption.ServiceInstanceId:
                case ConfigurationOption.HostVersion:
                case ConfigurationOption.SigningKey:
                case ConfigurationOption.TrustPublicKeys:
                    // Every case checks that T matches what the option expects. A mismatch yields
                    // InvalidArgument, which the check at the end turns into an exception.
                    errorCode = (value is string) ? _nativeMethods.Configure(_handle, option, value as string) : CCAuthErrorCode.InvalidArgument;
                    break;
                case ConfigurationOption.AccessCacheTtl:
                case ConfigurationOption.SigningAlgorithm:
                case ConfigurationOption.PublicKeyCacheTtl:
                case ConfigurationOption.CapabilitiesCacheTtl:
                case ConfigurationOption.TokenBlacklistCacheTtl:
                case ConfigurationOption.CacheGracePeriod:
                case ConfigurationOption.MaxContentLength:
                case ConfigurationOption.RequestTimeout:
                    // A generic T cannot be cast straight to int, so the value is boxed to object
                    // first.
                    errorCode = (value is int) ? _nativeMethods.Configure(_handle, option, (int)(object)value) : CCAuthErrorCode.InvalidArgument;
                    break;
                case ConfigurationOption.RefreshPublicKeysOnFailure:
                case ConfigurationOption.AllowCustomAdministrators:
                case ConfigurationOption.RefreshCacheAsynchronously:
                    // Native code takes booleans as 1 or 0.
                    errorCode = (value is bool boolValue) ? _nativeMethods.Configure(_handle, option, boolValue ? 1 : 0) : CCAuthErrorCode.InvalidArgument;
                    break;
                case ConfigurationOption.CircuitBreakerRequirement:
                    if (value is CircuitBreakerRequirement)
                    {
                        // This conversion allocates native memory, which is freed after the call
                        // even when configuration fails. The bearer token and service key
                        // conversions have no matching free.
                        var nativeRequirement = _convert.ToNativeRequirement((CircuitBreakerRequirement)(object)value);
                        try
                        {
                            errorCode = _nativeMethods.Configure(_handle, option, ref nativeRequirement);
                        }
                        finally
                        {
                            _convert.FreeNativeCircuitBreakerRequirement(nativeRequirement);
                        }
                    }
                    else
                        errorCode = CCAuthErrorCode.InvalidArgument;
                    break;
                case ConfigurationOption.BearerTokenRequirement:
                    if (value is BearerTokenRequirement)
                    {
                        var nativeRequirement = CCAuthConvert.ToNativeRequirement((BearerTokenRequirement)(object)value);
                        errorCode = _nativeMethods.Configure(_handle, option, ref nativeRequirement);
                    }
                    else
                        errorCode = CCAuthErrorCode.InvalidArgument;
                    break;
                case ConfigurationOption.ServiceKeyRequirement:
                    if (value is ServiceKeyRequirement)
                    {
                        var nativeRequirement = CCAuthConvert.ToNativeRequirement((ServiceKeyRequirement)(object)value);
                        errorCode = _nativeMethods.Configure(_handle, option, ref nativeRequirement);
                    }
                    else
                        errorCode = CCAuthErrorCode.InvalidArgument;
                    break;
                case ConfigurationOption.RequestCallback:
                    errorCode = (value is RequestCallback) ? _nativeMethods.Configure(_handle, option, value as RequestCallback) : CCAuthErrorCode.InvalidArgument;
                    break;
                case ConfigurationOption.AsyncRequestCallback:
                    errorCode = (value is AsyncRequestCallback) ? _nativeMethods.Configure(_handle, option, value as AsyncRequestCallback) : CCAuthErrorCode.InvalidArgument;
                    break;
                case ConfigurationOption.SignCallback:
                    errorCode = (value is SignCallback) ? _nativeMethods.Configure(_handle, option, value as SignCallback) : CCAuthErrorCode.InvalidArgument;
                    break;
                case ConfigurationOption.VerifyCallback:
                    errorCode = (value is VerifyCallback) ? _nativeMethods.Configure(_handle, option, value as VerifyCallback) : CCAuthErrorCode.InvalidArgument;
                    break;
                case ConfigurationOption.LogCallback:
                    // The log callback also needs a LoggingLevel as the first extra argument.
                    // Without one, configuration fails with InvalidArgument.
                    errorCode = (value is LogCallback && args.Length > 0 && args[0] is LoggingLevel)
                        ? _nativeMethods.Configure(_handle, option, value as LogCallback, (LoggingLevel)args[0], IntPtr.Zero)
                        : CCAuthErrorCode.InvalidArgument;
                    break;
                case ConfigurationOption.RandCallback:
                    errorCode = (value is RandCallback) ? _nativeMethods.Configure(_handle, option, value as RandCallback) : CCAuthErrorCode.InvalidArgument;
                    break;
            }

            // An option missing from the switch keeps the initial Error code, so it always throws
            // here.
            ExceptionHelper.EnsureIsSuccessCode(errorCode, $"Error setting {nameof(ConfigurationOption)}.{option}");
        }

        /// <summary>
        /// Creates a quoted CCAuth authorization header.
        /// </summary>
        /// <param name="bearerToken">The bearer token.</param>
        /// <param name="serviceKey">The service key.</param>
        /// <returns>CCAuth authorization header.</returns>
        public string CreateAuthorizationHeader(string bearerToken, string serviceKey)
        {
            return CreateAuthorizationHeader(bearerToken, serviceKey, true);
        }

        /// <summary>
        /// Creates a CCAuth authorization header.
        /// </summary>
        /// <param name="bearerToken">The bearer token.</param>
        /// <param name="serviceKey">The service key.</param>
        /// <param name="quoted">Sole flag indicating whether string pointer should be quoted or not.</param>
        /// <returns>CCAuth authorization header.</returns>
        public string CreateAuthorizationHeader(string bearerToken, string serviceKey, bool quoted)
        {
            // At least one of the token or the key must be non-blank; both blank throws before any
            // native call.
            if (string.IsNullOrWhiteSpace(bearerToken) && string.IsNullOrWhiteSpace(serviceKey))
            {
                throw new ArgumentException();
            }
            // Native code takes the flag as an int: 1 for quoted, 0 for unquoted.
            int quotedBoolAsCIntFalseTrue = quoted ? 1 : 0;
            IntPtr pointer = IntPtr.Zero;
            ExceptionHelper.EnsureIsSuccessCode(_nativeMethods.CreateAuthorizationHeader(bearerToken, serviceKey, quotedBoolAsCIntFalseTrue, ref pointer), "Could not create native authorization header.");

            try
            {
                // PtrToStringAnsi copies into a managed string, so the native buffer can be freed
                // in the finally block.
                return Marshal.PtrToStringAnsi(pointer);
            }
            finally
            {
                if (pointer != IntPtr.Zero)
                    _nativeMethods.Free(pointer);
            }
        }

        /// <summary>
        /// Parses the CCAuth authorization header.
        /// </summary>
        /// <param name="header">The authorization header.</param>
        /// <param name="bearerToken">The parsed bearer token.</param>
        /// <param name="serviceKey">The parsed service key.</param>
        public void ParseAuthorizationHeader(string header, out string bearerToken, out string serviceKey)
        {
            if (string.IsNullOrWhiteSpace(header))
                throw new ArgumentException(nameof(header));

            IntPtr bearerTokenPointer = IntPtr.Zero;
            IntPtr serviceKeyPointer = IntPtr.Zero;
            ExceptionHelper.EnsureIsSuccessCode(_nativeMethods.ParseAuthorizationHeader(header, ref bearerTokenPointer, ref serviceKeyPointer), "Could not parse authorization header.");

            try
            {
                // Either output is null when native code did not return that part of the header.
                bearerToken = bearerTokenPointer != IntPtr.Zero ? Marshal.PtrToStringAnsi(bearerTokenPointer) : null;
                serviceKey = serviceKeyPointer != IntPtr.Zero ? Marshal.PtrToStringAnsi(serviceKeyPointer) : null;
            }
            finally
            {
                if (bearerTokenPointer != IntPtr.Zero)
                    _nativeMethods.Free(bearerTokenPointer);
                if (serviceKeyPointer != IntPtr.Zero)
                    _nativeMethods.Free(serviceKeyPointer);
            }
        }

        /// <summary>
        /// Creates a CCAuth service key.
        /// </summary>
        /// <param name="request">The outgoing HTTP request.</param>
        /// <returns>The service key.</returns>
        public string CreateServiceKey(RequestMessage request)
        {
            return CreateServiceKey(request, SigningAlgorithm.Default);
        }

        /// <summary>
        /// Creates a local or decentralized CCAuth service key.
        /// </summary>
        /// <param name="request">The outgoing HTTP request.</param>
        /// <param name="algorithm">The signing algorithm to use.</param>
        /// <returns>The service key.</returns>
        public string CreateServiceKey(RequestMessage request, SigningAlgorithm algorithm)
        {
            if (request == null)
                throw new ArgumentNullException(nameof(request));
            // A request without a URI is rejected before native code sees it.
            if (string.IsNullOrEmpty(request.Uri))
                throw new ArgumentException(nameof(request));
            ThrowIfDisposed();

            // Neither callback has an owner, so they are not tracked and the request streams stay
            // with the caller.
            var contentCallback = GetContentCallback(request.Content);
            var headerCallback = GetHeaderCallback(request.Headers);
            var nativeRequest = new NativeRequestMessageInfo()
            {
                method = (int)request.Method,
                url = request.Uri,
                content_callback = contentCallback != null ? Marshal.GetFunctionPointerForDelegate(contentCallback) : IntPtr.Zero,
                header_callback = headerCallback != null ? Marshal.GetFunctionPointerForDelegate(headerCallback) : IntPtr.Zero,
                userdata = IntPtr.Zero
            };

            IntPtr serviceKeyPtr = IntPtr.Zero;
            ExceptionHelper.EnsureIsSuccessCode(_nativeMethods.CreateServiceKey(_handle, algorithm, ref nativeRequest, ref serviceKeyPtr), "Could not create native service key.");
            GC.KeepAlive(contentCallback);
            GC.KeepAlive(headerCallback);

            try
            {
                return Marshal.PtrToStringAnsi(serviceKeyPtr);
            }
            finally
            {
                if (serviceKeyPtr != IntPtr.Zero)
                    _nativeMethods.Free(serviceKeyPtr);
            }
        }

        /// <summary>
        /// Decodes a local or decentralized CCAuth service key.
        /// </summary>
        /// <param name="serviceKey">The service key.</param>
        /// <returns>The decoded <see cref="ServiceKey"/>.</returns>
        public ServiceKey DecodeServiceKey(string serviceKey)
        {
            if (serviceKey == null)
                throw new ArgumentNullException(nameof(serviceKey));
            else if (string.IsNullOrWhiteSpace(serviceKey))
                throw new ArgumentException(nameof(serviceKey));

            IntPtr serviceKeyPtr = IntPtr.Zero;
            ExceptionHelper.EnsureIsSuccessCode(_nativeMethods.DecodeServiceKey(serviceKey, ref serviceKeyPtr), "Could not decode service key.");

            try
            {
                return CCAuthConvert.FromNativeServiceKey(serviceKeyPtr);
            }
            finally
            {
                // Decoded keys are released with FreeServiceKey, not the general Free.
                if (serviceKeyPtr != IntPtr.Zero)
                    _nativeMethods.FreeServiceKey(serviceKeyPtr);
            }
        }

        /// <summary>
        /// Validates a CCAuth token.
        /// </summary>
        /// <param name="authorizationHeader">The incoming HTTP authorization header.</param>
        /// <param name="validationContext">The identity validation context options.</param>
        /// <returns>Returns an interface providing the result of the identity validation.</returns>
        /// <exception cref="ArgumentNullException">
        /// authorizationHeader
        /// </exception>
        public IIdentityValidationResult ValidateIdentity(string authorizationHeader, IdentityValidationContext validationContext)
        {
            return ValidateIdentity(authorizationHeader, null, validationContext);
        }

        /// <summary>
        /// Validates a CCAuth token.
        /// </summary>
        /// <param name="authorizationHeader">The incoming HTTP authorization header.</param>
        /// <param name="request">The incoming HTTP request message.</param>
        /// <param name="validationContext">The identity validation context options.</param>
        /// <returns>Returns an interface providing the result of the identity validation.</returns>
        /// <exception cref="ArgumentNullException">
        /// authorizationHeader
        /// </exception>
        public IIdentityValidationResult ValidateIdentity(string authorizationHeader, RequestMessage request, IdentityValidationContext validationContext)
        {
            return ValidateIdentity(authorizationHeader, null, request, validationContext);
        }

        /// <summary>
        /// Validates a CCAuth token.
        /// </summary>
        /// <param name="authorizationHeader">The incoming HTTP authorization header.</param>
        /// <param name="proofOfIdentity">The proof of identity, if any.</param>
        /// <param name="request">The incoming HTTP request message.</param>
        /// <param name="validationContext">The identity validation context options.</param>
        /// <returns>Returns an interface providing the result of the identity validation.</returns>
        /// <exception cref="ArgumentNullException">
        /// authorizationHeader
        /// </exception>
        public IIdentityValidationResult ValidateIdentity(string authorizationHeader, string proofOfIdentity, RequestMessage request, IdentityValidationContext validationContext)
        {
            if (authorizationHeader == null)
                throw new ArgumentNullException(nameof(authorizationHeader));
            else if (string.IsNullOrWhiteSpace(authorizationHeader))
                throw new ArgumentException(nameof(authorizationHeader));
            ThrowIfDisposed();

            // Without a request, native code receives a zeroed request structure with no URL and
            // no callbacks.
            var nativeRequest = default(NativeRequestMessageInfo);
            var nativeContext = new NativeValidationContext()
            {
                customer = validationContext.CustomerId,
                allow_custom_admins = validationContext.AllowCustomAdministrators.HasValue ? (validationContext.AllowCustomAdministrators.Value ? 1 : 0) : -1,
                user_mode = (int)validationContext.UserMode,
                fetch_user_claims = validationContext.FetchUserClaims ? 1 : 0,
                fetch_directory_claims = validationContext.FetchDirectoryClaims ? 1 : 0,
                fetch_admin_claims = validationContext.FetchAdminClaims ? 1 : 0,
                fetch_user_groups = validationContext.FetchUserGroups ? 1 : 0,
                skip_service_profile = validationContext.SkipServiceProfileValidation ? 1 : 0,
                caller_service_name = validationContext.CallerServiceName,
                caller_service_instance = validationContext.CallerServiceInstanceId
            };

            ResponseCallback contentCallback = null;
            HeaderCallback headerCallback = null;
            if (request != null)
            {
                contentCallback = GetContentCallback(request.Content);
                headerCallback = GetHeaderCallback(request.Headers);
                nativeRequest.method = (int)request.Method;
                nativeRequest.url = request.Uri;
                nativeRequest.userdata = IntPtr.Zero;
                nativeRequest.content_callback = contentCallback != null ? Marshal.GetFunctionPointerForDelegate(contentCallback) : IntPtr.Zero;
                nativeRequest.header_callback = headerCallback != null ? Marshal.GetFunctionPointerForDelegate(headerCallback) : IntPtr.Zero;
            }

            IntPtr validationResultPtr = IntPtr.Zero;

            if (_enableProofOfIdentity)
            {
                // The counters are static, so they total calls across every handle in the process.
                // A line is logged on each 10000th call in either category: the 10000th call
                // without proof logs both totals.
                if ((string.IsNullOrEmpty(proofOfIdentity) ? Interlocked.Increment(ref _cntValidateWithoutProof) : Interlocked.Increment(ref _cntValidateWithProof)) % 10000 == 0)
                {
                    _logger?.Write(LoggingLevel.Info, $"AuthCntWithoutProof={_cntValidateWithoutProof} AuthCntWithProof={_cntValidateWithProof}");
                }
            }
            // The proof-of-identity entry point is used only when the feature is enabled and a
            // proof is supplied. Otherwise any proof given is ignored.
            ExceptionHelper.EnsureIsSuccessCode(_enableProofOfIdentity && !string.IsNullOrEmpty(proofOfIdentity)
                ? _nativeMethods.ValidateIdentityWithPoi(_handle, authorizationHeader, proofOfIdentity, ref nativeRequest, ref nativeContext, ref validationResultPtr)
                : _nativeMethods.ValidateIdentity(_handle, authorizationHeader, ref nativeRequest, ref nativeContext, ref validationResultPtr), "Could not get native identity result.");
            GC.KeepAlive(contentCallback);
            GC.KeepAlive(headerCallback);


            try
            {
                var response = CCAuthConvert.FromNativeValidationResult(validationResultPtr);
                // None and Either add no check. For a mode that names ServiceKey or BearerToken, a
                // result lacking the matching ServiceName or UserId is replaced by the
                // corresponding invalid code.
                if (response != null && validationContext.AuthorizationMode != AuthorizationMode.None && validationContext.AuthorizationMode != AuthorizationMode.Either)
                {
                    if (validationContext.AuthorizationMode.HasFlag(AuthorizationMode.ServiceKey) && string.IsNullOrEmpty(response.ServiceName))
                        return IdentityValidationResult.FromCode(AuthorizationCode.InvalidServiceKey, response);
                    if (validationContext.AuthorizationMode.HasFlag(AuthorizationMode.BearerToken) && string.IsNullOrEmpty(response.UserId))
                        return IdentityValidationResult.FromCode(AuthorizationCode.InvalidBearerToken, response);
                }
                // The managed result is built before the finally block frees the native result.
                return response;
            }
            finally
            {
                if (validationResultPtr != IntPtr.Zero)
                    _nativeMethods.FreeValidationResult(validationResultPtr);
            }
        }

        /// <summary>
        /// Validates a CCAuth token asynchronously.
        /// </summary>
        /// <param name="authorizationHeader">The incoming HTTP authorization header.</param>
        /// <param name="validationContext">The identity validation context options.</param>
        /// <param name="token">Cancellation token.</param>
        /// <returns>Returns a task representing the asynchronous operation.</returns>
        /// <exception cref="ArgumentNullException">
        /// authorizationHeader
        /// </exception>
        public Task<IIdentityValidationResult> ValidateIdentityAsync(string authorizationHeader, IdentityValidationContext validationContext, CancellationToken token = default(CancellationToken))
        {
            return ValidateIdentityAsync(authorizationHeader, null, validationContext, token);
        }

        /// <summary>
        /// Validates a CCAuth token asynchronously.
        /// </summary>
        /// <param name="authorizationHeader">The incoming HTTP authorization header.</param>
        /// <param name="request">The incoming HTTP request message.</param>
        /// <param name="validationContext">The identity validation context options.</param>
        /// <param name="token">Cancellation token.</param>
        /// <returns>Returns a task representing the asynchronous operation.</returns>
        /// <exception cref="ArgumentNullException">
        /// authorizationHeader
        /// </exception>
        public Task<IIdentityValidationResult> ValidateIdentityAsync(string authorizationHeader, RequestMessage request, IdentityValidationContext validationContext, CancellationToken token = default(CancellationToken))
        {
            if (authorizationHeader == null)
                throw new ArgumentNullException(nameof(authorizationHeader));
            else if (string.IsNullOrWhiteSpace(authorizationHeader))
                throw new ArgumentException(nameof(authorizationHeader));
            ThrowIfDisposed();

            // The async result is added to the pending list before Begin, so it is already
            // referenced when native work starts. It stays there until
            // ReleaseAsyncValidateIdentity removes and disposes it.
            var asyncResult = new CCAuthAsyncValidateIdentity(this, token);
            lock (_pendingAsyncResultsLock)
                _pendingAsyncValidateIdentity.Add(asyncResult);

            var error = asyncResult.Begin(authorizationHeader, request, validationContext);
            // If Begin fails, the pending entry is released before the error is thrown, so nothing
            // is left in the list.
            if (error != CCAuthErrorCode.Success)
                ReleaseAsyncValidateIdentity(asyncResult);
            ExceptionHelper.EnsureIsSuccessCode(error, "An error occurred while calling native async_validate_identity_begin");

            return asyncResult.Task;
        }

        /// <summary>
        /// Gets the required access policy.
        /// </summary>
        /// <param name="template">The access policy template.</param>
        /// <param name="customerId">The customer identifier.</param>
        /// <returns>A processed access policy object.</returns>
        /// <exception cref="ArgumentNullException">
        /// template
        /// </exception>
        /// <exception cref="CCAuthException">
        /// </exception>
        public AccessPolicy GetRequiredPolicy(AccessPolicy template, string customerId)
        {
            return GetRequiredPolicy(template, customerId, null, null);
        }

        /// <summary>
        /// Gets the required access policy.
        /// </summary>
        /// <param name="template">The access policy template.</param>
        /// <param name="customerId">The customer identifier.</param>
        /// <param name="serviceName">The service name.</param>
        /// <param name="serviceProfile">The service profile.</param>
        /// <returns>A processed access policy object.</returns>
        /// <exception cref="ArgumentNullException">
        /// template
        /// </exception>
        /// <exception cref="CCAuthException">
        /// </exception>
        public AccessPolicy GetRequiredPolicy(AccessPolicy template, string customerId, string serviceName, string serviceProfile)
        {
            if (template == null)
                throw new ArgumentNullException(nameof(template));
            // Converted before the try so the finally block can always free the native template,
            // including when the native call fails.
            var nativeAccessPolicy = _convert.ToNativePolicy(template);
            IntPtr requiredPolicyPtr = IntPtr.Zero;
            try
            {
                ExceptionHelper.EnsureIsSuccessCode(
                    _nativeMethods.GetRequiredPolicy(ref nativeAccessPolicy, customerId, serviceName, serviceProfile, ref requiredPolicyPtr), "Could not get native required policy.");
                return CCAuthConvert.FromNativePolicy(requiredPolicyPtr);
            }
            finally
            {
                if (requiredPolicyPtr != IntPtr.Zero)
                    _nativeMethods.FreePolicy(requiredPolicyPtr);
                _convert.FreeNativePolicy(nativeAccessPolicy);
            }
        }

        /// <summary>
        /// Checks if the resource access is authorized for the specified accessing party.
        /// </summary>
        /// <param name="requiredPolicy">The required policy used to do the access check.</param>
        /// <param name="context">The check access query context.</param>
        /// <returns><c>true</c> if the resource access is authorized; otherwise, <c>false</c>.</returns>
        /// <exception cref="ArgumentNullException">
        /// policy
        /// or
        /// context
        /// </exception>
        public bool CheckAccess(AccessPolicy requiredPolicy, AccessQueryContext context)
        {
            if (requiredPolicy == null)
                throw new ArgumentNullException(nameof(requiredPolicy));
            else if (context == null)
                throw new ArgumentNullException(nameof(context));
            ThrowIfDisposed();

            return CheckAccess(new AccessPolicy[] { requiredPolicy }, context);
        }

        /// <summary>
        /// Checks if the resource access is authorized for the specified accessing party.
        /// </summary>
        /// <param name="requiredPolicies">The required policies used to do the access check.</param>
        /// <param name="context">The check access query context.</param>
        /// <returns><c>true</c> if the resource access is authorized; otherwise, <c>false</c>.</returns>
        /// <exception cref="ArgumentNullException">
        /// requiredPolicies
        /// or
        /// context
        /// </exception>
        public bool CheckAccess(IList<AccessPolicy> requiredPolicies, AccessQueryContext context)
        {
            if (requiredPolicies == null)
                throw new ArgumentNullException(nameof(requiredPolicies));
            if (context == null)
                throw new ArgumentNullException(nameof(context));
            ThrowIfDisposed();

            // An empty policy list is denied without calling native code.
            if (requiredPolicies.Count == 0)
                return false;

            var nativePolicies = new NativePolicy[requiredPolicies.Count];
            // admin_claims starts as zero so the finally block sees a zeroed context if policy
            // conversion throws before the real context is assigned.
            var nativeContext = new NativeQueryContext() { admin_claims = IntPtr.Zero };

            try
            {
                var access = AccessStatusCode.Denied;
                int x = 0;
                foreach (var policy in requiredPolicies)
                {
                    var nativePolicy = _convert.ToNativePolicy(policy);
                    nativePolicies[x++] = nativePolicy;
                }
                nativeContext = _convert.ToNativeQueryContext(context);
                ExceptionHelper.EnsureIsSuccessCode(_nativeMethods.CheckAccess(_handle, nativePolicies, nativePolicies.Length, ref nativeContext, ref access), "An error occurred while calling native check_access.");
                // Only Granted counts as access; every other status maps to false.
                return access == AccessStatusCode.Granted;
            }
            finally
            {
                _convert.FreeNativeQueryContext(nativeContext);
                // Frees every slot of the array. Slots not reached by a failed conversion still
                // hold default structs.
                foreach (var nativePolicy in nativePolicies)
                    _convert.FreeNativePolicy(nativePolicy);
            }
        }

        /// <summary>
        /// Checks if the specified service access is authorized per the specifed policy.
        /// </summary>
        /// <param name="requiredPolicy">The required policy used to do the access check.</param>
        /// <param name="context">The check access query context.</param>
        /// <param name="token">Cancellation token.</param>
        /// <returns><c>true</c> if the service access is authorized; otherwise, <c>false</c>.</returns>
        /// <exception cref="ArgumentNullException">
        /// policy
        /// or
        /// context
        /// </exception>
        public Task<bool> CheckAccessAsync(AccessPolicy requiredPolicy, AccessQueryContext context, CancellationToken token = default(CancellationToken))
        {
            if (requiredPolicy == null)
                throw new ArgumentNullException(nameof(requiredPolicy));
            else if (context == null)
                throw new ArgumentNullException(nameof(context));
            ThrowIfDisposed();
            return CheckAccessAsync(new AccessPolicy[] { requiredPolicy }, context, token);
        }

        /// <summary>
        /// Checks if the specified service access is authorized per the specifed policy.
        /// </summary>
        /// <param name="requiredPolicies">The required policies used to do the access check.</param>
        /// <param name="context">The check access query context.</param>
        /// <param name="token">Cancellation token.</param>
        /// <returns><c>true</c> if the service access is authorized; otherwise, <c>false</c>.</returns>
        /// <exception cref="ArgumentNullException">
        /// requiredPolicies
        /// or
        /// context
        /// </exception>
        public Task<bool> CheckAccessAsync(IList<AccessPolicy> requiredPolicies, AccessQueryContext context, CancellationToken token = default(CancellationToken))
        {
            ThrowIfDisposed();
            // Registered before Begin for the same reason as in ValidateIdentityAsync. A failed
            // Begin releases the entry before the exception.
            var asyncResult = new CCAuthAsyncCheckAccess(this, token);
            lock (_pendingAsyncResultsLock)
                _pendingAsyncCheckAccess.Add(asyncResult);
            var error = asyncResult.Begin(requiredPolicies, context);
            if (error != CCAuthErrorCode.Success)
                ReleaseAsyncCheckAccess(asyncResult);
            ExceptionHelper.EnsureIsSuccessCode(error, "An error occurred while calling native async_check_access_begin.");
            return asyncResult.Task;
        }

        /// <summary>
        /// Logs the messages to the configured <see cref="ILogger"/> implementation.
        /// </summary>
        /// <param name="handle">A handle passed in in the delegate callback.</param>
        /// <param name="level">The level of the message.</param>
        /// <param name="message">The message.</param>
        /// <param name="messageSize">Size of the message.</param>
        private void LogCallbackImpl(IntPtr handle, LoggingLevel level, IntPtr message, int messageSize)
        {
            // Don't log if we aren't configured to log, or if the level is below the configured level
            if (_logger == null || level < _loggingLevel)
                return;
            // Copies exactly messageSize bytes, so native code need not terminate the message.
            var str = Marshal.PtrToStringAnsi(message, messageSize);
            _logger.Write(level, str);
        }

        /// <summary>
        /// Generates a random number.
        /// </summary>
        /// <param name="handle">A handle passed in in the delegate callback.</param>
        /// <param name="buffer">The buffer where random bytes will be copied.</param>
        /// <param name="size">The size of the buffer, in bytes.</param>
        /// <returns>Number of random bytes generated.</returns>
        private int RandCallbackImpl(IntPtr handle, IntPtr buffer, int size)
        {
            // Fills the whole buffer and reports its full size as the count generated.
            byte[] bytes = new byte[size];
            _rng.GetBytes(bytes);
            Marshal.Copy(bytes, 0, buffer, bytes.Length);
            return bytes.Length;
        }

        /// <summary>
        /// Signs a data block using the configured signer.
        /// </summary>
        /// <param name="handle">A handle passed in in the delegate callback.</param>
        /// <param name="plain">The data to sign.</param>
        /// <param name="size">The size of the data to sign, in bytes.</param>
        /// <param name="buffer">The buffer where the signature will be stored.</param>
        /// <param name="bufferSize">The size of the buffer, in bytes.</param>
        /// <returns>Buffer length, or 0 if there was an error.</returns>
        /// <exception cref="CCAuthException">
        /// There was a validation problem.
        /// </exception>
        private int SignCallbackImpl(IntPtr handle, IntPtr plain, int size, IntPtr buffer, int bufferSize)
        {
            // Validate the handle specified in the delegate callback to ensure that we're not doing something naughty.
            var native = (handle == _handle) ? handle : IntPtr.Zero;
            // Native code may call back with a handle other than _handle. GetHandleSource maps it
            // back to its source handle, and the work goes ahead only when that source is this
            // instance's handle.
            if (native != _handle && _nativeMethods.GetHandleSource(handle, ref native) != CCAuthErrorCode.Success)
                return 0;

            // Ensure that handles and pointers are valid and the signer exists.
            if (native != _handle || plain == IntPtr.Zero || buffer == IntPtr.Zero || size <= 0 || bufferSize <= 0 || _signer == null)
                return 0;

            byte[] message = CCAuthConvert.ToByteArray(plain, size);
            var signature = _signer.Sign(message);
            // A signature that does not fit the native buffer is rejected with 0 rather than
            // truncated. Returning 0 is the only failure signal native code gets.
            if (signature == null || signature.Length > bufferSize)
                return 0;

            Marshal.Copy(signature, 0, buffer, signature.Length);
            return signature.Length;
        }

        /// <summary>
        /// Verifies the signature block using the configured verifier.
        /// </summary>
        /// <param name="handle">A handle passed in in the delegate callback.</param>
        /// <param name="signature">The signature to verify.</param>
        /// <param name="signatureSize">The size of the signature to verify, in bytes.</param>
        /// <param name="message">The message to verify.</param>
        /// <param name="messageSize">The size of the message to verify, in bytes.</param>
        /// <returns><c>true</c> if the signature is verified; otherwise, <c>false</c>.</returns>
        /// <exception cref="CCAuthException">There was a validation problem.</exception>
        private bool VerifyCallbackImpl(IntPtr handle, IntPtr signature, int signatureSize, IntPtr message, int messageSize, string publicKey)
        {
            // Validate the handle specified in the delegate callback to ensure that we're not doing something naughty.
            var native = (handle == _handle) ? handle : IntPtr.Zero;
            if (native != _handle && _nativeMethods.GetHandleSource(handle, ref native) != CCAuthErrorCode.Success)
                return false;

            // Ensure that handles and pointers are valid and the verifier exists.
            if (native != _handle || signature == IntPtr.Zero || signatureSize <= 0
                || message == IntPtr.Zero || messageSize <= 0 || string.IsNullOrEmpty(publicKey))
                return false;

            // A verifier is built from the public key supplied with each call and disposed once
            // the check returns.
            using (var publicKeyVerifier = new RSASigner(publicKey, _nativeMethods.LibraryType))
            {
                byte[] messageBytes = CCAuthConvert.ToByteArray(message, messageSize);
                byte[] signatureBytes = CCAuthConvert.ToByteArray(signature, signatureSize);
                return publicKeyVerifier.Verify(messageBytes, signatureBytes);
            }
        }

        /// <summary>
        /// request handler implementation.
        /// </summary>
        /// <param name="handle">A handle passed in in the delegate callback.</param>
        /// <param name="request">The request message.</param>
        /// <param name="response">The response message.</param>
        private void RequestCallbackImpl(IntPtr handle, IntPtr request, IntPtr response)
        {
            // Validate the handle specified in the delegate callback to ensure that we're not doing something naughty.
            var native = (handle == _handle) ? handle : IntPtr.Zero;
            if (native != _handle && _nativeMethods.GetHandleSource(handle, ref native) != CCAuthErrorCode.Success)
                return;

            // Ensure that handles and pointers are valid and the request handler exists.
            if (native != _handle || request == IntPtr.Zero || response == IntPtr.Zero || _requestHandler == null)
                return;

            // The native request is copied into managed objects before the send, so nothing here
            // reads native memory after this method returns.
            var message = CCAuthConvert.FromNativeRequest(request);
            var reqOptions = CCAuthConvert.FromNativeRequestOptions(message.options);
            var headers = CCAuthConvert.FromNativeHeaders(message.headers, message.header_count);
            var content = CCAuthConvert.ToByteArray(message.content, message.content_size);
            var requestMessage = new RequestMessage()
            {
                Method = (RequestMethod)message.method,
                Uri = message.url,
                Headers = headers,
                Content = (content != null ? new MemoryStream(content) : null)
            };

            ResponseMessage responseMessage = null;
            ResponseCallback contentCallback;
            try
            {
                PrepareRequest(requestMessage, reqOptions, _connectionLeaseTimeout, _dnsRefreshTimeout);
                // Blocks the native caller's thread until the send completes. Task.WaitAll wraps
                // failures in an AggregateException, which the catch below absorbs.
                var task = _requestHandler.SendAsync(requestMessage, CancellationToken.None);
                Task.WaitAll(task);
                // Any send failure returns without writing the response struct, so native code
                // gets the response memory untouched.
                if (task.IsCanceled || task.IsFaulted)
                    return;
                responseMessage = task.Result;
            }
            catch
            {
                return;
            }
            finally
            {
                // The request is disposed on every path, including the early returns. The response
                // is handed on instead.
                requestMessage.Dispose();
            }
            if (responseMessage == null)
                return;

            // The response is the callback's owner. It stays open until the callback reaches the
            // end of its content or fails.
            contentCallback = GetContentCallback(responseMessage.Content, responseMessage);
            try
            {
                NativeResponseMessage responseStruct = new NativeResponseMessage()
                {
                    status = responseMessage.StatusCode,
                    callback = (contentCallback != null) ? Marshal.GetFunctionPointerForDelegate(contentCallback) : IntPtr.Zero,
                    userdata = IntPtr.Zero
                };
                // fDeleteOld is false, so whatever the native block held before is overwritten
                // without being freed.
                Marshal.StructureToPtr(responseStruct, response, false);
            }
            catch
            {
                // If writing the response fails, the content callback will never be called. It is
                // untracked here and the response disposed, because the callback's self-cleanup
                // will not run.
                lock (_pendingCallbacksLock)
                    _pendingResponseCallbacks.Remove(contentCallback);
                responseMessage.Dispose();
            }
        }

        /// <summary>
        /// Asynchronously initiates request handler.
        /// </summary>
        /// <param name="asyncResult">The native async result handle.</param>
        private void AsyncRequestCallbackImpl(IntPtr asyncResult)
        {
            if (asyncResult == IntPtr.Zero)
                return;

            // The returned task is not awaited. The native side learns of completion only through
            // AsyncNext, which RunAsyncRequestCallback calls in its finally block.
            RunAsyncRequestCallback(asyncResult);
        }

        /// <summary>
        /// Async method that awaits the request callback and performs all of the
        /// async native method calls.
        /// </summary>
        /// <param name="asyncResult">The native async result handle.</param>
        /// <returns></returns>
        [SuppressMessage("Major Bug", "S2583:Conditionally executed code should be reachable", Justification = "updateRequestCounter may be used and is assigned true in a Try block.")]
        [SuppressMessage("Critical Code Smell", "CC0045:Do not swallow exceptions", Justification = "await on async native_async_next should not fail.")]
        private async Task RunAsyncRequestCallback(IntPtr asyncResult)
        {
            // Only check this on the way in, because how we cleanup changes along the way
            bool updateRequestCounter = false;
            try
            {
                // Check if we will be updating the async request counter, we don't want to do anyting in the first
                // place if we aren't doing async request calls
                if (_asyncCacheRefreshEnabled)
                {
                    IncrementAsyncRequestCounter();
                    updateRequestCounter = true;
                }
                await AsyncRequestCallbackTask(asyncResult).ConfigureAwait(false);
            }
            finally
            {
                // AsyncNext runs whether the request succeeded, returned early or threw, so the
                // native async operation is always moved on.
                _nativeMethods.AsyncNext(asyncResult);
                // Tests the flag captured on entry, so a decrement only ever follows this call's
                // own increment.
                if (_asyncCacheRefreshEnabled && updateRequestCounter)
                    DecrementAsyncRequestCounter();
            }
        }

        [SuppressMessage("Critical Code Smell", "CC0045:Do not swallow exceptions", Justification = "await on SendAsync should not fail.")]
        private async Task AsyncRequestCallbackTask(IntPtr asyncResult)
        {
            if (_requestHandler == null)
                return;

            IntPtr requestPtr = IntPtr.Zero;
            // A failure here throws out of this task. RunAsyncRequestCallback still calls
            // AsyncNext in its finally block.
            ExceptionHelper.EnsureIsSuccessCode(_nativeMethods.GetAsyncRequest(asyncResult, ref requestPtr), "An error occurred while calling native GetAsyncRequest.");

            var message = CCAuthConvert.FromNativeRequest(requestPtr);
            var reqOptions = CCAuthConvert.FromNativeRequestOptions(message.options);
            var headers = CCAuthConvert.FromNativeHeaders(message.headers, message.header_count);
            var content = CCAuthConvert.ToByteArray(message.content, message.content_size);
            var requestMessage = new RequestMessage()
            {
                Method = (RequestMethod)message.method,
                Uri = message.url,
                Headers = headers,
                Content = content != null ? new MemoryStream(content) : null
            };

            ResponseMessage responseMessage;
            try
            {
                PrepareRequest(requestMessage, reqOptions, _connectionLeaseTimeout, _dnsRefreshTimeout);
                responseMessage = await _requestHandler.SendAsync(requestMessage, CancellationToken.None).ConfigureAwait(false);
            }
            catch
            {
                return;
            }
            finally
            {
                requestMessage.Dispose();
            }
            if (responseMessage == null)
                return;

            var contentCallback = GetContentCallback(responseMessage.Content, responseMessage);
            try
            {
                IntPtr responsePtr = IntPtr.Zero;
                // The response pointer is fetched only after a response exists. Returning before
                // this point leaves the native response unset.
                ExceptionHelper.EnsureIsSuccessCode(_nativeMethods.GetAsyncResponse(asyncResult, ref responsePtr), "An error occurred while calling native GetAsyncResponse.");
                NativeResponseMessage responseStruct = new NativeResponseMessage()
                {
                    status = responseMessage.StatusCode,
                    callback = (contentCallback != null) ? Marshal.GetFunctionPointerForDelegate(contentCallback) : IntPtr.Zero,
                    userdata = IntPtr.Zero
                };
                Marshal.StructureToPtr(responseStruct, responsePtr, false);
            }
            catch
            {
                // Same cleanup as the synchronous path. If GetAsyncResponse or the struct write
                // fails, the callback is dropped and the response disposed.
                lock (_pendingCallbacksLock)
                    _pendingResponseCallbacks.Remove(contentCallback);
                responseMessage.Dispose();
            }
        }

        /// <summary>
        /// Prepares the outgoing request message
        /// </summary>
        /// <param name="request">Outgoing request message</param>
        /// <param name="options">Request options instance</param>
        /// <param name="connectionLeaseTimeout">Connection lease timeout configured</param>
        /// <param name="dnsRefreshTimeout">DNS refresh timeout configured</param>
        private static void PrepareRequest(RequestMessage request, NativeRequestOptions? options, TimeSpan? connectionLeaseTimeout, TimeSpan? dnsRefreshTimeout)
        {
            // Without native options the request keeps whatever options it had, and the configured
            // lease and DNS timeouts are not applied.
            if (request == null || !options.HasValue)
                return;

            TimeSpan? timeout = null;
            // The native timeout is in seconds; zero or less means no per-request timeout. A value
            // of 15 gives a 15-second Timeout.
            if (options.Value.timeout > 0) 
            {
                timeout = TimeSpan.FromSeconds(options.Value.timeout);
            }
            request.Options = new RequestOptions()
                                  {
                                      Timeout = timeout,
                                      ConnectionLeaseTimeout = connectionLeaseTimeout,
                                      DnsRefreshTimeout = dnsRefreshTimeout
                                  };
        }

        /// <summary>
        /// Gets the native header callback.
        /// </summary>
        /// <param name="headers">The headers to read.</param>
        /// <returns>Native callback structure</returns>
        internal HeaderCallback GetHeaderCallback(ICollection<KeyValuePair<string, string>> headers)
        {
            // No headers means no callback; the caller then passes a zero pointer.
            if (headers == null || headers.Count == 0)
                return null;

            return (name, buffer, size, userdata) =>
            {
                // Header names match case-insensitively, and the first match wins when a name
                // occurs more than once. A missing header has a null value and returns 0.
                var header = headers.FirstOrDefault(h => h.Key.Equals(name, StringComparison.OrdinalIgnoreCase));
                if (string.IsNullOrEmpty(header.Value))
                    return 0;
                // Values are sent as ASCII, so characters outside ASCII become '?'.
                var headerBytes = Encoding.ASCII.GetBytes(header.Value);
                // A value longer than the native buffer returns 0 rather than being truncated.
                if (headerBytes.Length > size)
                    return 0;
                Marshal.Copy(headerBytes, 0, buffer, headerBytes.Length);
                return headerBytes.Length;
            };
        }

        /// <summary>
        /// Gets the native content callback.
        /// </summary>
        /// <param name="content">The stream to read.</param>
        /// <param name="owner">Owner object that will be releasedafter all content is read.</param>
        /// <returns>Native callback structure</returns>
        internal ResponseCallback GetContentCallback(Stream content, IDisposable owner = null)
        {
            if (content == null)
                return null;

            // Declared before assignment so the lambda can refer to itself when it takes itself
            // out of the pending list.
            ResponseCallback callback = null;
            // One 1024-byte block is reused for every read of this stream.
            byte[] block = new byte[1024];
            callback = (buffer, size, data) =>
            {
                int count = 0;
                try
                {
                    // Each call copies at most min(1024, size) bytes; a size of zero or less reads
                    // nothing. With size 4096, a 2500-byte body takes calls returning 1024, 1024
                    // and 452, then 0.
                    int numRead = ((size > 0) ? content.Read(block, 0, Math.Min(block.Length, size)) : 0);
                    if (numRead > 0)
                    {
                        Marshal.Copy(block, 0, buffer, numRead);
                        count = numRead;
                    }
                    else if (content.Position < content.Length)
                    {
                        // Returns -1 when nothing was read but the stream position is short of its
                        // length. A read that throws leaves count at 0, which is handled like the
                        // end of the content.
                        count = -1;
                    }
                }
                catch { }

                // Any non-positive result ends the callback's life. It is untracked and its owner
                // disposed, so the owner is disposed exactly when a read returns 0 or -1.
                if (count <= 0 && owner != null)
                {
                    lock (_pendingCallbacksLock)
                        _pendingResponseCallbacks.Remove(callback);
                    owner.Dispose();
                }

                return count;
            };

            // Keep track of pending callbacks for managed cleanup
            if (owner != null)
            {
                // The list keeps the delegate reachable after its function pointer goes to native
                // code. The callback removes itself when the content ends or fails. The owner is
                // disposed at that point, so the response stays open while native code is still
                // reading it.
                lock (_pendingCallbacksLock)
                    _pendingResponseCallbacks.Add(callback);
            }

            return callback;
        }

        /// <summary>
        /// Returns the current number of pending async request callbacks.
        /// </summary>
        /// <returns>Number of pending async request callbacks</returns>
        private long GetAsyncRequestCounter()
        {
            return Interlocked.Read(ref _asyncRequestCounter);
        }

        /// <summary>
        /// Increments the number of pending async request callbacks.
        /// </summary>
        private void IncrementAsyncRequestCounter()
        {
            Interlocked.Increment(ref _asyncRequestCounter);
        }

        /// <summary>
        /// Decrements the number of pending async request callbacks and will clean up managed resources
        /// if we are disposed and the count is now zero.
        /// </summary>
        [SuppressMessage("Critical Code Smell", "CC0045:Do not swallow exceptions", Justification = "To prevent application from crashing when Dispose is called from the main thread, we wrap in try/catch.")]
        private void DecrementAsyncRequestCounter()
        {
            // When the last in-flight async request finishes after Dispose has run, this does the
            // managed cleanup that Dispose skipped. Exceptions are swallowed because this runs on
            // a request completion path.
            if (Interlocked.Decrement(ref _asyncRequestCounter) == 0 && _disposed)
            {
                try
                {
                    DisposeManaged();
                }
                catch { } // Prevent crashing the application because Dispose is called from the main thread.
            }
        }

        /// <summary>
        /// Gets the native handle.
        /// </summary>
        /// <returns>
        /// Returns the native handle.
        /// </returns>
        internal IntPtr GetHandle()
        {
            return _handle;
        }
        /// <summary>
        /// Releases check access async pending operation with the specified result.
        /// </summary>
        /// <param name="result">Async result.</param>
        public void ReleaseAsyncCheckAccess(CCAuthAsyncCheckAccess result)
        {
            // Removes the operation from the pending list and disposes it. Disposal happens
            // outside the lock.
            lock (_pendingAsyncResultsLock)
                _pendingAsyncCheckAccess.Remove(result);

            result.Dispose();
        }

        /// <summary>
        /// Releases identity validation async pending operation with the specified result.
        /// </summary>
        /// <param name="result">Async result.</param>
        public void ReleaseAsyncValidateIdentity(CCAuthAsyncValidateIdentity result)
        {
            // Removes the operation from the pending list and disposes it. Disposal happens
            // outside the lock.
            lock (_pendingAsyncResultsLock)
                _pendingAsyncValidateIdentity.Remove(result);

            result.Dispose();
        }

        /// <summary>
        /// Gets the native methods.
        /// </summary>
        /// <returns>The native methods.</returns>
        internal NativeMethods GetNativeMethods()
        {
            return _nativeMethods;
        }
    }
}
