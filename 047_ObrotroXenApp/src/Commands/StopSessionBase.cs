/*
 * Ends a batch of selected sessions per pipeline record. The properties pass parameter values
 * straight into the shared Input. ProcessRecordInternal gathers the sessions the user confirms and
 * sends them to the session service in one call, and the subclass's SessionOperation picks
 * disconnect or log off.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Base for the commands that end sessions: SessionOperation says whether the selected
    /// sessions are disconnected or logged off.
    /// </summary>
    public abstract class StopSessionBase : SessionCmdletBase
    {
        /// <summary>
        /// Only Disconnect routes to DisconnectSession; every other value goes to StopSession.
        /// </summary>
        internal abstract override SessionOperations SessionOperation { get; }

        [Parameter(ParameterSetName = ObrotroParameterSets.ServerName, ValueFromPipelineByPropertyName = true)]
        public string ServerName
        {
            get { return Input.ServerName; }
            set { Input.ServerName = value; }
        }

        [Parameter(ParameterSetName = ObrotroParameterSets.ServerName, Mandatory = true, Position = 0,
            ValueFromPipelineByPropertyName = true)]
        public int[] SessionId
        {
            get { return Input.SessionId; }
            set { Input.SessionId = value; }
        }

        [Parameter(ParameterSetName = ObrotroParameterSets.ServerName)]
        public SwitchParameter LocalhostOnly
        {
            get { return Input.LocalhostOnly; }
            // The switch is written to both Input and ForceLocal in one assignment, so the two
            // hold the same value after binding.
            set { Input.LocalhostOnly = ForceLocal = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        public XASession[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        protected override void ProcessRecordInternal()
        {
            ISessionTasks sessionService = GetService<ISessionTasks>();
            SessionTaskParams taskParams = new SessionTaskParams();
            taskParams.ParameterSetName = ParameterSetName;
            // ToArray runs the confirmations before the service is contacted; when all are
            // declined or none match, the method returns without a call.
            taskParams.Sessions = EnumShouldProcessSessions().ToArray();
            if (taskParams.Sessions.Length == 0)
            {
                return;
            }

            TaskResults results = SessionOperation == SessionOperations.Disconnect
                ? sessionService.DisconnectSession(taskParams)
                : sessionService.StopSession(taskParams);
            CheckImaError(results.ErrorItems);
        }
    }
}
