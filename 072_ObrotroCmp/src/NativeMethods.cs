/*
 * Declares the P/Invoke signatures for Win32 file mapping (open, map view, unmap, close handle),
 * the system-metrics query and the Remote Desktop session calls (query info, free memory,
 * disconnect, logoff). A flags enum gives the access rights for file mappings.
 */
using System;
using System.Runtime.InteropServices;

namespace Obrotro.Cmp
{
    /// <summary>
    /// Access rights for file mappings.
    /// </summary>
    [Flags]
    internal enum FileMapProtection : uint
    {
        /// <summary>
        /// These values combine with |; for example Read | Write is 0x0006.
        /// </summary>
        Copy = 0x0001,
        Write = 0x0002,
        Read = 0x0004,
        Execute = 0x0020,
    }

    /// <summary>
    /// Native Win32 methods.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// When this index is passed to GetSystemMetrics, a nonzero result means the process runs
        /// in a remote session.
        /// </summary>
        public const int SM_REMOTESESSION = 0x1000;
        /// <summary>
        /// Passing -1 as sessionId makes the WTS calls act on the current session.
        /// </summary>
        public const int WTS_CURRENT_SESSION = -1;

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report the cause when IntPtr.Zero is
        /// returned.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "OpenFileMapping", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr OpenFileMapping(FileMapProtection desiredAccess, bool inheritHandle, string name);

        [DllImport("Kernel32.dll", EntryPoint = "CloseHandle", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CloseHandle(IntPtr hObject);

        /// <summary>
        /// The file offset is split into high and low 32-bit halves; a byte count of 0 maps to the
        /// end of the mapping.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "MapViewOfFile", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr MapViewOfFile(IntPtr hFileMappingObject, FileMapProtection desiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, uint dwNumberOfBytesToMap);

        [DllImport("Kernel32.dll", EntryPoint = "UnmapViewOfFile", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool UnmapViewOfFile(IntPtr lpBaseAddress);

        [DllImport("user32.dll", EntryPoint = "GetSystemMetrics")]
        public static extern int GetSystemMetrics(int smIndex);

        /// <summary>
        /// The buffer returned in output must be released with WTSFreeMemory.
        /// </summary>
        [DllImport("Wtsapi32.dll", EntryPoint = "WTSQuerySessionInformation")]
        public static extern bool WTSQuerySessionInformation(IntPtr hServer, int sessionId, WTS_INFO_CLASS wtsInfoClass, out IntPtr output, out uint pBytesReturned);

        [DllImport("wtsapi32.dll", EntryPoint = "WTSFreeMemory", ExactSpelling = true)]
        public static extern void WTSFreeMemory(IntPtr memory);

        /// <summary>
        /// If bWait is true, the call waits until the disconnect completes.
        /// </summary>
        [DllImport("wtsapi32.dll", EntryPoint = "WTSDisconnectSession", SetLastError = true)]
        public static extern bool WTSDisconnectSession(IntPtr hServer, int sessionId, bool bWait);

        [DllImport("wtsapi32.dll", EntryPoint = "WTSLogoffSession", SetLastError = true)]
        public static extern bool WTSLogoffSession(IntPtr hServer, int sessionId, bool bWait);
    }
}
