using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Obrotro.CloudServices.AgentWatchDog.AutoUpdate.Install.FileUsage
{
    /// <summary>
    /// Field sizes and the Unicode charset must match the native Restart Manager process-info
    /// structure. Changing SizeConst shifts every later field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct RM_PROCESS_INFO
    {
        //
        // Struct Capturing the Process Unique ID.
        //
        public RM_UNIQUE_PROCESS Process;

        //
        // Friendly name of the app that use the resource
        //
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string strAppName;

        //
        // In cases where the application is a Windows service, this field will
        // contain the service short name in a null-terminated string. For 
        // non-service applications, this field will be empty.
        //
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string strServiceShortName;

        //
        // The type of the app.
        //
        public RM_APP_TYPE ApplicationType;

        //
        // Specifies an app status
        //
        public uint AppStatus;

        //
        // Remote session id when uses restart services.
        //
        public uint TSSessionId;

        //
        // Indicates whether it is possible to restart  the app using the restart
        // manager.
        //
        public int bRestartable;
    }

    /// <summary>
    /// Low part first, high part second; combine them as (high &lt;&lt; 32) | low.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct FILETIME
    {
        public uint dwLowDateTime;
        public uint dwHighDateTime;
    }

    /// <summary>
    /// A process id alone can be reused, so the start time together with the id identifies one
    /// process instance.
    /// </summary>
    public struct RM_UNIQUE_PROCESS
    {
        public uint dwProcessId;
        public FILETIME ProcessStartTime;
    }

    /// <summary>
    /// These numeric values mirror the native app-type codes and must not be renumbered. RmCritical
    /// is 1000, not the next in sequence.
    /// </summary>
    public enum RM_APP_TYPE
    {
        RmUnknownApp = 0,
        RmMainWindow = 1,
        RmOtherWindow = 2,
        RmService = 3,
        RmExplorer = 4,
        RmConsole = 5,
        RmCritical = 1000
    }

    /// <summary>
    /// Every function returns a Win32 error code, where 0 means success.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// The session key buffer must have enough capacity for the key before the call. A started
        /// session must always be closed with RmEndSession.
        /// </summary>
        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint RmStartSession(ref uint pSessionHandle, uint dwSessionFlags,
            [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder strSessionKey);

        /// <summary>
        /// The counts must equal the lengths of the arrays passed. Zero with a null array skips
        /// that resource kind.
        /// </summary>
        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint RmRegisterResources(uint pSessionHandle, uint nFiles, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] rgsFileNames, uint nApplications, IntPtr[] rgApplications, uint nServices, IntPtr[] rgsServiceNames);

        /// <summary>
        /// pnProcInfo gives the array capacity on input. If the array is too small,
        /// pnProcInfoNeeded reports the required count and the call must be repeated with a larger
        /// array.
        /// </summary>
        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint RmGetList(uint pSessionHandle, ref uint pnProcInfoNeeded, ref uint pnProcInfo, [In, Out] RM_PROCESS_INFO[] rgAffectedApps, ref uint lpdwRebootReasons);

        /// <summary>
        /// Call this once per successful RmStartSession, including on error paths, or the session
        /// stays open.
        /// </summary>
        [DllImport("rstrtmgr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint RmEndSession(uint pSessionHandle);
    }
}
