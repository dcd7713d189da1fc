/*
 * Works out which worker groups a cmdlet acts on and turns them into ids or names once each group
 * is confirmed through ShouldProcess. Objects passed in directly and literal names are used
 * without a service call. Wildcard names and any other parameter set go through the worker group
 * service, and the service's errors are passed to an error handler. Those queries reuse a single
 * parameter object held by the cmdlet.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Core;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Base class for XenApp IMA cmdlet that can take a list of worker groups as input.
    /// It queries the worker groups based on the query parameter specified,
    /// including the Name and InputObject.
    /// </summary>
    public abstract class GetWorkerGroupCmdletBase : ObrotroCmdletBase
    {
        #region Protected properties

        /// <summary>
        /// The input to the task.
        /// </summary>
        protected GetWorkerGroupParams Input
        {
            get
            {
                // The same parameter object is returned on every call, so values written to it,
                // such as ParameterSetName, stay set for this cmdlet instance.
                return this.input;
            }
        }

        #endregion

        #region Internal methods

        internal IEnumerable<XAWorkerGroup> EnumWorkerGroups(IErrorHandler handler, string parameterSet)
        {
            IWorkerGroupTasks conn = this.GetService<IWorkerGroupTasks>();
            // This overwrites whatever parameter set was stored on the shared Input before the
            // query.
            this.Input.ParameterSetName = parameterSet;
            GetWorkerGroupResults results = conn.GetWorkerGroup(this.Input);
            handler.CheckImaError(results.ErrorItems);
            return results.WorkerGroups;
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Compute the worker group list based on specified parameters.
        /// </summary>
        /// <returns>The list of worker groups to proceed.</returns>
        protected IEnumerable<XAWorkerGroup> EnumWorkerGroups()
        {
            // Objects passed in directly are returned unchanged, so neither the service nor the
            // error handler is involved.
            if (this.ParameterSetName == "ByObject")
            {
                return this.Input.InputObject;
            }
            else if (this.ParameterSetName == "ByName" && !ObrotroCmdletBase.IsWildcard(this.Input.Name))
            {
                // Literal names become stub groups that carry only WorkerGroupName. For example,
                // names a and b give two groups with no WorkerGroupId, so later code falls back to
                // the name.
                return from name in this.Input.Name
                       select new XAWorkerGroup { WorkerGroupName = name };
            }
            // Wildcard names and every other parameter set are resolved by the service, with this
            // cmdlet acting as the error handler.
            return this.EnumWorkerGroups(this, this.ParameterSetName);
        }

        internal IEnumerable<string>
        EnumShouldProcessWorkerGroups()
        {
            // The iterator is lazy, so ShouldProcess is asked for each group only when the caller
            // enumerates it.
            foreach (var wg in this.EnumWorkerGroups())
            {
                // The prompt shows the name first, but the yielded key prefers the id and falls
                // back to the name for stubs built from literal names.
                if (this.ShouldProcess(wg.WorkerGroupName ?? wg.WorkerGroupId))
                {
                    yield return wg.WorkerGroupId ?? wg.WorkerGroupName;
                }
            }
        }

        #endregion

        #region Private methods

        internal static XAWorkerGroup[] GetWorkerGroupByName(
            string[] name,
            IWorkerGroupTasks conn,
            IErrorHandler handler)
        {
            // Null or empty input gives an empty array and skips the service call.
            if (name == null || name.Length == 0)
            {
                return new XAWorkerGroup[0];
            }

            // A fresh parameter object leaves the cmdlet's shared Input untouched.
            GetWorkerGroupParams getInput = new GetWorkerGroupParams();
            getInput.ParameterSetName = "ByName";
            getInput.Name = name;
            GetWorkerGroupResults getResults = conn.GetWorkerGroup(getInput);
            // When the handler is null, errors reported by the service are not checked.
            if (handler != null)
            {
                handler.CheckImaError(getResults.ErrorItems);
            }

            return getResults.WorkerGroups;
        }
        #endregion

        #region Private fields

        private GetWorkerGroupParams input = new GetWorkerGroupParams();

        #endregion
    }
}
