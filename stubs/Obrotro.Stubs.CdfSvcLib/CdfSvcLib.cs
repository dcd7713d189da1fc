// Stand-in for CdfSvcLib, the COM interop assembly (type library import) of the CDF trace service,
// which is not to be had. It holds the declarations that 060's CdfServiceProxy, DiagnosticCmdBase and
// the trace cmdlets use, with the layout they marshal. The service itself is reached only through DCOM
// (Type.GetTypeFromCLSID with a server name, then CoSetProxyBlanket), which .NET throws
// PlatformNotSupportedException for off Windows, and 060 refuses to use it from a 64-bit process; so
// no service stands behind these types here. On Windows the interop assembly generated from the
// service's type library takes this one's place.
using System;
using System.Runtime.InteropServices;

namespace CdfSvcLib
{
    /// <summary>The trace service's interface; the proxy calls it on the object it activates.</summary>
    public interface IFastCallCdf
    {
        void EnumerateTraceSessions(out _TRACE_SESSIONS pTraceSessions);

        void GetServerTraceProviders(out _TRACE_PROVIDERS pTraceProviders);

        void StartTraceSession(ref _TRACE_SESSION pSessionSettings, ref _TRACE_PROVIDERS pTraceProviders);

        void StopTraceSession(int hSession, int bLogFileCompress, _TRACE_SESSION_STATE StopState, out _TRACE_SESSION pTraceSession);

        void SetTraceSessionState(int hSession, _TRACE_SESSION_STATE State);
    }

    /// <summary>The service's class; the proxy reads only its GUID, to activate it by CLSID.</summary>
    public class FastCallCdfClass
    {
    }

    /// <summary>Session states; the first three are the ones a session reports (see TraceSessionState).</summary>
    public enum _TRACE_SESSION_STATE
    {
        Started = 0,
        Stopped = 1,
        PendingCopy = 2,
        SESSION_STATE_RUNDOWN_PENDING = 3
    }

    public enum _LOGFILE_MODE
    {
        FILE_MODE_SEQUENTIAL = 0,
        FILE_MODE_CIRCULAR = 1
    }

    /// <summary>A block of numOfSessions _TRACE_SESSION records in CoTaskMem memory.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct _TRACE_SESSIONS
    {
        public int numOfSessions;
        public IntPtr Sessions;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct _TRACE_SESSION
    {
        public int hCDFSession;
        public string SessionName;
        public string LogFilePath;
        public int NumKBytesWritten;
        public _LOGFILE_MODE LogFileMode;
        public int MaxLogFileSize;
        public string SettingFileNameInfoOnly;
        public _TRACE_SESSION_STATE State;
    }

    /// <summary>A block of numOfProviders _TRACE_PROVIDER records in CoTaskMem memory.</summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct _TRACE_PROVIDERS
    {
        public int numOfProviders;
        public IntPtr Providers;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct _TRACE_PROVIDER
    {
        public string ProviderName;
        public string Guid;
        public int Flag;
        public int Level;
    }
}
