/*
 * Declares the remove form of the inherited worker group membership command. Worker groups are
 * given by name or as objects, and the servers, server groups or OUs are the members to take out
 * of them. The group names and objects go into the base's Input query, the members to remove into
 * its Template, and Credential and PassThru into base fields. IsAddCmdlet returning false selects
 * removal in the shared base.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Removes servers, server groups or directory units from worker groups. With PassThru it
    /// writes the changed worker groups.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, ObrotroNouns.WorkerGroupServer, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAWorkerGroup))]
    [Example("C:\\PS>{0} WG-Office -ServerNames XA-SRV02", 1)]
    [RelatedLink(typeof(AddWorkerGroupServerCmdlet))]
    [RelatedLink(typeof(GetWorkerGroupServerCmdlet))]
    public class RemoveWorkerGroupServerCmdlet : SetWorkerGroupServerCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true, ParameterSetName = ObrotroParameterSets.Name)]
        [Alias("Name")]
        public string[] WorkerGroupName
        {
            // Both parameter sets fill the shared Input, which the base reads to find the worker
            // groups.
            get { return Input.Name; }
            set { Input.Name = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        [ValidateNotNull]
        public XAWorkerGroup[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        /// <summary>
        /// None of the three member lists is mandatory. Each one can also come from a piped
        /// object's property of the same name or alias. Setting any of them writes straight into
        /// Template.
        /// </summary>
        [Parameter(Position = 1, ValueFromPipelineByPropertyName = true)]
        [Alias("ServerName")]
        [ValidateNotNull]
        public string[] ServerNames
        {
            get { return Template.ServerNames; }
            set { Template.ServerNames = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateNotNull]
        public string[] ServerGroups
        {
            get { return Template.ServerGroups; }
            set { Template.ServerGroups = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateNotNull]
        public string[] OUs
        {
            get { return Template.OUs; }
            set { Template.OUs = value; }
        }

        /// <summary>
        /// The credential is passed to the base through InputCredential. With the Credential
        /// attribute, a plain user name can be given and PowerShell prompts for the password.
        /// </summary>
        [Parameter]
        [Credential]
        public PSCredential Credential
        {
            get { return InputCredential; }
            set { InputCredential = value; }
        }

        [Parameter]
        public SwitchParameter PassThru
        {
            // PassThru is forwarded to InputPassThru; the base decides whether the changed worker
            // groups are written.
            get { return InputPassThru; }
            set { InputPassThru = value; }
        }

        protected override bool IsAddCmdlet
        {
            // Returning false is the only behaviour this class sets.
            get { return false; }
        }
    }
}
