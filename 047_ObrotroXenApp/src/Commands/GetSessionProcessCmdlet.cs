/*
 * Lists the processes of sessions. Every parameter writes into one query object, which
 * ProcessRecordInternal stamps with the chosen parameter set and sends in a single call to the
 * session service, writing each returned process. The narrowing by server, session and process id
 * is left to the service; the cmdlet only collects the values.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the processes of the sessions of a server (optionally of one session or only the
    /// process ids given) or of the session objects given.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.SessionProcess, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XASessionProcess))]
    [Example("C:\\PS>{0} SERVER1 -SessionId 2", 1)]
    [RelatedLink(typeof(StopSessionProcessCmdlet))]
    [RelatedLink(typeof(GetSessionCmdlet))]
    public class GetSessionProcessCmdlet : ObrotroCmdletBase
    {
        private GetSessionProcessParams input = new GetSessionProcessParams();

        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string ServerName
        {
            get { return input.ServerName; }
            set { input.ServerName = value; }
        }

        /// <summary>
        /// Nullable, so that leaving it out (null) can be told apart from session 0.
        /// </summary>
        [Parameter(ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        public int? SessionId
        {
            get { return input.SessionId; }
            set { input.SessionId = value; }
        }

        /// <summary>
        /// ValidateNotNullOrEmpty rejects an empty array, so a given process id list always has at
        /// least one entry.
        /// </summary>
        [Parameter(ParameterSetName = ObrotroParameterSets.Name)]
        [ValidateNotNullOrEmpty]
        public int[] ProcessId
        {
            get { return input.ProcessId; }
            set { input.ProcessId = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XASession[] InputObject
        {
            get { return input.InputObject; }
            set { input.InputObject = value; }
        }

        protected override void ProcessRecordInternal()
        {
            // Must be set before the call, since the same query object carries both the name
            // fields and the object fields.
            input.ParameterSetName = ParameterSetName;
            GetSessionProcessResults results = GetService<ISessionTasks>().GetSessionProcess(input);
            CheckImaError(results.ErrorItems);
            WriteObject(results.Processes, true);
        }
    }
}
