#pragma warning disable 1591

namespace Obrotro.XenApp.Sdk
{
    /// <summary>
    /// Provides Parameters For The Remove-XAFolder Commands
    /// </summary> 
    [System.CodeDom.Compiler.GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class RemoveXAFolderByName : Obrotro.Management.Automation.ShouldProcessCommandGeneratorBase
        , Obrotro.Management.Automation.ICommandGenerator<string>
    {
        public RemoveXAFolderByName(string[] FolderPath)
        {
            this.FolderPath = FolderPath;
        }
        /// <summary>
        /// Path of the folder to be removed. This is an absolute path including the name of the folder itself.
        /// </summary> 
        public string[] FolderPath
        {
            get { return _FolderPath; }
            set
            {
                _FolderPath_set = true;
                _FolderPath = value;
            }
        }
        private string[] _FolderPath;

        private bool _FolderPath_set;
        /// <summary>
        /// This cmdlet does not produce output by default. Specify this flag if you want to verify that the cmdlet successfully removed the folder.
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
                System.Management.Automation.Runspaces.Command command = new System.Management.Automation.Runspaces.Command("Remove-XAFolder");
                if (_FolderPath_set) command.Parameters.Add("FolderPath", FolderPath);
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
