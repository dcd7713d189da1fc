using System.Collections.Generic;
using System.Linq;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Base class for XenApp IMA cmdlets that take a list of administrators as input, by name,
    /// folder, the current administrator or the administrator objects given.
    /// </summary>
    public abstract class GetAdministratorCmdletBase : ObrotroCmdletBase
    {
        #region Protected properties

        /// <summary>
        /// The query that the cmdlet parameters fill.
        /// </summary>
        protected GetAdministratorParams InputParams
        {
            get { return this.inputParams; }
        }

        #endregion

        #region Internal methods

        internal IEnumerable<XAAdministrator> EnumAdministrators(IErrorHandler handler, string parameterSet)
        {
            IAdministratorTasks conn = this.GetService<IAdministratorTasks>();
            this.InputParams.ParameterSetName = parameterSet;
            this.InputParams.Current = parameterSet == "ByCurrentAdmin";
            GetAdministratorResults results = conn.GetAdministrator(this.InputParams);
            handler.CheckImaError(results.ErrorItems);
            return results.Administrators;
        }

        /// <summary>
        /// Yields the names (or ids, for objects without a name) that ShouldProcess confirms.
        /// </summary>
        internal IEnumerable<string> EnumShouldProcessAdministrators()
        {
            foreach (XAAdministrator admin in this.EnumAdministrators())
            {
                string name = admin.AdministratorName ?? admin.AdministratorId;
                if (this.ShouldProcess(name))
                {
                    this.WriteVerbose(LocalizedStrings.ProcessingAdministratorName(name));
                    yield return admin.AdministratorId ?? admin.AdministratorName;
                }
            }
        }

        /// <summary>
        /// Lists the administrators of that name, or all of them, for callers outside the pipeline
        /// such as the provider.
        /// </summary>
        internal static IEnumerable<XAAdministrator> EnumAdministratorsInternal(IErrorHandler handler, string name)
        {
            GetAdministratorCmdlet cmdlet = new GetAdministratorCmdlet();
            if (name != null)
            {
                cmdlet.AdministratorName = new string[] { name };
            }
            return cmdlet.EnumAdministrators(handler, "ByName");
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Compute the administrator list based on the parameters given.
        /// </summary>
        protected IEnumerable<XAAdministrator> EnumAdministrators()
        {
            if (this.ParameterSetName == "ByObject")
            {
                return this.InputParams.InputObject;
            }
            else if (this.ParameterSetName == "ByName" && !IsWildcard(this.InputParams.Name))
            {
                return from name in this.InputParams.Name
                       select new XAAdministrator { AdministratorName = name };
            }
            return this.EnumAdministrators(this, this.ParameterSetName);
        }

        #endregion

        #region Static helpers

        internal static XAAdministrator[] GetAdministratorByName(string[] name, IAdministratorTasks conn, IErrorHandler handler)
        {
            if (name == null || name.Length == 0)
            {
                return new XAAdministrator[0];
            }

            GetAdministratorParams getInput = new GetAdministratorParams();
            getInput.ParameterSetName = "ByName";
            getInput.Name = name;
            GetAdministratorResults getResults = conn.GetAdministrator(getInput);
            if (handler != null)
            {
                handler.CheckImaError(getResults.ErrorItems);
            }
            return getResults.Administrators;
        }

        #endregion

        #region Private fields

        private GetAdministratorParams inputParams = new GetAdministratorParams();

        #endregion
    }
}
