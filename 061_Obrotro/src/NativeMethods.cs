/*
 * Declares the Windows functions this library calls through platform invoke, with private copies
 * of the native name-format enumerations whose values equal those of ComputerNameFormat and
 * ComputerObjectNameFormat, so a public value can be cast straight to its native counterpart.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Obrotro
{
    /// <summary>
    /// Windows functions used by this library.
    /// </summary>
    internal static class NativeMethods
    {
        internal enum COMPUTER_NAME_FORMAT
        {
            ComputerNameNetBIOS = 0,
            ComputerNameDnsHostname = 1,
            ComputerNameDnsDomain = 2,
            ComputerNameDnsFullyQualified = 3,
            ComputerNamePhysicalNetBIOS = 4,
            ComputerNamePhysicalDnsHostname = 5,
            ComputerNamePhysicalDnsDomain = 6,
            ComputerNamePhysicalDnsFullyQualified = 7
        }

        internal enum EXTENDED_NAME_FORMAT
        {
            NameUnknown = 0,
            NameFullyQualifiedDN = 1,
            NameSamCompatible = 2,
            NameDisplay = 3,
            NameUniqueId = 6,
            NameCanonical = 7,
            NameUserPrincipal = 8,
            NameCanonicalEx = 9,
            NameServicePrincipal = 10,
            NameDnsDomain = 12
        }

        /// <summary>
        /// lpnSize is in and out: on entry the buffer capacity in characters, on return the length
        /// written or, if the buffer was too small, the size needed; SetLastError lets the caller
        /// read the failure code.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool GetComputerNameEx(COMPUTER_NAME_FORMAT nameType, StringBuilder lpBuffer, ref int lpnSize);

        /// <summary>
        /// The native function returns a one-byte BOOLEAN, hence U1 instead of the four-byte Bool
        /// above.
        /// </summary>
        [DllImport("secur32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern bool GetComputerObjectName(EXTENDED_NAME_FORMAT nameFormat, StringBuilder lpNameBuffer, ref int nSize);

        [DllImport("kernel32.dll")]
        internal static extern ulong GetTickCount64();

        /// <summary>
        /// Compares digit runs by numeric value, so "item2" sorts before "item10".
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        internal static extern int StrCmpLogicalW(string psz1, string psz2);
    }
}
