using System.Collections.Generic;
using System.Linq;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Base class for XenApp IMA cmdlets that take a list of load evaluators as input, by name,
    /// server, application or as the load evaluator objects given.
    /// </summary>
    public abstract class GetLoadEvaluatorCmdletBase : ObrotroCmdletBase
    {
        #region Protected properties

        /// <summary>
        /// The query that the cmdlet parameters fill.
        /// </summary>
        protected GetLoadEvaluatorParams Input
        {
            get { return this.input; }
        }

        #endregion

        #region Internal methods

        internal IEnumerable<XALoadEvaluator> EnumLoadEvaluators(IErrorHandler handler, string parameterSet)
        {
            ILoadEvaluatorTasks conn = this.GetService<ILoadEvaluatorTasks>();
            this.Input.ParameterSetName = parameterSet;
            GetLoadEvaluatorResults results = conn.GetLoadEvaluator(this.Input);
            handler.CheckImaError(results.ErrorItems);
            return results.LoadEvaluators;
        }

        /// <summary>
        /// Lists the load evaluators of that name, or all of them, for callers outside the
        /// pipeline such as the provider.
        /// </summary>
        internal static IEnumerable<XALoadEvaluator> EnumLoadEvaluatorsInternal(IErrorHandler handler, string name)
        {
            GetLoadEvaluatorCmdlet cmdlet = new GetLoadEvaluatorCmdlet();
            if (name != null)
            {
                cmdlet.LoadEvaluatorName = new string[] { name };
            }
            return cmdlet.EnumLoadEvaluators(handler, "ByName");
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Compute the load evaluator list based on the parameters given.
        /// </summary>
        protected IEnumerable<XALoadEvaluator> EnumLoadEvaluators()
        {
            if (this.ParameterSetName == "ByObject")
            {
                return this.Input.InputObject;
            }
            else if (this.ParameterSetName == "ByName" && !IsWildcard(this.Input.Name))
            {
                return from name in this.Input.Name
                       select new XALoadEvaluator { LoadEvaluatorName = name };
            }
            return this.EnumLoadEvaluators(this, this.ParameterSetName);
        }

        #endregion

        #region Static helpers

        internal static XALoadEvaluator[] GetLoadEvaluatorByName(string[] name, ILoadEvaluatorTasks conn, IErrorHandler handler)
        {
            if (name == null || name.Length == 0)
            {
                return new XALoadEvaluator[0];
            }

            GetLoadEvaluatorParams getInput = new GetLoadEvaluatorParams();
            getInput.ParameterSetName = "ByName";
            getInput.Name = name;
            GetLoadEvaluatorResults getResults = conn.GetLoadEvaluator(getInput);
            if (handler != null)
            {
                handler.CheckImaError(getResults.ErrorItems);
            }
            return getResults.LoadEvaluators;
        }

        #endregion

        #region Private fields

        private GetLoadEvaluatorParams input = new GetLoadEvaluatorParams();

        #endregion
    }
}
