/*
 * Gets load-balancing policy configurations. ProcessRecordInternal turns the name or object input
 * into a list of policy names through the base class's EnumPolicies. The static
 * GetPolicyConfigurationByName then sends that list to the policy service in a single request, and
 * each returned configuration is written separately. Both parameters store into the base class's
 * shared Input query, so EnumPolicies sees whatever PowerShell bound.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the configuration settings of load-balancing policies, by policy name or as the policy
    /// objects given.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.PolicyConfiguration, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XAPolicyConfiguration))]
    [Example("C:\\PS>{0} Policy1", 1)]
    [RelatedLink(typeof(SetPolicyConfigurationCmdlet))]
    [RelatedLink(typeof(GetPolicyCmdlet))]
    public class GetPolicyConfigurationCmdlet : GetPolicyCmdletBase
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

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        [ValidateNotNull]
        public XAPolicy[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        protected override void ProcessRecordInternal()
        {
            // Names come first, and ids stand in only for policies without a name. In the base
            // class, plain names with no wildcard become stubs carrying just the name, with no
            // query, while wildcards are resolved by a service query first.
            string[] names = EnumPolicies().Select(policy => policy.PolicyName ?? policy.PolicyId).ToArray();
            WriteObject(GetPolicyConfigurationByName(names, GetService<IPolicyTasks>(), this), true);
        }

        /// <summary>
        /// Static, so other code can fetch configurations with its own service and handler. The
        /// handler is used without a null check, so it must be non-null whenever names are given.
        /// </summary>
        internal static XAPolicyConfiguration[] GetPolicyConfigurationByName(string[] names, IPolicyTasks service, IErrorHandler handler)
        {
            if (names == null || names.Length == 0)
            {
                return new XAPolicyConfiguration[0];
            }

            GetPolicyConfigurationResults results = service.GetPolicyConfiguration(new PolicyConfigurationTaskParams { ParameterSetName = ObrotroParameterSets.Name, Names = names });
            handler.CheckImaError(results.ErrorItems);
            return results.Policies;
        }
    }
}
