using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Disconnects sessions, chosen by server and session id, by application or as the session
    /// objects given.
    /// </summary>
    [Cmdlet(VerbsCommunications.Disconnect, ObrotroNouns.Session, DefaultParameterSetName = ObrotroParameterSets.ServerName, SupportsShouldProcess = true)]
    [XAOutputType(null)]
    [Example("C:\\PS>{0} -ServerName SERVER1 -SessionId 2", 1)]
    [RelatedLink(typeof(GetSessionCmdlet))]
    [RelatedLink(typeof(ConnectSessionCommand))]
    [RelatedLink(typeof(StopSessionCommand))]
    public class DisconnectSessionCommand : StopSessionBase
    {
        /// <summary>
        /// Every session of the application in the farm.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.ApplicationName, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string BrowserName
        {
            get { return Input.BrowserName; }
            set { Input.BrowserName = value; }
        }

        internal override SessionOperations SessionOperation
        {
            get { return SessionOperations.Disconnect; }
        }
    }
}
