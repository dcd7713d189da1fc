/*
 * Declares the managed side of the BITS COM API used by the download code. It covers enums and
 * structs copied by value across the boundary, and IUnknown-based interfaces for jobs, files, file
 * enumerators and errors. Strings cross as null-terminated UTF-16, interface pointers come back
 * through out parameters, and the runtime turns a failing HRESULT into an exception. The
 * TypeIdentifier attributes give each type an identity the runtime uses for type equivalence with
 * same-identified types in other assemblies.
 */
namespace BITSReference1_5 
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using TypeIdentifierAttribute = System.Runtime.InteropServices.TypeIdentifierAttribute;

    /// <summary>
    /// Native GUID layout: a 32-bit field, two 16-bit fields and eight bytes copied inline, 16
    /// bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto, Pack=4)]
    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5.GUID")]
    public struct GUID
    {
        public uint Data1;
        public ushort Data2;
        public ushort Data3;
        /// <summary>
        /// ByValArray with SizeConst 8 marshals Data4 as eight inline bytes rather than as a
        /// pointer.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst=8)]
        public byte[] Data4;
    }

    /// <summary>
    /// Values used to set or retrieve the relative priority of a job.
    /// </summary>
    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5.BG_JOB_PRIORITY")]
    public enum BG_JOB_PRIORITY
    {
        BG_JOB_PRIORITY_FOREGROUND = 0,
        /// <summary>
        /// BitsFileDownloader runs its jobs at this priority.
        /// </summary>
        BG_JOB_PRIORITY_HIGH = 1,
        BG_JOB_PRIORITY_NORMAL = 2,
        BG_JOB_PRIORITY_LOW = 3,
    }

    /// <summary>
    /// Values used to set or retrieve the type of proxy usage for the job.
    /// </summary>
    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5.BG_JOB_PROXY_USAGE")]
    public enum BG_JOB_PROXY_USAGE
    {
        BG_JOB_PROXY_USAGE_PRECONFIG = 0,
        BG_JOB_PROXY_USAGE_NO_PROXY = 1,
        /// <summary>
        /// BitsFileDownloader uses this value, with an explicit proxy list, when a proxy is
        /// configured.
        /// </summary>
        BG_JOB_PROXY_USAGE_OVERRIDE = 2,
        BG_JOB_PROXY_USAGE_AUTODETECT = 3,
    }

    /// <summary>
    /// Describes the current state of a job.
    /// </summary>
    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5.BG_JOB_STATE")]
    public enum BG_JOB_STATE
    {
        /// <summary>
        /// BitsFileDownloader calls Complete on ERROR and TRANSFERRED, stops polling on
        /// ACKNOWLEDGED and CANCELLED, and keeps waiting on every other state, including
        /// TRANSIENT_ERROR.
        /// </summary>
        BG_JOB_STATE_QUEUED = 0,
        BG_JOB_STATE_CONNECTING = 1,
        BG_JOB_STATE_TRANSFERRING = 2,
        /// <summary>
        /// A newly created job stays suspended until Resume is called.
        /// </summary>
        BG_JOB_STATE_SUSPENDED = 3,
        BG_JOB_STATE_ERROR = 4,
        BG_JOB_STATE_TRANSIENT_ERROR = 5,
        BG_JOB_STATE_TRANSFERRED = 6,
        BG_JOB_STATE_ACKNOWLEDGED = 7,
        BG_JOB_STATE_CANCELLED = 8,
    }

    /// <summary>
    /// Values used to set or retrieve the type of job.
    /// </summary>
    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5.BG_JOB_TYPE")]
    public enum BG_JOB_TYPE
    {
        /// <summary>
        /// Only the download type is used, by BitsBackgroundCopyManagerWrapper.CreateJob.
        /// </summary>
        BG_JOB_TYPE_DOWNLOAD = 0,
        BG_JOB_TYPE_UPLOAD = 1,
        BG_JOB_TYPE_UPLOAD_REPLY = 2,
    }

    /// <summary>
    /// Exposes the job operations the wrappers need. PreserveSig is not set, so a failing HRESULT
    /// from any call surfaces as an exception, which BitsFileDownloader's catch turns into a failed
    /// result.
    /// </summary>
    [ComImport]
    [Guid("37668D37-507E-4160-9316-26306D150B12")]
    [CompilerGenerated]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IBackgroundCopyJob 
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void AddFile([In, MarshalAs(UnmanagedType.LPWStr)] string RemoteUrl, [In, MarshalAs(UnmanagedType.LPWStr)] string LocalName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void EnumFiles([MarshalAs(UnmanagedType.Interface)] out IEnumBackgroundCopyFiles pEnum);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Resume();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Complete();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetProgress(out _BG_JOB_PROGRESS pVal);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetTimes(out _BG_JOB_TIMES pVal);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetState(out BG_JOB_STATE pVal);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetError([MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyError ppError);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetPriority([In] BG_JOB_PRIORITY Val);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetMinimumRetryDelay([In] uint Seconds);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetNoProgressTimeout([In] uint Seconds);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetProxySettings([In] BG_JOB_PROXY_USAGE ProxyUsage, [In, MarshalAs(UnmanagedType.LPWStr)] string ProxyList, [In, MarshalAs(UnmanagedType.LPWStr)] string ProxyBypassList);
    }

    /// <summary>
    /// The language ID is a Windows LCID. The text comes back as a wide string that the marshaler
    /// copies into a managed string.
    /// </summary>
    [ComImport]
    [CompilerGenerated]
    [Guid("19C613A0-FCB8-4F28-81AE-897C3D078F81")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [TypeIdentifier]
    public interface IBackgroundCopyError
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetErrorDescription([In] uint LanguageId, [MarshalAs(UnmanagedType.LPWStr)] out string pErrorDescription);
    }

    [ComImport]
    [TypeIdentifier]
    [CompilerGenerated]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("01B7BD23-FB88-4A77-8490-5891D3E4653A")]
    public interface IBackgroundCopyFile 
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetRemoteName([MarshalAs(UnmanagedType.LPWStr)] out string pVal);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetProgress(out _BG_FILE_PROGRESS pVal);
    }

    [ComImport]
    [CompilerGenerated]
    [TypeIdentifier]
    [Guid("CA51E165-C365-424C-8D41-24AAA4FF3C40")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IEnumBackgroundCopyFiles 
    {
        /// <summary>
        /// The single out parameter holds one file, which fits a celt of 1, the value
        /// BitsFileDownloader passes. pceltFetched is passed in and read back.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Next([In] uint celt, [MarshalAs(UnmanagedType.Interface)] out IBackgroundCopyFile rgelt, [Out, In] ref uint pceltFetched);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Reset();
        /// <summary>
        /// BitsFileDownloader uses this count to decide how many times to call Next.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void GetCount(out uint puCount);
    }

    /// <summary>
    /// Per-file progress copied by value; Pack 8 keeps the two 64-bit counters 8-byte aligned.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto, Pack=8)]
    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5._BG_FILE_PROGRESS")]
    public struct _BG_FILE_PROGRESS
    {
        public ulong BytesTotal;
        public ulong BytesTransferred;
        /// <summary>
        /// A native BOOL; BitsFileDownloader treats exactly 1 as a finished file.
        /// </summary>
        public int Completed;
    }

    /// <summary>
    /// Whole-job totals; OnProgress reports only the byte fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet=CharSet.Auto, Pack=8)]
    [TypeIdentifier("EA9319EA-C628-480F-8331-768FAC397E4E", "BITSReference1_5._BG_JOB_PROGRESS")]
    public struct _BG_JOB_PROGRESS
    {
        public ulong BytesTotal;
        public ulong BytesTransferred;
        /// <summary>
        /// The file counters are not read by BitsFileDownloader.
        /// </summary>
        public uint FilesTotal;
        public uint FilesTransferred;
    }
}
