using System.Collections.Generic;
using System.Linq;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Base class for XenApp IMA cmdlets that take a list of servers as input. It queries the
    /// servers from the query parameters in InputParams (names, applications, folders, zones,
    /// ...) or takes the server objects given.
    /// </summary>
    public abstract class GetServerCmdletBase : ObrotroCmdletBase
    {
        #region Protected properties

        /// <summary>
        /// The query that the cmdlet parameters fill.
        /// </summary>
        protected GetServerParams InputParams
        {
            get { return this.inputParams; }
        }

        #endregion

        #region Internal methods

        internal IEnumerable<XAServer> EnumServers(IErrorHandler handler, string parameterSet)
        {
            IServerTasks conn = this.GetService<IServerTasks>();
            this.InputParams.ParameterSetName = parameterSet;
            GetServerResults results = conn.GetServer(this.InputParams);
            handler.CheckImaError(results.ErrorItems);
            return results.Servers;
        }

        /// <summary>
        /// The servers that ShouldProcess confirms.
        /// </summary>
        internal IEnumerable<XAServer> EnumShouldProcessServers()
        {
            foreach (XAServer server in this.EnumServers())
            {
                if (this.ShouldProcess(server.ServerName))
                {
                    this.WriteVerbose(LocalizedStrings.ProcessingServerName(server.ServerName));
                    yield return server;
                }
            }
        }

        /// <summary>
        /// Lists the servers of a folder (path) or the server of that name, for callers outside
        /// the pipeline such as the provider. Results are reported through the handler.
        /// </summary>
        internal static IEnumerable<XAServer> EnumServersInternal(IErrorHandler handler, string path, string name)
        {
            GetServerCmdlet cmdlet = new GetServerCmdlet();
            if (path != null)
            {
                cmdlet.FolderPath = new string[] { path };
            }
            if (name != null)
            {
                cmdlet.ServerName = new string[] { name };
            }
            return cmdlet.EnumServers(handler, name == null ? "ByFolderPath" : "ByName");
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Compute the server list based on the parameters given.
        /// </summary>
        protected IEnumerable<XAServer> EnumServers()
        {
            if (this.ParameterSetName == "ByObject")
            {
                return this.InputParams.InputServer;
            }
            else if (this.ParameterSetName == "ByName" && !IsWildcard(this.InputParams.Name))
            {
                return from name in this.InputParams.Name
                       select new XAServer { ServerName = name };
            }
            return this.EnumServers(this, this.ParameterSetName);
        }

        #endregion

        #region Static helpers

        internal static XAServer[] GetServersByName(string[] name, bool commonDataOnly, IServerTasks conn, IErrorHandler handler)
        {
            if (name == null || name.Length == 0)
            {
                return new XAServer[0];
            }

            GetServerParams getInput = new GetServerParams();
            getInput.ParameterSetName = "ByName";
            getInput.Name = name;
            getInput.CommonDataOnly = commonDataOnly;
            GetServerResults getResults = conn.GetServer(getInput);
            if (handler != null)
            {
                handler.CheckImaError(getResults.ErrorItems);
            }
            return getResults.Servers;
        }

        #endregion

        #region Private fields

        private GetServerParams inputParams = new GetServerParams();

        #endregion
    }
}
