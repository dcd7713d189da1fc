/*
 * Creates a policy. PolicyName and Description write straight into the Policy object inherited
 * from SetPolicyCmdletBase. IsAddCmdlet returning true tells that base class this command adds a
 * policy.
 */
using System.Management.Automation;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    [Cmdlet(VerbsCommon.New, ObrotroNouns.Policy, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAPolicy))]
    public class NewPolicyCmdlet : SetPolicyCmdletBase
    {
        public NewPolicyCmdlet()
        {
            // The constructor runs before parameter binding, so a policy created without
            // -Description carries an empty string rather than null.
            Policy.Description = "";
        }
        
        [Parameter(ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true,
            Position = 0, Mandatory = true),
            Alias("Name"), ValidateNotNullOrEmpty]
        public string PolicyName
        {
            get { return Policy.PolicyName; }
            set { Policy.PolicyName = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Description
        {
            get { return Policy.Description; }
            set { Policy.Description = value; }
        }

        protected override bool IsAddCmdlet
        {
            get { return true; }
        }
    }
}
