using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Copies load-balancing policies, with their filters and configuration, into new policies
    /// whose names are made unique in the farm, and writes the copies.
    /// </summary>
    [Cmdlet(VerbsCommon.Copy, ObrotroNouns.Policy, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAPolicy))]
    [Example("C:\\PS>{0} Policy1", 1)]
    [RelatedLink(typeof(NewPolicyCmdlet))]
    [RelatedLink(typeof(GetPolicyCmdlet))]
    public class CopyPolicyCmdlet : GetPolicyCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] PolicyName
        {
            get { return Input.Name; }
            set { Input.Name = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAPolicy[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        protected override void ProcessRecordInternal()
        {
            IPolicyTasks conn = GetService<IPolicyTasks>();
            foreach (XAPolicy policy in EnumPolicies())
            {
                if (!ShouldProcess(policy.PolicyName))
                {
                    continue;
                }
                WriteVerbose(LocalizedStrings.ProcessingPolicyName(policy.PolicyName));
                // The service copies the policy named by the template and renames the template to the
                // copy's name, so the template is not the object given.
                var parameters = new PolicyTaskParams { ParameterSetName = ParameterSetName, Template = new XAPolicy { PolicyName = policy.PolicyName } };
                TaskResults results = conn.DuplicatePolicy(parameters);
                if (CheckImaError(results.ErrorItems))
                {
                    WriteObject(GetPolicyByName(results.PassthruItems, conn, this), true);
                }
            }
        }
    }
}
