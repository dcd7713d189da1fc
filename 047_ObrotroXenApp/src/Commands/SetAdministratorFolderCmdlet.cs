/*
 * Sets folder privileges on administrators by building one AdministratorFolder per given path on
 * the inherited Administrator template, all sharing one privilege array. FolderPath and
 * FolderPrivileges can bind in either order, so each setter keeps what the other one already
 * stored. Names, objects and PassThru are only stored in inherited state.
 */
using System.Linq;
using System.Management.Automation;

namespace Obrotro.XenApp.Commands
{
    [XAOutputTypeAttribute(typeof(XAAdministrator))]
    [Cmdlet(VerbsCommon.Set, "XAAdministratorFolder", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    public class SetAdministratorFolderCmdlet : CommonAdministratorCmdletBase
    {
        #region Parameters
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty()]
        [Alias("Name", "DisplayName", "AccountDisplayName")]
        public string[] AdministratorName
        {
            get { return InputParams.Name; }
            set { InputParams.Name = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        [ValidateNotNull()]
        public XAAdministrator[] InputObject
        {
            get { return InputParams.InputObject; }
            set { InputParams.InputObject = value; }
        }

        [Parameter(Mandatory = true, Position = 1, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty()]
        public string[] FolderPath
        {
            get { return GetFolders(); }
            set { SetFolders(value); }
        }

        [Parameter(Mandatory = true, Position = 2, ValueFromPipelineByPropertyName = true)]
        public FolderPrivilege[] FolderPrivileges
        {
            get { return GetFolderPrivileges(); }
            set { SetFolderPrivileges(value); }
        }

        [Parameter]
        public SwitchParameter PassThru
        {
            get { return InputPassThru; }
            set { InputPassThru = value; }
        }
        #endregion

        #region Private helper methods
        private string[] GetFolders()
        {
            if (Administrator.FolderPrivileges == null)
                return null;
            return Administrator.FolderPrivileges.Select(p => p.FolderPath).ToArray();
        }

        /// <summary>
        /// If privileges were bound first, they sit in element 0 and are copied to each new folder.
        /// For example, paths A and B bound after privileges P give two folders that both hold P.
        /// </summary>
        private void SetFolders(string[] folders)
        {
            if (folders == null)
                return;

            FolderPrivilege[] privs = null;
            if (Administrator.FolderPrivileges != null)
                privs = Administrator.FolderPrivileges[0].FolderPrivileges;
            Administrator.FolderPrivileges = folders.Select(f => new AdministratorFolder { FolderPath = f, FolderPrivileges = privs }).ToArray();
        }

        private FolderPrivilege[] GetFolderPrivileges()
        {
            if (Administrator.FolderPrivileges == null)
                return null;
            // After either setter runs, every folder holds the same array, so element 0 stands for
            // all of them.
            return Administrator.FolderPrivileges[0].FolderPrivileges;
        }

        private void SetFolderPrivileges(FolderPrivilege[] privs)
        {
            // When privileges bind before paths, a placeholder folder with no path holds them
            // until SetFolders replaces the list.
            if (Administrator.FolderPrivileges == null)
                Administrator.FolderPrivileges = new AdministratorFolder[] { new AdministratorFolder() };
            // Overwrites the privileges on every folder, so a later bind replaces earlier
            // privileges for all paths.
            foreach (var p in Administrator.FolderPrivileges)
            {
                p.FolderPrivileges = privs;
            }
        }
        #endregion
    }
}
