using System;
using System.Runtime.InteropServices;
using Obrotro.CloudServices.Security.CCAuth.Logging;

namespace Obrotro.CloudServices.Security.CCAuth.Interop
{
    /// <summary>
    /// Result codes of the native SDK calls.
    /// </summary>
    public enum CCAuthErrorCode
    {
        Success = 0,
        Ok = Success,
        Error = 1,
        InvalidArgument = 2,
        AsyncCanceled = 3
    }

    /// <summary>
    /// Settings of a native handle, passed to the native config_* calls.
    /// </summary>
    public enum ConfigurationOption
    {
        RouteTemplate = 1,
        ServiceName = 2,
        ServiceInstanceId = 3,
        HostVersion = 4,
        SigningKey = 5,
        TrustPublicKeys = 6,
        AccessCacheTtl = 7,
        SigningAlgorithm = 8,
        PublicKeyCacheTtl = 9,
        CapabilitiesCacheTtl = 10,
        TokenBlacklistCacheTtl = 11,
        CacheGracePeriod = 12,
        MaxContentLength = 13,
        RequestTimeout = 14,
        RefreshPublicKeysOnFailure = 15,
        AllowCustomAdministrators = 16,
        RefreshCacheAsynchronously = 17,
        CircuitBreakerRequirement = 18,
        BearerTokenRequirement = 19,
        ServiceKeyRequirement = 20,
        RequestCallback = 21,
        AsyncRequestCallback = 22,
        SignCallback = 23,
        VerifyCallback = 24,
        LogCallback = 25,
        RandCallback = 26
    }

    /// <summary>
    /// Result of a native access check.
    /// </summary>
    public enum AccessStatusCode
    {
        Denied = 0,
        Granted = 1
    }

    /// <summary>
    /// A request that managed code hands to the SDK (the request a service key is made for, or the incoming request
    /// being validated). The content and headers are read through the callbacks.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeRequestMessageInfo
    {
        public int method;
        [MarshalAs(UnmanagedType.LPStr)] public string url;
        public IntPtr content_callback;
        public IntPtr header_callback;
        public IntPtr userdata;
    }

    /// <summary>
    /// A request that the SDK asks managed code to send (request callbacks).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeRequestMessage
    {
        public int method;
        [MarshalAs(UnmanagedType.LPStr)] public string url;
        public IntPtr headers;
        public int header_count;
        public IntPtr content;
        public int content_size;
        public IntPtr options;
    }

    /// <summary>
    /// One header of a <see cref="NativeRequestMessage"/>.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeHeader
    {
        [MarshalAs(UnmanagedType.LPStr)] public string name;
        [MarshalAs(UnmanagedType.LPStr)] public string value;
    }

    /// <summary>
    /// Options of a <see cref="NativeRequestMessage"/>; the timeout is in seconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeRequestOptions
    {
        public int timeout;
    }

    /// <summary>
    /// The answer managed code writes back for a request callback; the content is read through the callback.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeResponseMessage
    {
        public int status;
        public IntPtr callback;
        public IntPtr userdata;
    }

    /// <summary>
    /// Identity validation context; booleans are 1 or 0, allow_custom_admins is -1 when unset.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeValidationContext
    {
        [MarshalAs(UnmanagedType.LPStr)] public string customer;
        public int allow_custom_admins;
        public int user_mode;
        public int fetch_user_claims;
        public int fetch_directory_claims;
        public int fetch_admin_claims;
        public int fetch_user_groups;
        public int skip_service_profile;
        [MarshalAs(UnmanagedType.LPStr)] public string caller_service_name;
        [MarshalAs(UnmanagedType.LPStr)] public string caller_service_instance;
    }

    /// <summary>
    /// Access query context; admin_claims points to a <see cref="NativeAdminClaims"/> or is zero.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeQueryContext
    {
        [MarshalAs(UnmanagedType.LPStr)] public string customer;
        [MarshalAs(UnmanagedType.LPStr)] public string user;
        [MarshalAs(UnmanagedType.LPStr)] public string service_name;
        [MarshalAs(UnmanagedType.LPStr)] public string service_instance;
        public IntPtr admin_claims;
        [MarshalAs(UnmanagedType.LPStr)] public string bearer_token;
    }

    /// <summary>
    /// An access policy; both lists are native string arrays (see NativeMethods.AllocArray).
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativePolicy
    {
        public IntPtr permissions;
        public int permission_count;
        public IntPtr scopes;
        public int scope_count;
    }

    /// <summary>
    /// Circuit breaker limits; -1 leaves a value at the native default. The reset timeout is in seconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeCircuitBreakerRequirement
    {
        public int failure_threshold;
        public int success_threshold;
        public int reset_timeout;
        public IntPtr closed_services;
        public int closed_service_count;
    }

    /// <summary>
    /// Bearer token requirement; -1 leaves a value at the native default. The clock skew is in seconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeBearerTokenRequirement
    {
        [MarshalAs(UnmanagedType.LPStr)] public string signing_algorithm;
        public int require_expiration;
        public int max_clock_skew;
    }

    /// <summary>
    /// Service key requirement in seconds; -1 leaves a value at the native default.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeServiceKeyRequirement
    {
        public int lifetime;
        public int max_clock_skew;
    }

    /// <summary>
    /// One big-endian RSA key parameter in native memory.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeRsaParam
    {
        public IntPtr data;
        public int size;
    }

    /// <summary>
    /// An RSA key; the private parameters are empty for a public key.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeRsaParameters
    {
        public NativeRsaParam modulus;
        public NativeRsaParam exponent;
        public NativeRsaParam d;
        public NativeRsaParam p;
        public NativeRsaParam q;
        public NativeRsaParam dp;
        public NativeRsaParam dq;
        public NativeRsaParam inverse_q;
    }

    /// <summary>
    /// A decoded service key, owned by the SDK.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeServiceKey
    {
        public int algorithm;
        public IntPtr service_name;
        public IntPtr instance_id;
        public IntPtr signature;
        public long timestamp;
        public IntPtr nonce;
    }

    /// <summary>
    /// An identity validation result, owned by the SDK; claim blocks are zero unless requested.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeIdentity
    {
        public int code;
        public IntPtr customer;
        public IntPtr user_id;
        public IntPtr user_principal;
        public IntPtr user_name;
        public IntPtr sub;
        public IntPtr amr;
        public int amr_count;
        public int admin_type;
        public IntPtr user_claims;
        public IntPtr directory_claims;
        public IntPtr user_groups;
        public int user_group_count;
        public IntPtr admin_claims;
        public IntPtr bearer_token;
        public IntPtr service_key;
        public IntPtr service_name;
        public IntPtr service_instance;
        public int multi_tenant;
        public IntPtr service_profile;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeUserClaims
    {
        public IntPtr oid;
        public IntPtr sid;
        public IntPtr upn;
        public IntPtr email;
        public IntPtr customers;
        public int customer_count;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeDirectoryClaims
    {
        public IntPtr forest;
        public IntPtr domain;
        public IntPtr identity_provider;
        public IntPtr tenant;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct NativeAdminClaims
    {
        public IntPtr groups;
        public int group_count;
    }

    [UnmanagedFunctionPointer(NativeMethods.CallingConvention)]
    internal delegate void RequestCallback(IntPtr handle, IntPtr request, IntPtr response);

    [UnmanagedFunctionPointer(NativeMethods.CallingConvention)]
    internal delegate void AsyncRequestCallback(IntPtr asyncResult);

    [UnmanagedFunctionPointer(NativeMethods.CallingConvention)]
    internal delegate int SignCallback(IntPtr handle, IntPtr plain, int size, IntPtr buffer, int bufferSize);

    [UnmanagedFunctionPointer(NativeMethods.CallingConvention, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    internal delegate bool VerifyCallback(IntPtr handle, IntPtr signature, int signatureSize, IntPtr message, int messageSize, [MarshalAs(UnmanagedType.LPStr)] string publicKey);

    [UnmanagedFunctionPointer(NativeMethods.CallingConvention)]
    internal delegate void LogCallback(IntPtr handle, LoggingLevel level, IntPtr message, int messageSize);

    [UnmanagedFunctionPointer(NativeMethods.CallingConvention)]
    internal delegate int RandCallback(IntPtr handle, IntPtr buffer, int size);

    [UnmanagedFunctionPointer(NativeMethods.CallingConvention, BestFitMapping = false, ThrowOnUnmappableChar = true)]
    internal delegate int HeaderCallback([MarshalAs(UnmanagedType.LPStr)] string name, IntPtr buffer, int size, IntPtr userdata);

    [UnmanagedFunctionPointer(NativeMethods.CallingConvention)]
    internal delegate int ResponseCallback(IntPtr buffer, int size, IntPtr userdata);

    [UnmanagedFunctionPointer(NativeMethods.CallingConvention)]
    internal delegate void CheckAccessCompletionCallback(IntPtr asyncResult, IntPtr data);

    [UnmanagedFunctionPointer(NativeMethods.CallingConvention)]
    internal delegate void ValidateIdentityCompletionCallback(IntPtr asyncResult, IntPtr data);
}
