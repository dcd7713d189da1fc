/*
 * Asks the policy service for the single configuration that results from combining the selected
 * policies. The policies come from the base class's EnumPolicies, are reduced to ids (names where
 * no id is set) and are sent in a fresh query.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the configuration that results from applying the load-balancing policies given
    /// together, in the order of their priorities.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.ResultantPolicy, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XAPolicyConfiguration))]
    [Example("C:\\PS>{0} Policy1,Policy2", 1)]
    [RelatedLink(typeof(GetAppliedPolicyCmdlet))]
    [RelatedLink(typeof(GetPolicyConfigurationCmdlet))]
    public class GetResultantPolicyCmdlet : GetPolicyCmdletBase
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
            // A new query in the name set is built rather than reusing the base's Input. This way
            // object input and wildcard matches reach the service the same way, as a plain list of
            // identifiers.
            var parameters = new GetPolicyParams { ParameterSetName = ObrotroParameterSets.Name };
            parameters.Name = EnumPolicies().Select(policy => policy.PolicyId ?? policy.PolicyName).ToArray();
            // There is no empty-list check, so the request is made even when no policy was
            // selected.
            GetPolicyConfigurationResults results = GetService<IPolicyTasks>().GetResultantPolicy(parameters);
            CheckImaError(results.ErrorItems);
            WriteObject(results.Policies, true);
        }
    }
}
