using System.Management.Automation;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>The "Add-XAApplicationAccount" cmdlet grants users the right to run applications on a XenApp server.</summary>
    [Cmdlet(VerbsCommon.Add, ObrotroNouns.ApplicationAccount,
            DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAApplication))]
    public class AddAppAccountCmdlet : SetAppAccountCmdletBase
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

        /// <summary>Specify the names of users that will be authorized to run this application. The names can be in the form of, "username", "domainName\username" or email address.</summary>
        [ValidateNotNull]
        [Alias("AccountDisplayName")]
        [Parameter(Position=1, Mandatory = true, ValueFromPipelineByPropertyName = true)]
        public string[] Accounts
        {
            // Each read converts the stored accounts back into strings, so the getter returns a
            // new array, not the one that was assigned.
            get { return DataConverter.GetInputStringsFromXAAccounts(InputParams.Account); }
            // Conversion happens at binding, so the base class receives account objects in
            // InputParams.Account rather than raw strings.
            set { InputParams.Account = DataConverter.GetXAAccountsFromInputStrings(value); }
        }

        /// <summary>
        /// Specifies that the "user account check" will be skipped.
        /// If "Allow all users except those listed" access control option in "Limits" subsection of "XenApp Advanced Configuration" MMC console is selected, and the user account has no access right to this application,
        /// the task will fail unless the switch is set.
        /// </summary>
        [Alias("SkipLogOnCheck")]
        [Parameter]
        public SwitchParameter Force
        {
            // The switch is stored in InputForce, which the base sends as the request's Force
            // value.
            get   { return (SwitchParameter)InputForce; }
            set { InputForce = (bool)value; }
        }


        /// <summary>Specifies whether this cmdlet is Add cmdlet or Remove cmdlet</summary>
        protected override bool IsAddCmdlet
        {
            // Returning true selects AddAppAccount and makes the updated applications always go
            // down the pipeline.
            get { return true; }
        }
    }
}
