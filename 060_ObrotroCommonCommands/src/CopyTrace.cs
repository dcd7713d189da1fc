using System;
using System.Management.Automation;
using System.Linq;
using System.IO;
using Obrotro.Common.Commands.Data;

namespace Obrotro.Common.Commands
{
    /// <summary>
    /// Copy a CDF trace session cmdlet.
    /// This cmdlet copies the log file of a trace session and switches
    /// the session state from PendingCopy to Started.
    /// </summary>
    [Cmdlet(VerbsCommon.Copy, "CtxTraceLog", SupportsShouldProcess = true, DefaultParameterSetName = "ByServerName"),
    XAOutputType(typeof(CtxTraceSession))]
    public class CopyTrace : DiagnosticCmdBase
    {
        #region Public properties

        /// <summary>
        /// Name of servers which is collecting trace providers.
        /// </summary>
        [Parameter(Position = 0, ParameterSetName = "ByServerName", ValueFromPipelineByPropertyName = true)]
        public string[] ServerName { get; set; }

        /// <summary>
        /// folder path of the log file that was copied from protected zone
        /// </summary>
        [Parameter]
        public string LogFileFolderPath { get; set; }

        /// <summary>
        /// cmdlet to copy log files from the trace session.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ParameterSetName = "ByTraceSession", ValueFromPipeline = true)]
        public CtxTraceSession[] TraceSessions { get; set; }

        /// <summary>
        /// passThru flag
        /// </summary>
        [Parameter]
        public SwitchParameter PassThru { get; set; }
        #endregion

        #region Internal Method
        /// <summary>
        /// The log file is copied and then the session's PendingCopy state is cleared; the state is
        /// changed only after the copy succeeds.
        /// </summary>
        internal bool CopyLogFile(string server, string source)
        {
            try
            {
                string destPath = DiagnosticCmdBase.GetLocalLogFilePath(server, LogFileFolderPath);
                // Only the file name of the server-side path is kept, so the file lands in the
                // per-server folder under LogFileFolderPath.
                string dest = System.IO.Path.GetFullPath(destPath + System.IO.Path.GetFileName(source));
                // An existing file with the same name is overwritten, so repeated copies replace
                // the earlier log.
                File.Copy(source, dest, true);
                this.ClearCopyPendingState(server);
            }
            catch (Exception e)
            {
                // A failed copy stops the pipeline, and the remaining sessions are not copied.
                ThrowTerminatingError(new ErrorRecord(e, "CopyLogFile", ErrorCategory.InvalidResult, null));
                return false;
            }

            return true;
        }
        #endregion

        #region Override Methods
        /// <summary>
        /// Process record (public) implementation.
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            // ServerName is filled even for the ByTraceSession set, where it is not used.
            if (ServerName == null)
            {
                ServerName = new string[] { Environment.MachineName };
            }

            // A null folder falls back to the per-user default path; the result always ends with a
            // separator.
            LogFileFolderPath = BuildDataPath(LogFileFolderPath);

            // It is for traceSession pipelining CopyTrace. e.g: Get-.. | Copy-CtxTrace..
            if (this.ParameterSetName == "ByTraceSession")
            {
                foreach (CtxTraceSession session in TraceSessions)
                {
                    CopyLogFile(session.ServerName, session.LogFilePath);
                    if (PassThru)
                    {
                        session.State = TraceSessionState.Started;
                        WriteObject(session);
                    }
                }
                // The piped sessions have been handled, so the server-name loop is skipped.
                return;
            }

            // If a server has no active tracing, the problem is reported via write-error and the remaining servers are still processed.
            foreach (string name in ServerName)
            {
                CtxTraceSession serverSession = DiagnosticCmdBase.GetServerSession(name);

                if (serverSession == null)
                {
                    // A non-terminating error is used so the remaining servers are still
                    // processed.
                    this.WriteError(new ErrorRecord(new InvalidOperationException(LocalizedStrings.NoServerSession(name)), "GetServerSession", ErrorCategory.InvalidOperation, name));
                    continue;
                }
                CopyLogFile(name, serverSession.LogFilePath);
                if (PassThru)
                {
                    serverSession.State = TraceSessionState.Started;
                    WriteObject(serverSession);
                }
            }
        }
        #endregion
    }
}
