/*
 * Lists sessions by binding each parameter into the base class's shared Input query. It then hands
 * the current parameter set name to the base class's EnumSessions, whose results are written one
 * by one. Which filter applies depends on the set PowerShell picked: server (the default),
 * application, account, farm or session objects.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the sessions of a server (all user sessions of the farm when no server is named), of
    /// an application, of accounts, or of the whole farm including listeners.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.Session, DefaultParameterSetName = ObrotroParameterSets.ServerName)]
    [XAOutputType(typeof(XASession))]
    [Example("C:\\PS>{0} -ServerName SERVER1", 1)]
    [RelatedLink(typeof(StopSessionCommand))]
    [RelatedLink(typeof(SendSessionMessageCommand))]
    public class GetSessionCmdlet : SessionCmdletBase
    {
        [Parameter(Position = 0, ParameterSetName = ObrotroParameterSets.ServerName, ValueFromPipelineByPropertyName = true)]
        public string ServerName
        {
            get { return Input.ServerName; }
            set { Input.ServerName = value; }
        }

        /// <summary>
        /// Two Parameter attributes put SessionId in both the server set and the application set,
        /// so it can narrow either kind of query.
        /// </summary>
        [Parameter(ParameterSetName = ObrotroParameterSets.ServerName, ValueFromPipelineByPropertyName = true)]
        [Parameter(ParameterSetName = ObrotroParameterSets.ApplicationName, ValueFromPipelineByPropertyName = true)]
        public int[] SessionId
        {
            get { return Input.SessionId; }
            set { Input.SessionId = value; }
        }

        [Parameter(ParameterSetName = ObrotroParameterSets.ServerName)]
        public SwitchParameter LocalhostOnly
        {
            get { return Input.LocalhostOnly; }
            // Also assigns ForceLocal the same value, so the switch is recorded in two places.
            set { Input.LocalhostOnly = ForceLocal = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.ApplicationName, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string BrowserName
        {
            get { return Input.BrowserName; }
            set { Input.BrowserName = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Account, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [Alias("Account")]
        public string[] AccountDisplayName
        {
            // Accounts are held as XA account objects. The getter converts them back to strings,
            // and the setter converts the given strings through DataConverter.
            get { return DataConverter.GetInputStringsFromXAAccounts(Input.Account); }
            set { Input.Account = DataConverter.GetXAAccountsFromInputStrings(value); }
        }

        /// <summary>
        /// Every session of the farm, listeners and idle sessions included.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "ByFarm")]
        public SwitchParameter Farm { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XASession[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        /// <summary>
        /// With Full, sessions come with their detailed data.
        /// </summary>
        [Parameter]
        public SwitchParameter Full
        {
            // Full maps onto a data level: setting it gives 2 and clearing it gives 1. The getter
            // reports true for any level above 1.
            get { return Input.DataLevel > 1; }
            set { Input.DataLevel = value ? 2 : 1; }
        }

        protected override void ProcessRecordInternal()
        {
            // The set name alone tells EnumSessions which query to run. This is how the Farm
            // switch takes effect, since its value is not copied into Input.
            WriteObject(EnumSessions(this, ParameterSetName), true);
        }
    }
}
