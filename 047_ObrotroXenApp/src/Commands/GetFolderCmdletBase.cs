using System.Collections.Generic;
using System.Linq;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Base class for XenApp IMA cmdlets that take a list of folders as input, by path or as the
    /// folder objects given.
    /// </summary>
    public abstract class GetFolderCmdletBase : ObrotroCmdletBase
    {
        #region Protected properties

        /// <summary>
        /// The query that the cmdlet parameters fill.
        /// </summary>
        protected GetFolderParams InputParams
        {
            get { return this.inputParams; }
        }

        #endregion

        #region Internal methods

        internal IEnumerable<XAFolder> EnumFolders(IErrorHandler handler, string parameterSet)
        {
            IFolderTasks conn = this.GetService<IFolderTasks>();
            this.InputParams.ParameterSetName = parameterSet;
            GetFolderResults results = conn.GetFolder(this.InputParams);
            handler.CheckImaError(results.ErrorItems);
            return results.Folders;
        }

        /// <summary>
        /// The folders that ShouldProcess confirms.
        /// </summary>
        internal IEnumerable<XAFolder> EnumShouldProcessFolders()
        {
            foreach (XAFolder folder in this.EnumFolders())
            {
                if (this.ShouldProcess(folder.FolderPath))
                {
                    yield return folder;
                }
            }
        }

        /// <summary>
        /// For callers outside the pipeline such as the provider: with subfolders, the names of the
        /// folders directly in the folder at path; without, the name of that folder if it exists.
        /// Farm folder paths are separated by '/'.
        /// </summary>
        internal static IEnumerable<string> EnumFoldersInternal(IErrorHandler handler, string path, bool subfolders)
        {
            GetFolderCmdlet cmdlet = new GetFolderCmdlet();
            cmdlet.FolderPath = new string[] { path };
            return cmdlet.EnumFolders(handler, subfolders ? "ByFolderPath" : "ByName")
                         .Select(folder => folder.FolderPath.Substring(folder.FolderPath.LastIndexOf('/') + 1));
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Compute the folder list based on the parameters given.
        /// </summary>
        protected IEnumerable<XAFolder> EnumFolders()
        {
            if (this.ParameterSetName == "ByObject")
            {
                return this.InputParams.InputFolder;
            }
            return this.EnumFolders(this, this.ParameterSetName);
        }

        #endregion

        #region Static helpers

        internal static XAFolder[] GetFolderByName(string[] path, IFolderTasks conn, IErrorHandler handler)
        {
            if (path == null || path.Length == 0)
            {
                return new XAFolder[0];
            }

            GetFolderParams getInput = new GetFolderParams();
            getInput.ParameterSetName = "ByName";
            getInput.FolderPath = path;
            GetFolderResults getResults = conn.GetFolder(getInput);
            if (handler != null)
            {
                handler.CheckImaError(getResults.ErrorItems);
            }
            return getResults.Folders;
        }

        #endregion

        #region Private fields

        private GetFolderParams inputParams = new GetFolderParams();

        #endregion
    }
}
