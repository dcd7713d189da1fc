/*
 * Builds one ConnectSessionParams from the parameters, filling in defaults from the local machine
 * and the current process, and then asks ISessionTasks to connect the sessions. Each input record
 * first passes ShouldProcess. Errors are reported through CheckImaError, and the command writes no
 * output object.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Connects a session of a server to another session of the same user, by default the session
    /// this command runs in on the local server.
    /// </summary>
    [Cmdlet(VerbsCommunications.Connect, ObrotroNouns.Session, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(null)]
    [Example("C:\\PS>{0} -TargetSessionId 3 -ClientName CLIENT1 -Credential (Get-Credential)", 1)]
    [RelatedLink(typeof(DisconnectSessionCommand))]
    [RelatedLink(typeof(GetSessionCmdlet))]
    public class ConnectSessionCommand : ObrotroCmdletBase
    {
        [Parameter(ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string ServerName { get; set; }

        [Parameter(ParameterSetName = ObrotroParameterSets.Name)]
        public int? SourceSessionId { get; set; }

        /// <summary>
        /// The type is nullable, but the parameter is mandatory in the only parameter set, so
        /// binding always supplies a value.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [Alias("SessionId")]
        public int? TargetSessionId { get; set; }

        [Parameter(Mandatory = true, Position = 1, ParameterSetName = ObrotroParameterSets.Name)]
        [ValidateNotNullOrEmpty]
        public string ClientName { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Name)]
        [Credential]
        public PSCredential Credential { get; set; }

        /// <summary>
        /// Waits until the session disconnects before the command ends.
        /// </summary>
        [Parameter(ParameterSetName = ObrotroParameterSets.Name)]
        public SwitchParameter Wait { get; set; }

        protected override void ProcessRecordInternal()
        {
            // Defaults come from this process. For example, running in session 2 on SERVER1 with
            // -TargetSessionId 3 and no ServerName or SourceSessionId gives server SERVER1, source
            // 2 and target 3.
            ConnectSessionParams parameters = new ConnectSessionParams
            {
                ParameterSetName = ParameterSetName,
                ServerName = ServerName ?? Environment.MachineName,
                SourceSessionId = SourceSessionId ?? Process.GetCurrentProcess().SessionId,
                TargetSessionId = TargetSessionId,
                ClientName = ClientName,
                Credential = DataConverter.ToObrotroCredential(Credential),
                Wait = Wait,
            };
            // The message uses parameters.ServerName, so it shows the machine name once that
            // default has been applied, for example "3 (SERVER1, CLIENT1)".
            if (!ShouldProcess(string.Format(CultureInfo.CurrentCulture, "{0} ({1}, {2})", TargetSessionId, parameters.ServerName, ClientName)))
            {
                return;
            }
            TaskResults results = GetService<ISessionTasks>().ConnectSession(parameters);
            // The return value is not used; any error items are reported by CheckImaError, and
            // success writes nothing.
            CheckImaError(results.ErrorItems);
        }
    }
}
