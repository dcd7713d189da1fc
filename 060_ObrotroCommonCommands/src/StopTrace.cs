/*
 * Stops trace sessions through the CDF service, either by server name or from session objects
 * piped in. By name, each server's current session is looked up, and a missing one yields a
 * non-terminating error so the remaining servers are still handled. Piped sessions are stopped
 * directly. With PassThru, each session object is marked Stopped and written out.
 */
namespace Obrotro.Common.Commands
{
    using System;
    using System.Management.Automation;
    using CdfSvcLib;
    using Obrotro.Common.Commands.Data;

    [CmdletAttribute(VerbsLifecycle.Stop, "CtxTraceSession",
        SupportsShouldProcess = true, DefaultParameterSetName = "ByServerName"),
    XAOutputType(typeof(Obrotro.Common.Commands.Data.CtxTraceSession))]
    public class StopTrace : DiagnosticCmdBase
    {
        [ParameterAttribute(Position = 0, ParameterSetName = "ByServerName", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty()]
        public string[] ServerName
        {
            get;
            set;
        }
        [ParameterAttribute(ParameterSetName = "BySession", ValueFromPipeline = true)]
        public CtxTraceSession[] TraceSessions
        {
            get;
            set;
        }

        [ParameterAttribute]
        public SwitchParameter PassThru
        {
            get;
            set;
        }

        /// <summary>
        /// Asks the service to stop the session with the rundown-pending state. The returned
        /// session info is not used, and any failure ends the whole command.
        /// </summary>
        private void StopSession(string serverName, int sessionHandle)
        {
            _TRACE_SESSION sessionInfo;
            sessionInfo = new _TRACE_SESSION();
            try
            {
                cdfService.StopTraceSession(serverName, sessionHandle, 1, _TRACE_SESSION_STATE.SESSION_STATE_RUNDOWN_PENDING, out sessionInfo);

            }
            catch (Exception e)
            {
                ThrowTerminatingError(new ErrorRecord(e, "1", ErrorCategory.ResourceUnavailable, null));
            }
        }

        protected override void ProcessRecordInternal()
        {
            if (ParameterSetName == "ByServerName")
            {
                // ValidateNotNullOrEmpty rejects only an explicitly supplied empty value, so an
                // omitted ServerName is still null here and defaults to the local machine.
                if (ServerName == null)
                {
                    ServerName = new[] { Environment.MachineName };
                }

                foreach (var server in ServerName)
                {
                    var session = GetServerSession(server);
                    if (session == null)
                    {
                        WriteError(new ErrorRecord(new InvalidOperationException(LocalizedStrings.NoServerSession(server)), "GetServerSession",
                            ErrorCategory.InvalidOperation, server));
                        continue;
                    }

                    StopSession(server, session.Handle);

                    if (PassThru.ToBool())
                    {
                        session.State = TraceSessionState.Stopped;
                        WriteObject(session);
                    }
                }
                return;
            }

            // Reached only for the BySession parameter set; the Stopped state is set locally
            // rather than read back from the service.
            foreach (CtxTraceSession session in TraceSessions)
            {
                StopSession(session.ServerName, session.Handle);

                if (PassThru.ToBool())
                {
                    session.State = TraceSessionState.Stopped;
                    WriteObject(session);
                }
            }
        }
    }
}
