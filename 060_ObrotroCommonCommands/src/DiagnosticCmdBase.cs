using System;
using System.Management.Automation;
using System.Runtime.InteropServices;
using System.IO;
using System.Data.SqlClient;
using System.Globalization;
using System.Security.AccessControl;
using System.Security.Principal;
using Obrotro.Diagnostics;
using Obrotro.Common.Commands.Data;


namespace Obrotro.Common.Commands
{
    // Base class for Tracing cmdlet
    public abstract class DiagnosticCmdBase : BaseCmdlet
    {
        #region constructor
        #endregion

        #region Internal methods

        /// <summary>
        /// CDF data's default path is  special folder. Get this default path.
        /// </summary>
        /// <returns></returns>
        internal static string GetDefaultDataPath()
        {
            // The per-user local application data folder is used, so the default path differs for
            // each account that runs the cmdlet.
            string folderPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            return folderPath + "\\Obrotro\\CdfData\\";
        }

        /// <summary>
        /// check the path format, add "/" in the end if necessary.
        /// , but if the path is empty, use the default data path
        /// </summary>
        /// <param name="path">the path to check</param>
        /// <returns></returns>
        internal static string BuildDataPath(string path)
        {
            // Only null falls back to the default; an empty string is not null and gets a
            // separator appended, becoming just "\".
            if (path == null)
            {
                return GetDefaultDataPath();
            }
            // A separator is appended only when missing, e.g. "C:\logs" becomes "C:\logs\" while
            // "C:\logs\" is left unchanged, so later string concatenation gives valid paths.
            if (!path.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture),
                        StringComparison.OrdinalIgnoreCase))
            {
                path = path + System.IO.Path.DirectorySeparatorChar;
            }

            return path;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Get the session of given server.
        /// </summary>
        /// <param name="serverName"></param>
        /// <returns></returns>
        internal static CtxTraceSession GetServerSession(string serverName)
        {
            // The native call fills this struct with a count and a pointer to unmanaged session
            // memory that this method must free.
            CdfSvcLib._TRACE_SESSIONS sessions = new CdfSvcLib._TRACE_SESSIONS();

            cdfService.EnumerateTraceSessions(serverName, out sessions);

            // There should be only one session (index 0), unless sessions.numOfSessions is 0.
            if (sessions.numOfSessions > 0)
            {
                CtxTraceSession session = new CtxTraceSession();
                IntPtr ptr = sessions.Sessions;
                // The first entry is copied into managed memory before the native buffer is freed,
                // because the buffer may not be read after FreeTraceSessions.
                CdfSvcLib._TRACE_SESSION index = (CdfSvcLib._TRACE_SESSION)Marshal.PtrToStructure(ptr, typeof(CdfSvcLib._TRACE_SESSION));
                // The native memory is released here, before the session fields are copied, which
                // is possible only because index is already a managed copy.
                FreeTraceSessions(sessions);
                session.ServerName = serverName;
                session.Handle = index.hCDFSession;
                session.State = (TraceSessionState)index.State;
                session.LogFilePath = index.LogFilePath;
                return session;
            }

            // Null means the server has no trace session; callers decide whether that is an error.
            return null;
        }

        /// <summary>
        /// Free trace sessions.
        /// </summary>
        /// <param name="sessions"></param>
        private static void FreeTraceSessions(CdfSvcLib._TRACE_SESSIONS sessions)
        {
            // With no sessions there is no buffer to free.
            if (sessions.numOfSessions == 0)
                return;

            IntPtr raw = sessions.Sessions;

            for (long i = 0, offset = raw.ToInt64(); i < sessions.numOfSessions;
                i++, offset += Marshal.SizeOf(typeof(CdfSvcLib._TRACE_SESSIONS)))
            {
                // No need to destroy recursively because all fields are basic types.
                Marshal.DestroyStructure((IntPtr)offset, typeof(CdfSvcLib._TRACE_SESSIONS));
            }
            // The block allocated by the service is freed as one CoTaskMem allocation after each
            // element is destroyed.
            Marshal.FreeCoTaskMem(sessions.Sessions);
        }

        /// <summary>
        /// set the full path of the local log file
        /// CDF will copy the session under the path LogFilePath/ServerName/*.etl
        /// </summary>
        /// <param name="serverName"></param>
        /// <param name="logPath"></param>
        internal static string GetLocalLogFilePath(string serverName, string logPath)
        {
            // Logs are grouped by server, e.g. "C:\logs\" plus "SRV1" gives "C:\logs\SRV1\";
            // logPath must already end with a separator, which BuildDataPath ensures.
            string targetPath = logPath + serverName + "\\";
            if (!Directory.Exists(targetPath))
            {
                // CreateDirectory also creates any missing parent folders.
                Directory.CreateDirectory(targetPath);
            }

            return targetPath;
        }

        /// <summary>
        /// When the log file has been copied, the trace session is in the PendingCopy state,
        /// which should be changed to the Started state.
        /// </summary>
        /// <param name="serverName"></param>
        internal bool ClearCopyPendingState(string serverName)
        {
            try
            {
                CtxTraceSession serverSession = DiagnosticCmdBase.GetServerSession(serverName);

                // The state is changed only from PendingCopy; sessions in any other state, or
                // missing sessions, are left unchanged.
                if (serverSession != null && serverSession.State == TraceSessionState.PendingCopy)
                {
                    cdfService.SetTraceSessionState(serverName, serverSession.Handle, CdfSvcLib._TRACE_SESSION_STATE.Started);
                }
            }
            catch (Exception e)
            {
                // ThrowTerminatingError throws, so the return false below is never reached; any
                // failure stops the whole pipeline.
                ThrowTerminatingError(new ErrorRecord(e, "ClearCopyPendingState", ErrorCategory.InvalidResult, null));
                return false;
            }

            return true;
        }

        /// <summary>
        /// free marshaled trace providers
        /// </summary>
        /// <param name="providers"></param>
        internal static void FreeTraceProviders(CdfSvcLib._TRACE_PROVIDERS providers)
        {
            // For getting providers, client should free the memory.
            if (providers.numOfProviders == 0) return;

            // The provider array is one block of consecutive structs; each element is at the base
            // address plus i times the struct size.
            IntPtr ptr = providers.Providers;

            for (long i = 0, offset = ptr.ToInt64(); i < providers.numOfProviders;
                i++, offset += Marshal.SizeOf(typeof(CdfSvcLib._TRACE_PROVIDER)))
            {
                // No need to destroy recursively because all fields are basic types.
                Marshal.DestroyStructure((IntPtr)offset, typeof(CdfSvcLib._TRACE_PROVIDER));
            }
            Marshal.FreeCoTaskMem(providers.Providers);
        }
        #endregion

        #region Override    
        /// <summary>
        /// BeginProcessingInternal
        /// </summary>
        protected override void BeginProcessingInternal()
        {
            // The check applies only in a 64-bit process, where the native proxy service cannot be
            // used.
            if (IntPtr.Size == 8)
            {
                if (cdfService is CdfServiceProxy)
                {
                    // Stopping here in BeginProcessing means no record is processed when the
                    // cmdlet runs in the wrong bitness.
                    ThrowTerminatingError(new ErrorRecord(new InvalidOperationException(LocalizedStrings.ErrorCmdletMustRunIn32BitMode),
                        "DiagnosticCmdBase", ErrorCategory.InvalidOperation, null));
                }
            }
        }
        #endregion

        // This is a member variable that the derived Cmdlets will share to call the native trace methods.
        internal static ICdfService cdfService = new CdfServiceProxy();
    }
}
