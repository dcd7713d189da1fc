/*
 * Reads and writes the machine-wide WinHTTP default proxy settings. GetConfiguration reads the
 * WinHttpSettings binary value from the 64-bit view of the local machine registry and takes two
 * length-prefixed UTF-8 strings from it, the proxy first and the bypass list second.
 * SetConfiguration and ResetConfiguration instead call WinHttpSetDefaultProxyConfiguration in
 * winhttp.dll, with a named proxy or with no proxy.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Text;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseCommon.Proxy
{
    internal static class NativeMethods
    {
        /// <summary>
        /// These numeric values are handed straight to the native struct, so they must not change.
        /// </summary>
        internal enum AccessType
        {
            DefaultProxy = 0,
            NoProxy = 1,
            NamedProxy = 3
        };

        /// <summary>
        /// Sequential Unicode layout and this field order match the struct the native call reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WinHttpProxyInfo
        {
            public AccessType AccessType;
            public IntPtr Proxy;
            public IntPtr ProxyBypass;
        }

        private const string WinHttp = @"winhttp.dll";

        [DllImport(WinHttp, SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool WinHttpSetDefaultProxyConfiguration(ref WinHttpProxyInfo proxyInfo);

        private const string SubKeyName = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Internet Settings\Connections";
        private const string ValueName = @"WinHttpSettings";
        private const int ProxyLengthIndex = 12;

        /// <summary>
        /// Reads a 4-byte length and then that many UTF-8 bytes, moving index past both so a second
        /// call reads the next string; for example a length at index 12 moves index to 16, and a
        /// length of 9 then reads bytes 16 to 24 and leaves index at 25.
        /// </summary>
        private static string FromBytes(byte[] bytes, ref int index)
        {
            // An index at or past the end gives an empty string and leaves index unchanged.
            if (bytes.Length <= index)
            {
                return string.Empty;
            }

            int length = BitConverter.ToInt32(bytes, index);
            index += 4;

            if (length == 0)
            {
                return string.Empty;
            }

            string value = Encoding.UTF8.GetString(bytes, index, length);
            index += length;
            return value;
        }

        /// <summary>
        /// Returns false without touching either ref argument when the key or value is missing or
        /// is not a byte array, so callers keep their own initial values.
        /// </summary>
        internal static bool GetConfiguration(ref string proxy, ref string proxyBypass)
        {
            RegistryKey key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).OpenSubKey(SubKeyName);
            if (key == null)
            {
                return false;
            }

            object valueObj = key.GetValue(ValueName);
            if (valueObj == null)
            {
                return false;
            }

            var bytes = valueObj as byte[];
            if (bytes == null)
            {
                return false;
            }

            int sizeIndex = ProxyLengthIndex;
            // Proxy must be read before the bypass list because both share sizeIndex and each read
            // advances it.
            proxy = FromBytes(bytes, ref sizeIndex);
            proxyBypass = FromBytes(bytes, ref sizeIndex);
            return true;
        }

        internal static bool SetConfiguration(string proxy, string proxyBypass)
        {
            // Both strings are copied to unmanaged memory as UTF-16 to match the Unicode struct
            // layout.
            WinHttpProxyInfo winHttpProxy = new WinHttpProxyInfo { AccessType = AccessType.NamedProxy, Proxy = Marshal.StringToHGlobalUni(proxy), ProxyBypass = Marshal.StringToHGlobalUni(proxyBypass) };

            return WinHttpSetDefaultProxyConfiguration(ref winHttpProxy);
        }

        internal static bool ResetConfiguration()
        {
            // NoProxy is sent with both string pointers left as zero.
            WinHttpProxyInfo winHttpProxy = new WinHttpProxyInfo { AccessType = AccessType.NoProxy };
            return WinHttpSetDefaultProxyConfiguration(ref winHttpProxy);
        }
    }
}
