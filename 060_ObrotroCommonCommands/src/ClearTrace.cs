/*
 * Clears the PendingCopy state of trace sessions so that they return to Started, picking the
 * sessions either by server name or from session objects passed down the pipeline. On the
 * server-name path, each server's session is looked up with GetServerSession and checked before
 * ClearCopyPendingState is called. On the session path, each object goes straight to
 * ClearCopyPendingState. With PassThru, the State of the emitted object is set to Started locally
 * and is not read back from the service.
 */
using System;
using System.Management.Automation;
using System.Diagnostics;
using Obrotro.Common.Commands.Data;

namespace Obrotro.Common.Commands
{
    /// <summary>
    /// Clear a CDF trace session cmdlet.
    /// This cmdlet switch the session state from PendingCopy to Started
    /// </summary>
    [Cmdlet(VerbsCommon.Clear, "CtxTraceSession", SupportsShouldProcess = true, DefaultParameterSetName = "ByServerName"),
    XAOutputType(typeof(CtxTraceSession))]
    public class ClearTrace : DiagnosticCmdBase
    {
        #region Public Properties
        /// <summary>
        /// Set the name of servers which is collecting trace providers.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Position = 0, ParameterSetName = "ByServerName", ValueFromPipelineByPropertyName = true)]
        public string[] ServerName { get; set; }

        /// <summary>
        /// Trace Session to clear
        /// </summary>
        [Parameter(ParameterSetName = "BySession", ValueFromPipeline = true)]
        public CtxTraceSession[] TraceSessions { get; set; }

        /// <summary>
        /// passThru flag
        /// </summary>
        [Parameter]
        public SwitchParameter PassThru { get; set; }
        #endregion

        #region Override Methods
        /// <summary>
        /// Process record
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            // DefaultParameterSetName is "ByServerName", so a call with no parameters takes this
            // branch.
            if (this.ParameterSetName == "ByServerName")
            {
                if (ServerName == null)
                {
                    // With no server given, the local machine is the only target.
                    ServerName = new string[] { Environment.MachineName };
                }

                foreach (string name in ServerName)
                {
                    CtxTraceSession serverSession = GetServerSession(name);

                    if (serverSession == null)
                    {
                        // ThrowTerminatingError stops the whole command, so servers after this one
                        // are not processed. The target object recorded is the whole ServerName
                        // array.
                        ThrowTerminatingError(new ErrorRecord(new InvalidOperationException(LocalizedStrings.NoServerSession(name)), "GetServerSession", ErrorCategory.InvalidOperation, ServerName));
                    }

                    // Only a session in PendingCopy may be cleared here; any other state ends the
                    // command.
                    if (serverSession.State != TraceSessionState.PendingCopy)
                    {
                        ThrowTerminatingError(new ErrorRecord(new InvalidOperationException(LocalizedStrings.NoServerSessionPending(name)), "GetServerSession", ErrorCategory.InvalidOperation, ServerName));
                    }
                    this.ClearCopyPendingState(name);
                    if (PassThru)
                    {
                        // This only changes the local copy, to mirror the state that
                        // ClearCopyPendingState requested from the service.
                        serverSession.State = TraceSessionState.Started;
                        WriteObject(serverSession);
                    }
                }
            }
            else
            {
                // There is no state check on this path. ClearCopyPendingState looks up the
                // server's current session again and changes it only if it is in PendingCopy.
                foreach (CtxTraceSession session in TraceSessions)
                {
                    this.ClearCopyPendingState(session.ServerName);
                    if (PassThru)
                    {
                        session.State = TraceSessionState.Started;
                        WriteObject(session);
                    }
                }
            }
        }
        #endregion
    }
}
