using System;
using System.Management.Automation;
using Obrotro.Common.Commands.Data;

namespace Obrotro.Common.Commands
{
    /// <summary>
    /// Cmdlet for getting trace session for a specific server
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "CtxTraceSession", SupportsShouldProcess = true, DefaultParameterSetName = "ByServerName"),
    XAOutputType(typeof(CtxTraceSession))]
    public class GetTrace : DiagnosticCmdBase
    {
        #region Public Properties

        /// <summary>
        /// Name of servers which is collecting trace providers.
        /// </summary>
        [Parameter(Position = 0, ValueFromPipeline = true, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByServerName")]
        public string[] ServerName { get; set; }

        #endregion

        #region Override Methods
        /// <summary>
        /// Implement Process Record in BaseCmdlet
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            // With no server given, the local machine is queried.
            if (ServerName == null)
            {
                ServerName = new string[] { Environment.MachineName };
            }

            foreach (string name in ServerName)
            {
                CtxTraceSession serverSession = GetServerSession(name);

                // Servers without a session are skipped without any error.
                if (serverSession != null)
                {
                    WriteObject(serverSession);
                }
            }
        }

        #endregion
    }

}
