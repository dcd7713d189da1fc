// Stand-in for the native CCAuth SDK library (sdk_impl_<platform>) that 064's CCAuthHandle binds export by export
// (Interop/NativeMethods.cs): the same entry points, written as unmanaged-callable managed functions, so the calls
// go through the same marshalling as with the real library. GetExport hands out their addresses. Handles and
// async results are GC handles to their state; what the work does is in Auth.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading.Tasks;

namespace Obrotro.Stubs.CCAuth
{
    /// <summary>
    /// Most entry points turn the handle back into its HandleState and give Codes.InvalidArgument
    /// when it or a needed pointer is null. The config calls store strings, numbers, requirements
    /// and host callback pointers on that state, which Auth reads later during validation,
    /// service-key creation and access checks. Strings, arrays, keys, policies and identities are
    /// allocated through Mem and released by the matching reset or free export. An async begin
    /// copies its inputs at once, runs the work on Task.Run, records the code and then calls the
    /// completion, which the end call reads; cancel only sets a flag that begin and end check.
    /// </summary>
    public static unsafe class SdkImpl
    {
        /// <summary>The state of an async validation or access check.</summary>
        private sealed class AsyncState
        {
            public IntPtr Handle;
            public volatile bool Canceled;
            public int Code = Codes.Error;
            public IdentityResult Identity;
            public bool Granted;
        }

        private static readonly Dictionary<string, IntPtr> Exports = new Dictionary<string, IntPtr>
        {
            ["_global_init"] = (IntPtr)(delegate* unmanaged[Cdecl]<int>)&_global_init,
            ["_global_deinit"] = (IntPtr)(delegate* unmanaged[Cdecl]<void>)&_global_deinit,
            ["_global_cache_clear"] = (IntPtr)(delegate* unmanaged[Cdecl]<void>)&_global_cache_clear,
            ["_zero_alloc"] = (IntPtr)(delegate* unmanaged[Cdecl]<int, IntPtr>)&_zero_alloc,
            ["_free"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, void>)&_free,
            ["_init"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr*, int>)&_init,
            ["_deinit"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, void>)&_deinit,
            ["_source"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, IntPtr*, int>)&_source,
            ["_clone"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, IntPtr*, int>)&_clone,
            ["_async_result_init"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, IntPtr*, int>)&_async_result_init,
            ["_async_result_deinit"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, void>)&_async_result_deinit,
            ["_async_get_request"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, IntPtr*, int>)&_async_get_request,
            ["_async_get_response"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, IntPtr*, int>)&_async_get_response,
            ["_async_next"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, void>)&_async_next,
            ["_async_result_cancel"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, int>)&_async_result_cancel,
            ["_config_string"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, int, byte*, int>)&_config_string,
            ["_config_int"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, int, int, int>)&_config_int,
            ["_config_circuitbreaker_requirement"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, CircuitBreakerRequirement*, int>)&_config_circuitbreaker_requirement,
            ["_config_bearertoken_requirement"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, BearerTokenRequirement*, int>)&_config_bearertoken_requirement,
            ["_config_servicekey_requirement"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, ServiceKeyRequirement*, int>)&_config_servicekey_requirement,
            ["_config_request_callback"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int>)&_config_request_callback,
            ["_config_async_request_callback"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int>)&_config_async_request_callback,
            ["_config_sign_callback"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int>)&_config_sign_callback,
            ["_config_verify_callback"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int>)&_config_verify_callback,
            ["_config_log_callback"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int, IntPtr, int>)&_config_log_callback,
            ["_config_rand_callback"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int>)&_config_rand_callback,
            ["_encode_rsakey"] = (IntPtr)(delegate* unmanaged[Cdecl]<RsaParameters*, IntPtr*, int>)&_encode_rsakey,
            ["_decode_rsakey"] = (IntPtr)(delegate* unmanaged[Cdecl]<byte*, IntPtr*, int>)&_decode_rsakey,
            ["_copy_rsaparam"] = (IntPtr)(delegate* unmanaged[Cdecl]<RsaParam*, byte*, int, int>)&_copy_rsaparam,
            ["_reset_rsaparams"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, void>)&_reset_rsaparams,
            ["_free_rsaparams"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, void>)&_free_rsaparams,
            ["_create_autheader"] = (IntPtr)(delegate* unmanaged[Cdecl]<byte*, byte*, int, IntPtr*, int>)&_create_autheader,
            ["_parse_autheader"] = (IntPtr)(delegate* unmanaged[Cdecl]<byte*, IntPtr*, IntPtr*, int>)&_parse_autheader,
            ["_create_servicekey"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, int, RequestInfo*, IntPtr*, int>)&_create_servicekey,
            ["_decode_servicekey"] = (IntPtr)(delegate* unmanaged[Cdecl]<byte*, IntPtr*, int>)&_decode_servicekey,
            ["_reset_servicekey"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, void>)&_reset_servicekey,
            ["_free_servicekey"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, void>)&_free_servicekey,
            ["_required_policy"] = (IntPtr)(delegate* unmanaged[Cdecl]<Policy*, byte*, byte*, byte*, IntPtr*, int>)&_required_policy,
            ["_free_policy"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, void>)&_free_policy,
            ["_validate_identity"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, byte*, RequestInfo*, ValidationContext*, IntPtr*, int>)&_validate_identity,
            ["_validate_identity_with_proof"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, byte*, byte*, RequestInfo*, ValidationContext*, IntPtr*, int>)&_validate_identity_with_proof,
            ["_free_identity"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, void>)&_free_identity,
            ["_async_validate_identity_begin"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, byte*, RequestInfo*, ValidationContext*, IntPtr, IntPtr, int>)&_async_validate_identity_begin,
            ["_async_validate_identity_end"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, IntPtr*, int>)&_async_validate_identity_end,
            ["_check_access"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, Policy*, int, QueryContext*, int*, int>)&_check_access,
            ["_async_check_access_begin"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, Policy*, int, QueryContext*, IntPtr, IntPtr, int>)&_async_check_access_begin,
            ["_async_check_access_end"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, int*, int>)&_async_check_access_end,
            ["_alloc_array"] = (IntPtr)(delegate* unmanaged[Cdecl]<byte**, int, IntPtr*, int>)&_alloc_array,
            ["_free_array"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, void>)&_free_array,
            ["_free_admin_claims"] = (IntPtr)(delegate* unmanaged[Cdecl]<IntPtr, void>)&_free_admin_claims,
        };

        /// <summary>The address of the entry point <paramref name="name"/>.</summary>
        public static IntPtr GetExport(string name)
        {
            return Exports.TryGetValue(name, out var address) ? address : throw new EntryPointNotFoundException($"Unable to find an entry point named '{name}' in the CCAuth SDK.");
        }

        private static HandleState State(IntPtr handle) => handle == IntPtr.Zero ? null : GCHandle.FromIntPtr(handle).Target as HandleState;

        private static AsyncState Async(IntPtr result) => result == IntPtr.Zero ? null : GCHandle.FromIntPtr(result).Target as AsyncState;

        private static void Log(IntPtr handle, int level, string message)
        {
            var state = State(handle);
            if (state == null || state.LogCallback == IntPtr.Zero || level < state.LogLevel)
                return;
            var text = Mem.Dup(message);
            try
            {
                ((delegate* unmanaged[Cdecl]<IntPtr, int, IntPtr, int, void>)state.LogCallback)(handle, level, (IntPtr)text, System.Text.Encoding.UTF8.GetByteCount(message));
            }
            finally
            {
                Mem.Free(text);
            }
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _global_init() => Codes.Success;

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void _global_deinit() { }

        /// <summary>Nothing is cached: keys are read from the settings on every call.</summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void _global_cache_clear() { }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static IntPtr _zero_alloc(int size) => size <= 0 ? IntPtr.Zero : (IntPtr)NativeMemory.AllocZeroed((nuint)size);

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void _free(IntPtr block) => Mem.Free((void*)block);

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _init(IntPtr* handle)
        {
            if (handle == null)
                return Codes.InvalidArgument;
            *handle = GCHandle.ToIntPtr(GCHandle.Alloc(new HandleState()));
            return Codes.Success;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void _deinit(IntPtr handle)
        {
            if (handle != IntPtr.Zero)
                GCHandle.FromIntPtr(handle).Free();
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _source(IntPtr handle, IntPtr* source)
        {
            var state = State(handle);
            if (state == null || source == null)
                return Codes.InvalidArgument;
            *source = state.Source == IntPtr.Zero ? handle : state.Source;
            return Codes.Success;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _clone(IntPtr handle, IntPtr* copy)
        {
            var state = State(handle);
            if (state == null || copy == null)
                return Codes.InvalidArgument;
            *copy = GCHandle.ToIntPtr(GCHandle.Alloc(state.Clone(state.Source == IntPtr.Zero ? handle : state.Source)));
            return Codes.Success;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _async_result_init(IntPtr handle, IntPtr* result)
        {
            if (State(handle) == null || result == null)
                return Codes.InvalidArgument;
            *result = GCHandle.ToIntPtr(GCHandle.Alloc(new AsyncState { Handle = handle }));
            return Codes.Success;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void _async_result_deinit(IntPtr result)
        {
            if (result != IntPtr.Zero)
                GCHandle.FromIntPtr(result).Free();
        }

        /// <summary>The stand-in sends no requests of its own, so an async result never has one pending.</summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _async_get_request(IntPtr result, IntPtr* request) => Codes.InvalidArgument;

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _async_get_response(IntPtr result, IntPtr* response) => Codes.InvalidArgument;

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void _async_next(IntPtr result) { }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _async_result_cancel(IntPtr result)
        {
            var state = Async(result);
            if (state == null)
                return Codes.InvalidArgument;
            state.Canceled = true;
            return Codes.Success;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _config_string(IntPtr handle, int option, byte* value)
        {
            var state = State(handle);
            if (state == null)
                return Codes.InvalidArgument;
            var text = Mem.Str(value);
            try
            {
                if (option == Codes.OptionSigningKey && !string.IsNullOrEmpty(text))
                    Auth.DecodeKey(text);
                state.Strings[option] = text;
                if (option == Codes.OptionTrustPublicKeys)
                    Auth.TrustKeys(state);
                return Codes.Success;
            }
            catch (Exception ex) when (ex is FormatException || ex is System.Text.Json.JsonException || ex is CryptographicException || ex is InvalidOperationException)
            {
                state.Strings.Remove(option);
                return Codes.InvalidArgument;
            }
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _config_int(IntPtr handle, int option, int value)
        {
            var state = State(handle);
            if (state == null)
                return Codes.InvalidArgument;
            state.Numbers[option] = value;
            return Codes.Success;
        }

        /// <summary>Kept for the cloud requests, which the stand-in does not make.</summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _config_circuitbreaker_requirement(IntPtr handle, CircuitBreakerRequirement* requirement) =>
            State(handle) == null || requirement == null ? Codes.InvalidArgument : Codes.Success;

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _config_bearertoken_requirement(IntPtr handle, BearerTokenRequirement* requirement)
        {
            var state = State(handle);
            if (state == null || requirement == null)
                return Codes.InvalidArgument;
            state.BearerAlgorithm = Mem.Str(requirement->signing_algorithm);
            state.RequireExpiration = requirement->require_expiration;
            state.TokenClockSkew = requirement->max_clock_skew;
            return Codes.Success;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _config_servicekey_requirement(IntPtr handle, ServiceKeyRequirement* requirement)
        {
            var state = State(handle);
            if (state == null || requirement == null)
                return Codes.InvalidArgument;
            state.KeyLifetime = requirement->lifetime;
            state.KeyClockSkew = requirement->max_clock_skew;
            return Codes.Success;
        }

        private static int SetCallback(IntPtr handle, Action<HandleState> set)
        {
            var state = State(handle);
            if (state == null)
                return Codes.InvalidArgument;
            set(state);
            return Codes.Success;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _config_request_callback(IntPtr handle, IntPtr callback) => SetCallback(handle, s => s.RequestCallback = callback);

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _config_async_request_callback(IntPtr handle, IntPtr callback) => SetCallback(handle, s => s.AsyncRequestCallback = callback);

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _config_sign_callback(IntPtr handle, IntPtr callback) => SetCallback(handle, s => s.SignCallback = callback);

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _config_verify_callback(IntPtr handle, IntPtr callback) => SetCallback(handle, s => s.VerifyCallback = callback);

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _config_log_callback(IntPtr handle, IntPtr callback, int level, IntPtr userdata) =>
            SetCallback(handle, s => { s.LogCallback = callback; s.LogLevel = level; });

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _config_rand_callback(IntPtr handle, IntPtr callback) => SetCallback(handle, s => s.RandCallback = callback);

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _encode_rsakey(RsaParameters* parameters, IntPtr* encoded)
        {
            if (parameters == null || encoded == null || parameters->modulus.data == null || parameters->exponent.data == null)
                return Codes.InvalidArgument;
            var key = new RSAParameters
            {
                Modulus = Mem.Bytes(parameters->modulus), Exponent = Mem.Bytes(parameters->exponent), D = Mem.Bytes(parameters->d),
                P = Mem.Bytes(parameters->p), Q = Mem.Bytes(parameters->q), DP = Mem.Bytes(parameters->dp), DQ = Mem.Bytes(parameters->dq),
                InverseQ = Mem.Bytes(parameters->inverse_q)
            };
            *encoded = (IntPtr)Mem.Dup(Auth.EncodeKey(key));
            return Codes.Success;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _decode_rsakey(byte* encoded, IntPtr* parameters)
        {
            if (encoded == null || parameters == null)
                return Codes.InvalidArgument;
            RSAParameters key;
            try
            {
                key = Auth.DecodeKey(Mem.Str(encoded));
            }
            catch (Exception ex) when (ex is FormatException || ex is System.Text.Json.JsonException || ex is CryptographicException || ex is InvalidOperationException)
            {
                return Codes.InvalidArgument;
            }

            var native = Mem.New<RsaParameters>();
            native->modulus = Mem.Param(key.Modulus);
            native->exponent = Mem.Param(key.Exponent);
            native->d = Mem.Param(key.D);
            native->p = Mem.Param(key.P);
            native->q = Mem.Param(key.Q);
            native->dp = Mem.Param(key.DP);
            native->dq = Mem.Param(key.DQ);
            native->inverse_q = Mem.Param(key.InverseQ);
            *parameters = (IntPtr)native;
            return Codes.Success;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _copy_rsaparam(RsaParam* parameter, byte* data, int size)
        {
            if (parameter == null || (data == null && size > 0) || size < 0)
                return Codes.InvalidArgument;
            Mem.Free(parameter->data);
            var bytes = new byte[size];
            if (size > 0)
                Marshal.Copy((IntPtr)data, bytes, 0, size);
            *parameter = Mem.Param(bytes);
            return Codes.Success;
        }

        private static void ResetRsaParameters(RsaParameters* parameters)
        {
            foreach (var param in new[] { &parameters->modulus, &parameters->exponent, &parameters->d, &parameters->p, &parameters->q, &parameters->dp, &parameters->dq, &parameters->inverse_q })
            {
                Mem.Free(param->data);
                *param = default;
            }
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void _reset_rsaparams(IntPtr parameters)
        {
            if (parameters != IntPtr.Zero)
                ResetRsaParameters((RsaParameters*)parameters);
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void _free_rsaparams(IntPtr parameters)
        {
            if (parameters == IntPtr.Zero)
                return;
            ResetRsaParameters((RsaParameters*)parameters);
            Mem.Free((void*)parameters);
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _create_autheader(byte* bearer, byte* serviceKey, int quoted, IntPtr* header)
        {
            if (header == null)
                return Codes.InvalidArgument;
            var value = Auth.CreateHeader(Mem.Str(bearer), Mem.Str(serviceKey), quoted != 0);
            if (value == null)
                return Codes.InvalidArgument;
            *header = (IntPtr)Mem.Dup(value);
            return Codes.Success;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _parse_autheader(byte* header, IntPtr* bearer, IntPtr* serviceKey)
        {
            if (bearer == null || serviceKey == null || !Auth.ParseHeader(Mem.Str(header), out var bearerText, out var keyText))
                return Codes.InvalidArgument;
            *bearer = (IntPtr)Mem.Dup(bearerText);
            *serviceKey = (IntPtr)Mem.Dup(keyText);
            return Codes.Success;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _create_servicekey(IntPtr handle, int algorithm, RequestInfo* request, IntPtr* serviceKey)
        {
            var state = State(handle);
            if (state == null || request == null || serviceKey == null)
                return Codes.InvalidArgument;
            try
            {
                var key = Auth.CreateServiceKey(state, algorithm, Mem.Str(request->url), message => Sign(handle, state, message), size => Random(handle, state, size));
                if (key == null)
                {
                    Log(handle, Codes.LogWarning, "create_servicekey: no service name, request URL or signing key.");
                    return Codes.Error;
                }

                *serviceKey = (IntPtr)Mem.Dup(key);
                return Codes.Success;
            }
            catch (Exception ex) when (ex is FormatException || ex is System.Text.Json.JsonException || ex is CryptographicException)
            {
                Log(handle, Codes.LogWarning, "create_servicekey: the signing key cannot be used: " + ex.Message);
                return Codes.Error;
            }
        }

        /// <summary>Signs through the host's sign callback; null without one.</summary>
        private static byte[] Sign(IntPtr handle, HandleState state, byte[] message)
        {
            if (state.SignCallback == IntPtr.Zero)
                return null;
            var buffer = new byte[1024];
            int size;
            fixed (byte* plain = message)
            fixed (byte* signature = buffer)
                size = ((delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int, IntPtr, int, int>)state.SignCallback)(handle, (IntPtr)plain, message.Length, (IntPtr)signature, buffer.Length);
            return size > 0 ? buffer.Take(size).ToArray() : null;
        }

        /// <summary>Random bytes from the host's rand callback, else from the system.</summary>
        private static byte[] Random(IntPtr handle, HandleState state, int size)
        {
            if (state.RandCallback == IntPtr.Zero)
                return RandomNumberGenerator.GetBytes(size);
            var bytes = new byte[size];
            fixed (byte* buffer = bytes)
                if (((delegate* unmanaged[Cdecl]<IntPtr, IntPtr, int, int>)state.RandCallback)(handle, (IntPtr)buffer, size) != size)
                    return RandomNumberGenerator.GetBytes(size);
            return bytes;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _decode_servicekey(byte* encoded, IntPtr* serviceKey)
        {
            if (serviceKey == null || !Auth.DecodeServiceKey(Mem.Str(encoded) ?? string.Empty, out var algorithm, out var service, out var instance, out var signature, out var timestamp, out var nonce))
                return Codes.InvalidArgument;
            var key = Mem.New<ServiceKey>();
            key->algorithm = algorithm;
            key->service_name = Mem.Dup(service);
            key->instance_id = Mem.Dup(instance);
            key->signature = Mem.Dup(signature);
            key->timestamp = timestamp;
            key->nonce = Mem.Dup(nonce);
            *serviceKey = (IntPtr)key;
            return Codes.Success;
        }

        private static void ResetServiceKey(ServiceKey* key)
        {
            Mem.Free(key->service_name);
            Mem.Free(key->instance_id);
            Mem.Free(key->signature);
            Mem.Free(key->nonce);
            *key = default;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void _reset_servicekey(IntPtr serviceKey)
        {
            if (serviceKey != IntPtr.Zero)
                ResetServiceKey((ServiceKey*)serviceKey);
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void _free_servicekey(IntPtr serviceKey)
        {
            if (serviceKey == IntPtr.Zero)
                return;
            ResetServiceKey((ServiceKey*)serviceKey);
            Mem.Free((void*)serviceKey);
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _required_policy(Policy* template, byte* customer, byte* service, byte* profile, IntPtr* policy)
        {
            if (template == null || policy == null)
                return Codes.InvalidArgument;
            var permissions = Auth.Fill(Mem.Strings(template->permissions, template->permission_count), Mem.Str(customer), Mem.Str(service), Mem.Str(profile));
            var scopes = Auth.Fill(Mem.Strings(template->scopes, template->scope_count), Mem.Str(customer), Mem.Str(service), Mem.Str(profile));
            var result = Mem.New<Policy>();
            result->permissions = Mem.DupArray(permissions);
            result->permission_count = permissions.Count;
            result->scopes = Mem.DupArray(scopes);
            result->scope_count = scopes.Count;
            *policy = (IntPtr)result;
            return Codes.Success;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void _free_policy(IntPtr policy)
        {
            if (policy == IntPtr.Zero)
                return;
            var p = (Policy*)policy;
            Mem.FreeArray(p->permissions);
            Mem.FreeArray(p->scopes);
            Mem.Free(p);
        }

        private static ValidationInput Input(byte* header, RequestInfo* request, ValidationContext* context)
        {
            var input = new ValidationInput { Header = Mem.Str(header), Url = request == null ? null : Mem.Str(request->url) };
            if (context != null)
            {
                input.Customer = Mem.Str(context->customer);
                input.CallerServiceName = Mem.Str(context->caller_service_name);
                input.AllowCustomAdmins = context->allow_custom_admins;
                input.UserMode = context->user_mode;
                input.FetchUserClaims = context->fetch_user_claims != 0;
                input.FetchDirectoryClaims = context->fetch_directory_claims != 0;
                input.FetchAdminClaims = context->fetch_admin_claims != 0;
                input.FetchUserGroups = context->fetch_user_groups != 0;
            }

            return input;
        }

        private static int Validate(IntPtr handle, byte* header, RequestInfo* request, ValidationContext* context, IntPtr* result)
        {
            var state = State(handle);
            if (state == null || header == null || result == null)
                return Codes.InvalidArgument;
            try
            {
                *result = (IntPtr)ToNative(Auth.Validate(state, Input(header, request, context), (level, message) => Log(handle, level, message)));
                return Codes.Success;
            }
            catch (Exception ex)
            {
                Log(handle, Codes.LogWarning, "validate_identity failed: " + ex.Message);
                return Codes.Error;
            }
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _validate_identity(IntPtr handle, byte* header, RequestInfo* request, ValidationContext* context, IntPtr* result) =>
            Validate(handle, header, request, context, result);

        /// <summary>The proof of identity must be given but is not checked by the stand-in.</summary>
        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _validate_identity_with_proof(IntPtr handle, byte* header, byte* proof, RequestInfo* request, ValidationContext* context, IntPtr* result) =>
            string.IsNullOrEmpty(Mem.Str(proof)) ? Codes.InvalidArgument : Validate(handle, header, request, context, result);

        private static Identity* ToNative(IdentityResult r)
        {
            var id = Mem.New<Identity>();
            id->code = r.Code;
            id->customer = Mem.Dup(r.Customer);
            id->user_id = Mem.Dup(r.UserId);
            id->user_principal = Mem.Dup(r.UserPrincipal);
            id->user_name = Mem.Dup(r.UserName);
            id->sub = Mem.Dup(r.Sub);
            id->amr = Mem.DupArray(r.Amr);
            id->amr_count = r.Amr.Count;
            id->admin_type = r.AdminType;
            if (r.UserClaims)
            {
                id->user_claims = Mem.New<UserClaims>();
                id->user_claims->oid = Mem.Dup(r.Oid);
                id->user_claims->sid = Mem.Dup(r.Sid);
                id->user_claims->upn = Mem.Dup(r.Upn);
                id->user_claims->email = Mem.Dup(r.Email);
                id->user_claims->customers = Mem.DupArray(r.Customers ?? new List<string>());
                id->user_claims->customer_count = r.Customers?.Count ?? 0;
            }

            if (r.DirectoryClaims)
            {
                id->directory_claims = Mem.New<DirectoryClaims>();
                id->directory_claims->forest = Mem.Dup(r.Forest);
                id->directory_claims->domain = Mem.Dup(r.Domain);
                id->directory_claims->identity_provider = Mem.Dup(r.IdentityProvider);
                id->directory_claims->tenant = Mem.Dup(r.Tenant);
            }

            id->user_groups = Mem.DupArray(r.UserGroups);
            id->user_group_count = r.UserGroups?.Count ?? 0;
            if (r.AdminGroups != null)
            {
                id->admin_claims = Mem.New<AdminClaims>();
                id->admin_claims->groups = Mem.DupArray(r.AdminGroups);
                id->admin_claims->group_count = r.AdminGroups.Count;
            }

            id->bearer_token = Mem.Dup(r.BearerToken);
            id->service_key = Mem.Dup(r.ServiceKey);
            id->service_name = Mem.Dup(r.ServiceName);
            id->service_instance = Mem.Dup(r.ServiceInstance);
            return id;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void _free_identity(IntPtr result)
        {
            if (result == IntPtr.Zero)
                return;
            var id = (Identity*)result;
            foreach (var text in new[] { id->customer, id->user_id, id->user_principal, id->user_name, id->sub, id->bearer_token, id->service_key, id->service_name, id->service_instance, id->service_profile })
                Mem.Free(text);
            Mem.FreeArray(id->amr);
            Mem.FreeArray(id->user_groups);
            if (id->user_claims != null)
            {
                Mem.Free(id->user_claims->oid);
                Mem.Free(id->user_claims->sid);
                Mem.Free(id->user_claims->upn);
                Mem.Free(id->user_claims->email);
                Mem.FreeArray(id->user_claims->customers);
                Mem.Free(id->user_claims);
            }

            if (id->directory_claims != null)
            {
                Mem.Free(id->directory_claims->forest);
                Mem.Free(id->directory_claims->domain);
                Mem.Free(id->directory_claims->identity_provider);
                Mem.Free(id->directory_claims->tenant);
                Mem.Free(id->directory_claims);
            }

            FreeAdminClaims(id->admin_claims);
            Mem.Free(id);
        }

        /// <summary>Runs <paramref name="work"/> off the caller's thread, then calls the completion callback.</summary>
        private static int Begin(IntPtr result, IntPtr completion, IntPtr data, Action<AsyncState> work)
        {
            var state = Async(result);
            if (state == null || completion == IntPtr.Zero)
                return Codes.InvalidArgument;
            if (state.Canceled)
                return Codes.AsyncCanceled;
            Task.Run(() =>
            {
                try
                {
                    work(state);
                    state.Code = Codes.Success;
                }
                catch (Exception ex)
                {
                    Log(state.Handle, Codes.LogWarning, "async operation failed: " + ex.Message);
                    state.Code = Codes.Error;
                }

                ((delegate* unmanaged[Cdecl]<IntPtr, IntPtr, void>)completion)(result, data);
            });
            return Codes.Success;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _async_validate_identity_begin(IntPtr result, byte* header, RequestInfo* request, ValidationContext* context, IntPtr completion, IntPtr data)
        {
            var state = Async(result);
            var handle = State(state?.Handle ?? IntPtr.Zero);
            if (handle == null || header == null)
                return Codes.InvalidArgument;
            var input = Input(header, request, context);
            var handlePtr = state.Handle;
            return Begin(result, completion, data, s => s.Identity = Auth.Validate(handle, input, (level, message) => Log(handlePtr, level, message)));
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _async_validate_identity_end(IntPtr result, IntPtr* identity)
        {
            var state = Async(result);
            if (state == null || identity == null)
                return Codes.InvalidArgument;
            if (state.Canceled)
                return Codes.AsyncCanceled;
            if (state.Code == Codes.Success)
                *identity = (IntPtr)ToNative(state.Identity);
            return state.Code;
        }

        private static List<KeyValuePair<List<string>, List<string>>> Policies(Policy* required, int count)
        {
            var policies = new List<KeyValuePair<List<string>, List<string>>>();
            for (var i = 0; required != null && i < count; i++)
                policies.Add(new KeyValuePair<List<string>, List<string>>(Mem.Strings(required[i].permissions, required[i].permission_count), Mem.Strings(required[i].scopes, required[i].scope_count)));
            return policies;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _check_access(IntPtr handle, Policy* required, int count, QueryContext* context, int* status)
        {
            var state = State(handle);
            if (state == null || required == null || count <= 0 || context == null || status == null)
                return Codes.InvalidArgument;
            try
            {
                var granted = Auth.CheckAccess(state, Policies(required, count), Mem.Str(context->customer), Mem.Str(context->bearer_token), (level, message) => Log(handle, level, message));
                *status = granted ? 1 : 0;
                return Codes.Success;
            }
            catch (Exception ex)
            {
                Log(handle, Codes.LogWarning, "check_access failed: " + ex.Message);
                return Codes.Error;
            }
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _async_check_access_begin(IntPtr result, Policy* required, int count, QueryContext* context, IntPtr completion, IntPtr data)
        {
            var state = Async(result);
            var handle = State(state?.Handle ?? IntPtr.Zero);
            if (handle == null || required == null || count <= 0 || context == null)
                return Codes.InvalidArgument;
            var policies = Policies(required, count);
            var customer = Mem.Str(context->customer);
            var bearer = Mem.Str(context->bearer_token);
            var handlePtr = state.Handle;
            return Begin(result, completion, data, s => s.Granted = Auth.CheckAccess(handle, policies, customer, bearer, (level, message) => Log(handlePtr, level, message)));
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _async_check_access_end(IntPtr result, int* status)
        {
            var state = Async(result);
            if (state == null || status == null)
                return Codes.InvalidArgument;
            if (state.Canceled)
                return Codes.AsyncCanceled;
            *status = state.Granted ? 1 : 0;
            return state.Code;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static int _alloc_array(byte** values, int count, IntPtr* output)
        {
            if (output == null || count < 0 || (values == null && count > 0))
                return Codes.InvalidArgument;
            *output = (IntPtr)Mem.DupArray(Mem.Strings(values, count));
            return Codes.Success;
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void _free_array(IntPtr array) => Mem.FreeArray((byte**)array);

        private static void FreeAdminClaims(AdminClaims* claims)
        {
            if (claims == null)
                return;
            Mem.FreeArray(claims->groups);
            Mem.Free(claims);
        }

        [UnmanagedCallersOnly(CallConvs = new[] { typeof(CallConvCdecl) })]
        private static void _free_admin_claims(IntPtr claims) => FreeAdminClaims((AdminClaims*)claims);
    }
}
