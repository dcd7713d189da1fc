#pragma warning disable 1591

namespace Obrotro.XenApp.Sdk
{
    /// <summary>
    /// Provides Parameters For The Rename-XAFolder Commands
    /// </summary> 
    [System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class RenameXAFolderByName : Obrotro.Management.Automation.ShouldProcessCommandGeneratorBase
        , Obrotro.Management.Automation.ICommandGenerator<string>
    {
        public RenameXAFolderByName(string FolderPath, string NewName)
        {
            this.FolderPath = FolderPath;
            this.NewName = NewName;
        }
        /// <summary>
        /// Path of the folder whose name is to be changed. This is an absolute path including the name of the folder itself.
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
        /// The new name that will be applied to the folder.
        /// </summary> 
        public string NewName
        {
            get { return _NewName; }
            set
            {
                _NewName_set = true;
                _NewName = value;
            }
        }
        private string _NewName;

        private bool _NewName_set;
        /// <summary>
        /// When this flag is omitted, the cmdlet does not produce output, by design. Specify this flag if you want to capture the path of the folder that was renamed.
        /// </summary> 
        public System.Nullable<bool> PassThru
        {
            get { return _PassThru; }
            set
            {
                _PassThru_set = true;
                _PassThru = value;
            }
        }
        private System.Nullable<bool> _PassThru;

        private bool _PassThru_set;
        /// <summary>
        /// Cmdlet Command
        /// </summary> 
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                System.Management.Automation.Runspaces.Command command = new System.Management.Automation.Runspaces.Command("Rename-XAFolder");
                if (_FolderPath_set) command.Parameters.Add("FolderPath", FolderPath);
                if (_NewName_set) command.Parameters.Add("NewName", NewName);
                if (_PassThru_set) command.Parameters.Add("PassThru", PassThru);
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
