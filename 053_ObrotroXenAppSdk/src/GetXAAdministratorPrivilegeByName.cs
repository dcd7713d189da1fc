namespace Obrotro.XenApp.Sdk
{
    using System.Collections.Generic;
    using System.Management.Automation.Runspaces;
    using System.Management.Automation;
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;

    /// <summary>
    /// Gets an admin privilege for the specified administrators
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAAdministratorPrivilegeByName : CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.FarmPrivilege>
    {
        private string[] _AdministratorName;
        private bool _AdministratorName_set;
        private string[] _FolderPath;
        private bool _FolderPath_set;
        public GetXAAdministratorPrivilegeByName(string[] AdministratorName)
        {
            this.AdministratorName = AdministratorName;
        }
        /// <summary>
        /// Specify the names of one or more existing administrators. Wildcards are not supported. Format the accounts as: Domain\User.
        /// </summary>
        public string[] AdministratorName
        {
            get
            {
                return this._AdministratorName;
            }
            set
            {
                this._AdministratorName_set = true;
                this._AdministratorName = value;
            }
        }

        /// <summary>
        /// Default value : Root folder
        /// Specify an existing folder by using the path format: FolderName1\FolderName2\...FolderNameN. If not specified, matching objects in the Root folder are returned. Wildcard characters are not supported.
        /// To view the administrator folder tree, run Get-XAAdministratorFolder.  To view the folder path for each object, run the cmdlet appropriate for the object type as follows: Get-XAFolder, Get-XAApplication, Get-XAServer, Get-XAWorkerGroup.
        /// </summary>
        public string[] FolderPath
        {
            get
            {
                return this._FolderPath;
            }
            set
            {
                this._FolderPath_set = true;
                this._FolderPath = value;
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                Command command = new Command("Get-XAAdministratorPrivilege");
                if (this._AdministratorName_set)
                {
                    command.Parameters.Add("AdministratorName", AdministratorName);
                }
                if (this._FolderPath_set)
                {
                    command.Parameters.Add("FolderPath", FolderPath);
                }
                AddCommonParameters(command);
                return command;
            }
        }
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public System.Collections.Generic.IEnumerable<Obrotro.XenApp.Commands.FarmPrivilege> ParseResult(System.Collections.Generic.IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (var psObject in results)
                {
					Obrotro.XenApp.Commands.FarmPrivilege result = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.FarmPrivilege>(psObject);
                    yield return result;
				}
            }
        }
    }
}
