using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>The "Remove-XAApplicationAccount" cmdlet removes accounts from the users allowed to run applications.</summary>
    [Cmdlet(VerbsCommon.Remove, ObrotroNouns.ApplicationAccount,
            DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAApplication))]
    [Example("C:\\PS>{0} Notepad OBROTRO\\alice", 1)]
    [RelatedLink(typeof(AddAppAccountCmdlet))]
    [RelatedLink(typeof(GetAppCmdlet))]
    public class RemoveAppAccountCmdlet : SetAppAccountCmdletBase
    {
        /// <summary>Name of the specified application</summary>
        [Alias("Name")]
        [Parameter(Position = 0, Mandatory = true, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        public string[] BrowserName
        {
            get { return InputParams.Name; }
            set { InputParams.Name = value; }
        }

        /// <summary>Application object to be applied to</summary>
        [ValidateNotNull]
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        public XAApplication[] InputObject
        {
            get { return InputParams.InputApp; }
            set { InputParams.InputApp = value; }
        }

        /// <summary>Specify the names of users that will no longer be authorized to run this application, in the same forms as Add-XAApplicationAccount takes.</summary>
        [ValidateNotNull]
        [Alias("AccountDisplayName")]
        [Parameter(Position = 1, Mandatory = true, ValueFromPipelineByPropertyName = true)]
        public string[] Accounts
        {
            get { return DataConverter.GetInputStringsFromXAAccounts(InputParams.Account); }
            set { InputParams.Account = DataConverter.GetXAAccountsFromInputStrings(value); }
        }

        /// <summary>Writes the applications that were changed.</summary>
        [Parameter]
        public SwitchParameter PassThru
        {
            get { return InputPassThru; }
            set { InputPassThru = value; }
        }

        /// <summary>Specifies whether this cmdlet is Add cmdlet or Remove cmdlet</summary>
        protected override bool IsAddCmdlet
        {
            get { return false; }
        }
    }
}
