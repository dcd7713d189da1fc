// Stand-in for the native CCAuth SDK library (sdk_impl_<platform>): the C structures its entry points take and
// return (the same layouts as 064's Interop/NativeTypes.cs), and its allocator. Every block the SDK hands out comes
// from NativeMemory, so the SDK's _free releases any of them.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Obrotro.Stubs.CCAuth
{
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct RequestInfo
    {
        public int method;
        public byte* url;
        public IntPtr content_callback;
        public IntPtr header_callback;
        public IntPtr userdata;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ValidationContext
    {
        public byte* customer;
        public int allow_custom_admins;
        public int user_mode;
        public int fetch_user_claims;
        public int fetch_directory_claims;
        public int fetch_admin_claims;
        public int fetch_user_groups;
        public int skip_service_profile;
        public byte* caller_service_name;
        public byte* caller_service_instance;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct QueryContext
    {
        public byte* customer;
        public byte* user;
        public byte* service_name;
        public byte* service_instance;
        public AdminClaims* admin_claims;
        public byte* bearer_token;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct Policy
    {
        public byte** permissions;
        public int permission_count;
        public byte** scopes;
        public int scope_count;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CircuitBreakerRequirement
    {
        public int failure_threshold;
        public int success_threshold;
        public int reset_timeout;
        public byte** closed_services;
        public int closed_service_count;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct BearerTokenRequirement
    {
        public byte* signing_algorithm;
        public int require_expiration;
        public int max_clock_skew;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct ServiceKeyRequirement
    {
        public int lifetime;
        public int max_clock_skew;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct RsaParam
    {
        public byte* data;
        public int size;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal struct RsaParameters
    {
        public RsaParam modulus;
        public RsaParam exponent;
        public RsaParam d;
        public RsaParam p;
        public RsaParam q;
        public RsaParam dp;
        public RsaParam dq;
        public RsaParam inverse_q;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct ServiceKey
    {
        public int algorithm;
        public byte* service_name;
        public byte* instance_id;
        public byte* signature;
        public long timestamp;
        public byte* nonce;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct Identity
    {
        public int code;
        public byte* customer;
        public byte* user_id;
        public byte* user_principal;
        public byte* user_name;
        public byte* sub;
        public byte** amr;
        public int amr_count;
        public int admin_type;
        public UserClaims* user_claims;
        public DirectoryClaims* directory_claims;
        public byte** user_groups;
        public int user_group_count;
        public AdminClaims* admin_claims;
        public byte* bearer_token;
        public byte* service_key;
        public byte* service_name;
        public byte* service_instance;
        public int multi_tenant;
        public byte* service_profile;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct UserClaims
    {
        public byte* oid;
        public byte* sid;
        public byte* upn;
        public byte* email;
        public byte** customers;
        public int customer_count;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct DirectoryClaims
    {
        public byte* forest;
        public byte* domain;
        public byte* identity_provider;
        public byte* tenant;
    }

    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct AdminClaims
    {
        public byte** groups;
        public int group_count;
    }

    /// <summary>
    /// The SDK's allocator: strings are UTF-8 and NUL-terminated, string arrays end with a null entry.
    /// </summary>
    internal static unsafe class Mem
    {
        public static T* New<T>() where T : unmanaged => (T*)NativeMemory.AllocZeroed((nuint)sizeof(T));

        public static void Free(void* block) => NativeMemory.Free(block);

        public static string Str(byte* value) => value == null ? null : Marshal.PtrToStringUTF8((IntPtr)value);

        public static byte* Dup(string value)
        {
            if (value == null)
                return null;
            var bytes = Encoding.UTF8.GetBytes(value);
            var copy = (byte*)NativeMemory.Alloc((nuint)bytes.Length + 1);
            Marshal.Copy(bytes, 0, (IntPtr)copy, bytes.Length);
            copy[bytes.Length] = 0;
            return copy;
        }

        public static byte** DupArray(IList<string> values)
        {
            if (values == null)
                return null;
            var array = (byte**)NativeMemory.AllocZeroed((nuint)((values.Count + 1) * sizeof(byte*)));
            for (var i = 0; i < values.Count; i++)
                array[i] = Dup(values[i]);
            return array;
        }

        public static List<string> Strings(byte** array, int count)
        {
            var values = new List<string>();
            for (var i = 0; array != null && i < count; i++)
                values.Add(Str(array[i]));
            return values;
        }

        public static void FreeArray(byte** array)
        {
            if (array == null)
                return;
            for (var entry = array; *entry != null; entry++)
                NativeMemory.Free(*entry);
            NativeMemory.Free(array);
        }

        public static byte[] Bytes(RsaParam param)
        {
            if (param.data == null || param.size <= 0)
                return null;
            var bytes = new byte[param.size];
            Marshal.Copy((IntPtr)param.data, bytes, 0, param.size);
            return bytes;
        }

        public static RsaParam Param(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
                return default;
            var data = (byte*)NativeMemory.Alloc((nuint)bytes.Length);
            Marshal.Copy(bytes, 0, (IntPtr)data, bytes.Length);
            return new RsaParam { data = data, size = bytes.Length };
        }
    }
}
