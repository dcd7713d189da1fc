#pragma warning disable 1591

namespace Obrotro.XenApp.Sdk
{
    /// <summary>
    /// Provides Parameters For The New-XAFolder Commands
    /// </summary> 
    [System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class NewXAFolderByName : Obrotro.Management.Automation.ShouldProcessCommandGeneratorBase
        , Obrotro.Management.Automation.ICommandGenerator<string>
    {
        public NewXAFolderByName(string FolderPath)
        {
            this.FolderPath = FolderPath;
        }
        /// <summary>
        /// Path to the parent folder and the name of the new folder. This is an absolute path including the folder name. The parent folder of the path must exist.
        /// </summary> 
        public string FolderPath
        {
            get { return _FolderPath; }
            set
            {
                _FolderPath_set = true;
                _FolderPath = value;
            }
        }
        private string _FolderPath;

        private bool _FolderPath_set;
        /// <summary>
        /// When this flag is omitted, the cmdlet results in a folder that has full privileges by default.
        /// </summary> 
        public System.Nullable<bool> CopyPrivilegesFromParent
        {
            get { return _CopyPrivilegesFromParent; }
            set
            {
                _CopyPrivilegesFromParent_set = true;
                _CopyPrivilegesFromParent = value;
            }
        }
        private System.Nullable<bool> _CopyPrivilegesFromParent;

        private bool _CopyPrivilegesFromParent_set;
        /// <summary>
        /// Cmdlet Command
        /// </summary> 
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                System.Management.Automation.Runspaces.Command command = new System.Management.Automation.Runspaces.Command("New-XAFolder");
                if (_FolderPath_set) command.Parameters.Add("FolderPath", FolderPath);
                if (_CopyPrivilegesFromParent_set) command.Parameters.Add("CopyPrivilegesFromParent", CopyPrivilegesFromParent);
                AddCommonParameters(command);
                return command;
            }
        }

        public System.Collections.Generic.IEnumerable<string> ParseResult(System.Collections.Generic.IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (var psObject in results)
                {
                    var convertedItem = Obrotro.Management.Automation.PSObjectHelper.ConvertTo<string>(psObject);
                    if (convertedItem != null)
                    {
                        yield return convertedItem;
                    }
                }
            }
        }

    }

}
#pragma warning restore 1591
