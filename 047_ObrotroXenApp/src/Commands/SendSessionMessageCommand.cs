/*
 * Sends a message box to user sessions, chosen either by server name and session ids or by session
 * objects. Session selection goes into the Input object of SessionCmdletBase, while the message
 * settings go into MsgInput. ProcessRecordInternal gathers the confirmed sessions through
 * EnumShouldProcessSessions and stops if there are none. Otherwise it makes one SendSessionMessage
 * call and reports the errors through CheckImaError.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    [Cmdlet(VerbsCommunications.Send, ObrotroNouns.SessionMessage, 
        SupportsShouldProcess = true, DefaultParameterSetName = ObrotroParameterSets.ServerName)]
    [XAOutputType(null)]
    public class SendSessionMessageCommand : SessionCmdletBase
    {
        /// <summary>
        /// Holds only the message settings; the session selection lives in the base class's Input.
        /// </summary>
        readonly SendSessionMessageParams MsgInput = new SendSessionMessageParams();
        
        /// <summary>
        /// These defaults are set before binding, so any parameter the user supplies overwrites
        /// them; a Timeout of -1 is what is sent when none is given.
        /// </summary>
        public SendSessionMessageCommand()
        {
            ServerName = string.Empty;
            MessageTitle = LocalizedStrings.DefaultSendMessageTitle;
            MessageBoxIcon = MessageBoxIcon.Information;
            Timeout = -1;
        }

        [Parameter(ParameterSetName = ObrotroParameterSets.ServerName,
            ValueFromPipelineByPropertyName = true)]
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
            // The chained assignment sets both Input.LocalhostOnly and the base class's ForceLocal
            // to the same value.
            set { Input.LocalhostOnly = ForceLocal = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string MessageTitle
        {
            get { return MsgInput.MessageTitle; }
            set { MsgInput.MessageTitle = value; }
        }

        [Parameter(Mandatory = true, Position = 1, ValueFromPipelineByPropertyName = true)]
        public string MessageBody
        {
            get { return MsgInput.MessageBody; }
            set { MsgInput.MessageBody = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public MessageBoxIcon MessageBoxIcon
        {
            get { return MsgInput.MessageBoxIcon; }
            set { MsgInput.MessageBoxIcon = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public int Timeout
        {
            get { return MsgInput.Timeout; }
            set { MsgInput.Timeout = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        public XASession[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        protected override void ProcessRecordInternal()
        {
            // The parameter set name travels with the message so the service knows which kind of
            // selection was used.
            MsgInput.ParameterSetName = ParameterSetName;
            ISessionTasks sessionService = GetService<ISessionTasks>();
            // ToArray completes every ShouldProcess prompt before anything is sent.
            MsgInput.Sessions = EnumShouldProcessSessions().ToArray();
            if (MsgInput.Sessions.Length == 0)
            {
                return;
            }
            
            // All selected sessions are sent in this one call, and any per-item failures come back
            // in ErrorItems.
            TaskResults results = sessionService.SendSessionMessage(MsgInput);
            CheckImaError(results.ErrorItems);
        }
    }
}
