namespace Obrotro.XenApp.Sdk
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.XenApp.Commands;
    using Obrotro.Management.Automation;
    
    
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAApplicationByFolderPath: CommandGeneratorBase
    , ICommandGenerator<XAApplication>
    {
        #region Parameter base properties
        
        private string[] _FolderPath;
        private bool _FolderPath_set;
        
        public string[] FolderPath
        {
            get
            {
                return _FolderPath;
            }
            set
            {
                _FolderPath_set = true;
                _FolderPath = value;
            }
        }
        #endregion
        
        
        public override Command Command
        {
            get 
            {
                Command command = new Command("Get-XAApplication");
                if(_FolderPath_set) {
                    command.Parameters.Add("FolderPath", FolderPath);
                }
                AddCommonParameters(command);
                return command;
            }
        }
        
        public IEnumerable<XAApplication> ParseResult(IEnumerable<PSObject> results)
        {
            if(results != null) {
                foreach (PSObject psObject in results)
                {
                    XAApplication xaApplication = PSObjectHelper.ConvertTo<XAApplication>(psObject);
                    if(xaApplication != null)
                    {
                        yield return xaApplication;
                    }
                }
            }
        }
    }
}
