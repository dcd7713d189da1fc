using System.Collections.Generic;
using System.Linq;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Base class for XenApp IMA cmdlets that take a list of load-balancing policies as input, by
    /// name or as the policy objects given.
    /// </summary>
    public abstract class GetPolicyCmdletBase : ObrotroCmdletBase
    {
        #region Protected properties

        /// <summary>
        /// The query that the cmdlet parameters fill.
        /// </summary>
        protected GetPolicyParams Input
        {
            get { return this.input; }
        }

        #endregion

        #region Internal methods

        internal IEnumerable<XAPolicy> EnumPolicies(IErrorHandler handler, string parameterSet)
        {
            IPolicyTasks conn = this.GetService<IPolicyTasks>();
            this.Input.ParameterSetName = parameterSet;
            GetPolicyResults results = conn.GetPolicy(this.Input);
            handler.CheckImaError(results.ErrorItems);
            return results.Policies;
        }

        /// <summary>
        /// Yields the names (or ids, for objects without a name) of the policies that ShouldProcess
        /// confirms: the service names the policies it reads back after the names it was given.
        /// </summary>
        internal IEnumerable<string> EnumShouldProcessPolicies()
        {
            foreach (XAPolicy policy in this.EnumPolicies())
            {
                string name = policy.PolicyName ?? policy.PolicyId;
                if (this.ShouldProcess(name))
                {
                    this.WriteVerbose(LocalizedStrings.ProcessingPolicyName(name));
                    yield return policy.PolicyName ?? policy.PolicyId;
                }
            }
        }

        /// <summary>
        /// Lists the policies of that name, or all of them, for callers outside the pipeline such
        /// as the provider.
        /// </summary>
        internal static IEnumerable<XAPolicy> EnumPoliciesInternal(IErrorHandler handler, string name)
        {
            GetPolicyCmdlet cmdlet = new GetPolicyCmdlet();
            if (name != null)
            {
                cmdlet.PolicyName = new string[] { name };
            }
            return cmdlet.EnumPolicies(handler, "ByName");
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Compute the policy list based on the parameters given.
        /// </summary>
        protected IEnumerable<XAPolicy> EnumPolicies()
        {
            if (this.ParameterSetName == "ByObject")
            {
                return this.Input.InputObject;
            }
            else if (this.ParameterSetName == "ByName" && !IsWildcard(this.Input.Name))
            {
                return from name in this.Input.Name
                       select new XAPolicy { PolicyName = name };
            }
            return this.EnumPolicies(this, this.ParameterSetName);
        }

        #endregion

        #region Static helpers

        internal static XAPolicy[] GetPolicyByName(string[] name, IPolicyTasks conn, IErrorHandler handler)
        {
            if (name == null || name.Length == 0)
            {
                return new XAPolicy[0];
            }

            GetPolicyParams getInput = new GetPolicyParams();
            getInput.ParameterSetName = "ByName";
            getInput.Name = name;
            GetPolicyResults getResults = conn.GetPolicy(getInput);
            if (handler != null)
            {
                handler.CheckImaError(getResults.ErrorItems);
            }
            return getResults.Policies;
        }

        #endregion

        #region Private fields

        private GetPolicyParams input = new GetPolicyParams();

        #endregion
    }
}
