/*
 * Reads the SDK's native structures into managed objects and builds native structures from managed
 * requirements, policies and query contexts. The From* methods copy strings and bytes out of
 * native memory at once, so the managed results stay valid after the native data is freed. The To*
 * methods that allocate (string arrays, admin claims) go through the NativeMethods instance, which
 * is why they are instance methods, and each has a Free* partner that must receive the returned
 * structure. Unset optional numbers and times are sent as -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Obrotro.CloudServices.Security.CCAuth.Net;
using Obrotro.CloudServices.Security.CCAuth.Security;

namespace Obrotro.CloudServices.Security.CCAuth.Interop
{
    /// <summary>
    /// Converts between the managed types and the native structures of the SDK. What the To* methods allocate in
    /// native memory is released by the matching Free* method; what the SDK returns is read here and released by the
    /// caller through the SDK's own free calls.
    /// </summary>
    internal sealed class CCAuthConvert
    {
        private readonly NativeMethods _nativeMethods;

        public CCAuthConvert(NativeMethods nativeMethods)
        {
            _nativeMethods = nativeMethods ?? throw new ArgumentNullException(nameof(nativeMethods));
        }

        /// <summary>
        /// A null pointer or a size of zero or less yields null rather than an empty array, so an
        /// absent RSA component stays null in RSAParameters.
        /// </summary>
        public static byte[] ToByteArray(IntPtr data, int size)
        {
            if (data == IntPtr.Zero || size <= 0)
                return null;

            var bytes = new byte[size];
            Marshal.Copy(data, bytes, 0, size);
            return bytes;
        }

        /// <summary>
        /// No check for a zero pointer here; the caller must pass a valid request.
        /// </summary>
        public static NativeRequestMessage FromNativeRequest(IntPtr request)
        {
            return Marshal.PtrToStructure<NativeRequestMessage>(request);
        }

        public static NativeRequestOptions? FromNativeRequestOptions(IntPtr options)
        {
            // A zero pointer means the SDK passed no options; it becomes null instead of a zeroed
            // structure.
            return options == IntPtr.Zero ? (NativeRequestOptions?)null : Marshal.PtrToStructure<NativeRequestOptions>(options);
        }

        public static IList<KeyValuePair<string, string>> FromNativeHeaders(IntPtr headers, int count)
        {
            var result = new List<KeyValuePair<string, string>>();
            // The headers are consecutive NativeHeader structures, so entry i lies at i times the
            // structure size; with a size of 16, the third header is read at offset 32.
            var size = Marshal.SizeOf<NativeHeader>();
            for (var i = 0; headers != IntPtr.Zero && i < count; i++)
            {
                var header = Marshal.PtrToStructure<NativeHeader>(headers + i * size);
                result.Add(new KeyValuePair<string, string>(header.name, header.value));
            }

            return result;
        }

        /// <summary>
        /// Returns null for a zero pointer. Codes are cast to the enums unchecked, so an unknown
        /// native number keeps its raw value.
        /// </summary>
        public static IdentityValidationResult FromNativeValidationResult(IntPtr result)
        {
            if (result == IntPtr.Zero)
                return null;

            var identity = Marshal.PtrToStructure<NativeIdentity>(result);
            var validationResult = new IdentityValidationResult
            {
                AuthorizationCode = (AuthorizationCode)identity.code,
                CustomerId = ToString(identity.customer),
                UserId = ToString(identity.user_id),
                UserPrincipal = ToString(identity.user_principal),
                UserName = ToString(identity.user_name),
                Sub = ToString(identity.sub),
                Amr = ToStringList(identity.amr, identity.amr_count),
                AdministratorType = (AdministratorType)identity.admin_type,
                UserGroups = identity.user_groups != IntPtr.Zero ? ToStringList(identity.user_groups, identity.user_group_count) : null,
                BearerToken = ToString(identity.bearer_token),
                ServiceKey = ToString(identity.service_key),
                ServiceName = ToString(identity.service_name),
                ServiceInstanceId = ToString(identity.service_instance),
                IsMultiTenantService = identity.multi_tenant != 0,
                ServiceProfile = ToString(identity.service_profile)
            };

            // Each nested claims block is read only when its pointer is set; otherwise the
            // property is not assigned.
            if (identity.user_claims != IntPtr.Zero)
            {
                var claims = Marshal.PtrToStructure<NativeUserClaims>(identity.user_claims);
                validationResult.UserClaims = new UserClaims
                {
                    Oid = ToString(claims.oid),
                    Sid = ToString(claims.sid),
                    Upn = ToString(claims.upn),
                    Email = ToString(claims.email),
                    Customers = ToStringList(claims.customers, claims.customer_count)
                };
            }

            if (identity.directory_claims != IntPtr.Zero)
            {
                var claims = Marshal.PtrToStructure<NativeDirectoryClaims>(identity.directory_claims);
                validationResult.DirectoryClaims = new DirectoryClaims
                {
                    Forest = ToString(claims.forest),
                    Domain = ToString(claims.domain),
                    IdentityProvider = ToString(claims.identity_provider),
                    Tenant = ToString(claims.tenant)
                };
            }

            if (identity.admin_claims != IntPtr.Zero)
            {
                var claims = Marshal.PtrToStructure<NativeAdminClaims>(identity.admin_claims);
                validationResult.AdminClaims = new AdminClaims { Groups = ToStringList(claims.groups, claims.group_count) };
            }

            return validationResult;
        }

        public static ServiceKey FromNativeServiceKey(IntPtr serviceKey)
        {
            // The pointer is read without a zero check; the timestamp is copied as the native
            // number.
            var key = Marshal.PtrToStructure<NativeServiceKey>(serviceKey);
            return new ServiceKey
            {
                Algorithm = (SigningAlgorithm)key.algorithm,
                ServiceName = ToString(key.service_name),
                InstanceId = ToString(key.instance_id),
                Signature = ToString(key.signature),
                Timestamp = key.timestamp,
                Nonce = ToString(key.nonce)
            };
        }

        public static AccessPolicy FromNativePolicy(IntPtr policy)
        {
            var nativePolicy = Marshal.PtrToStructure<NativePolicy>(policy);
            return new AccessPolicy
            {
                Permissions = ToStringList(nativePolicy.permissions, nativePolicy.permission_count),
                Scopes = ToStringList(nativePolicy.scopes, nativePolicy.scope_count)
            };
        }

        public static RSAParameters FromNativeRsaParameters(NativeRsaParameters parameters)
        {
            // Each component is copied separately; a component the native side leaves empty stays
            // null.
            return new RSAParameters
            {
                Modulus = ToByteArray(parameters.modulus.data, parameters.modulus.size),
                Exponent = ToByteArray(parameters.exponent.data, parameters.exponent.size),
                D = ToByteArray(parameters.d.data, parameters.d.size),
                P = ToByteArray(parameters.p.data, parameters.p.size),
                Q = ToByteArray(parameters.q.data, parameters.q.size),
                DP = ToByteArray(parameters.dp.data, parameters.dp.size),
                DQ = ToByteArray(parameters.dq.data, parameters.dq.size),
                InverseQ = ToByteArray(parameters.inverse_q.data, parameters.inverse_q.size)
            };
        }

        public static NativeBearerTokenRequirement ToNativeRequirement(BearerTokenRequirement requirement)
        {
            return new NativeBearerTokenRequirement
            {
                signing_algorithm = requirement.SigningAlgorithm,
                require_expiration = requirement.RequireExpiration.HasValue ? (requirement.RequireExpiration.Value ? 1 : 0) : -1,
                max_clock_skew = ToSeconds(requirement.MaxClockSkew)
            };
        }

        public static NativeServiceKeyRequirement ToNativeRequirement(ServiceKeyRequirement requirement)
        {
            return new NativeServiceKeyRequirement
            {
                lifetime = ToSeconds(requirement.Lifetime),
                max_clock_skew = ToSeconds(requirement.MaxClockSkew)
            };
        }

        /// <summary>
        /// Allocates the closed-service array natively when the list has entries; the result must
        /// go to FreeNativeCircuitBreakerRequirement. An empty or null list leaves the pointer zero
        /// and the count 0.
        /// </summary>
        public NativeCircuitBreakerRequirement ToNativeRequirement(CircuitBreakerRequirement requirement)
        {
            return new NativeCircuitBreakerRequirement
            {
                failure_threshold = requirement.FailureThreshold ?? -1,
                success_threshold = requirement.SuccessThreshold ?? -1,
                reset_timeout = ToSeconds(requirement.ResetTimeout),
                closed_services = ToNativeArray(requirement.ClosedServices),
                closed_service_count = requirement.ClosedServices?.Count ?? 0
            };
        }

        public void FreeNativeCircuitBreakerRequirement(NativeCircuitBreakerRequirement requirement)
        {
            if (requirement.closed_services != IntPtr.Zero)
                _nativeMethods.FreeArray(requirement.closed_services);
        }

        public NativePolicy ToNativePolicy(AccessPolicy policy)
        {
            // Permissions are allocated first; if allocating scopes then throws, the catch frees
            // the permissions, and the still-zero scopes pointer is skipped by FreeNativePolicy.
            var nativePolicy = new NativePolicy { permissions = ToNativeArray(policy.Permissions), permission_count = policy.Permissions?.Count ?? 0 };
            try
            {
                nativePolicy.scopes = ToNativeArray(policy.Scopes);
                nativePolicy.scope_count = policy.Scopes?.Count ?? 0;
                return nativePolicy;
            }
            catch
            {
                FreeNativePolicy(nativePolicy);
                throw;
            }
        }

        /// <summary>
        /// Frees only the two arrays; the structure itself is a value and needs no release.
        /// </summary>
        public void FreeNativePolicy(NativePolicy policy)
        {
            if (policy.permissions != IntPtr.Zero)
                _nativeMethods.FreeArray(policy.permissions);
            if (policy.scopes != IntPtr.Zero)
                _nativeMethods.FreeArray(policy.scopes);
        }

        public NativeQueryContext ToNativeQueryContext(AccessQueryContext context)
        {
            // The string fields are assigned as they are; only the admin claims need native memory
            // of their own.
            var nativeContext = new NativeQueryContext
            {
                customer = context.CustomerId,
                user = context.UserId,
                service_name = context.ServiceName,
                service_instance = context.ServiceInstanceId,
                bearer_token = context.BearerToken,
                admin_claims = IntPtr.Zero
            };

            if (context.AdminClaims != null)
            {
                // Groups are allocated before the claims block, so a failed block allocation must
                // free them before throwing, or they would be lost.
                var groups = ToNativeArray(context.AdminClaims.Groups);
                nativeContext.admin_claims = _nativeMethods.Alloc(Marshal.SizeOf<NativeAdminClaims>());
                if (nativeContext.admin_claims == IntPtr.Zero)
                {
                    if (groups != IntPtr.Zero)
                        _nativeMethods.FreeArray(groups);
                    throw new CCAuthException("Could not allocate native admin claims.", CCAuthErrorCode.Error, null);
                }

                // fDeleteOld is false because the block is newly allocated and holds no earlier
                // structure to release.
                Marshal.StructureToPtr(new NativeAdminClaims { groups = groups, group_count = context.AdminClaims.Groups?.Count ?? 0 }, nativeContext.admin_claims, false);
            }

            return nativeContext;
        }

        /// <summary>
        /// Releases the admin claims block through the SDK's own call; a context without admin
        /// claims needs nothing freed.
        /// </summary>
        public void FreeNativeQueryContext(NativeQueryContext context)
        {
            if (context.admin_claims != IntPtr.Zero)
                _nativeMethods.FreeAdminClaims(context.admin_claims);
        }

        private IntPtr ToNativeArray(IList<string> values)
        {
            // Null and empty lists both give a zero pointer, which the Free* methods test before
            // calling FreeArray.
            if (values == null || values.Count == 0)
                return IntPtr.Zero;

            IntPtr array = IntPtr.Zero;
            ExceptionHelper.EnsureIsSuccessCode(_nativeMethods.AllocArray(values.ToArray(), values.Count, ref array), "Could not allocate native array.");
            return array;
        }

        private static string ToString(IntPtr value)
        {
            // Native strings are read as ANSI; a zero pointer becomes null.
            return value == IntPtr.Zero ? null : Marshal.PtrToStringAnsi(value);
        }

        private static IList<string> ToStringList(IntPtr array, int count)
        {
            var result = new List<string>();
            // The array holds string pointers, so entry i lies at i times the pointer size; on a
            // 64-bit process the third pointer is read at offset 16. A zero array pointer or count
            // gives an empty list.
            for (var i = 0; array != IntPtr.Zero && i < count; i++)
                result.Add(ToString(Marshal.ReadIntPtr(array, i * IntPtr.Size)));
            return result;
        }

        private static int ToSeconds(TimeSpan? value)
        {
            // Fractional seconds are dropped, so 1.9 seconds becomes 1; an unset value becomes -1.
            return value.HasValue ? (int)value.Value.TotalSeconds : -1;
        }
    }
}
