/*
 * Gets the filter settings of policies. The base class's EnumPolicies resolves the bound names or
 * objects, and each policy is reduced to one identifier. The static GetPolicyFilterByName sends
 * the whole list in one policy-service call and writes every filter it returns.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the filter settings of load-balancing policies, by policy name or as the policy
    /// objects given.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.PolicyFilter, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XAPolicyFilter))]
    [Example("C:\\PS>{0} Policy1", 1)]
    [RelatedLink(typeof(SetPolicyFilterCmdlet))]
    [RelatedLink(typeof(GetPolicyCmdlet))]
    public class GetPolicyFilterCmdlet : GetPolicyCmdletBase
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
            // The id is used when the policy has one, otherwise its name. Stubs built from plain
            // names set only PolicyName, so for them the name is what goes out.
            string[] names = EnumPolicies().Select(policy => policy.PolicyId ?? policy.PolicyName).ToArray();
            WriteObject(GetPolicyFilterByName(names, GetService<IPolicyTasks>(), this), true);
        }

        /// <summary>
        /// A null or empty list returns an empty array without calling the service. Otherwise
        /// errors are passed to the handler, which is dereferenced and so must not be null.
        /// </summary>
        internal static XAPolicyFilter[] GetPolicyFilterByName(string[] names, IPolicyTasks service, IErrorHandler handler)
        {
            if (names == null || names.Length == 0)
            {
                return new XAPolicyFilter[0];
            }

            GetPolicyFilterResults results = service.GetPolicyFilter(new PolicyFilterTaskParams { ParameterSetName = ObrotroParameterSets.Name, Names = names });
            handler.CheckImaError(results.ErrorItems);
            return results.Filters;
        }
    }
}
