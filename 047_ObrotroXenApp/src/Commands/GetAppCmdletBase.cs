using System.Collections.Generic;
using System.Linq;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Base class for XenApp IMA cmdlets that take a list of applications as input. It queries
    /// the applications from the query parameters in InputParams (names, folders, servers,
    /// accounts, ...) or takes the application objects given.
    /// </summary>
    public abstract class GetAppCmdletBase : ObrotroCmdletBase
    {
        #region Protected properties

        /// <summary>
        /// The query that the cmdlet parameters fill.
        /// </summary>
        protected GetAppParams InputParams
        {
            get { return this.inputParams; }
        }

        #endregion

        #region Internal methods

        internal IEnumerable<XAApplication> EnumApps(IErrorHandler handler, string parameterSet)
        {
            IAppTasks conn = this.GetService<IAppTasks>();
            this.InputParams.ParameterSetName = parameterSet;
            GetAppResults results = conn.GetApp(this.InputParams);
            handler.CheckImaError(results.ErrorItems);
            return results.Apps;
        }

        /// <summary>
        /// Yields the browser names of the applications that ShouldProcess confirms.
        /// </summary>
        internal IEnumerable<string> EnumShouldProcessApps()
        {
            foreach (XAApplication app in this.EnumApps())
            {
                if (this.ShouldProcess(app.BrowserName ?? app.DisplayName))
                {
                    this.WriteVerbose(LocalizedStrings.ProcessingAppName(app.BrowserName ?? app.DisplayName));
                    yield return app.BrowserName;
                }
            }
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Compute the application list based on the parameters given.
        /// </summary>
        protected IEnumerable<XAApplication> EnumApps()
        {
            // Objects piped in are taken as they are; exact names need no query either.
            if (this.ParameterSetName == "ByObject")
            {
                return this.InputParams.InputApp;
            }
            else if (this.ParameterSetName == "ByName" && !IsWildcard(this.InputParams.Name))
            {
                return from name in this.InputParams.Name
                       select new XAApplication { BrowserName = name };
            }
            return this.EnumApps(this, this.ParameterSetName);
        }

        /// <summary>
        /// The reports of the applications selected by the parameters.
        /// </summary>
        protected IEnumerable<XAApplicationReport> EnumAppReports()
        {
            string[] names = this.EnumApps().Select(app => app.BrowserName).ToArray();
            return GetAppReportByName(names, this.GetService<IAppTasks>(), this);
        }

        #endregion

        #region Static helpers

        internal static XAApplication[] GetAppByName(string[] name, IAppTasks conn, IErrorHandler handler)
        {
            if (name == null || name.Length == 0)
            {
                return new XAApplication[0];
            }

            GetAppParams getInput = new GetAppParams();
            getInput.ParameterSetName = "ByName";
            getInput.Name = name;
            GetAppResults getResults = conn.GetApp(getInput);
            if (handler != null)
            {
                handler.CheckImaError(getResults.ErrorItems);
            }
            return getResults.Apps;
        }

        internal static XAApplicationReport[] GetAppReportByName(string[] name, IAppTasks conn, IErrorHandler handler)
        {
            if (name == null || name.Length == 0)
            {
                return new XAApplicationReport[0];
            }

            GetAppParams getInput = new GetAppParams();
            getInput.ParameterSetName = "ByName";
            getInput.Name = name;
            GetAppReportResults getResults = conn.GetAppReport(getInput);
            if (handler != null)
            {
                handler.CheckImaError(getResults.ErrorItems);
            }
            return getResults.Apps;
        }

        #endregion

        #region Private fields

        private GetAppParams inputParams = new GetAppParams();

        #endregion
    }
}
