namespace Obrotro.XenApp.Sdk
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.XenApp.Commands;
    using Obrotro.Management.Automation;
    
    
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAApplicationByFileType: CommandGeneratorBase
    , ICommandGenerator<XAApplication>
    {
        #region Parameter base properties
        
        private string[] _FileTypeName;
        private bool _FileTypeName_set;
        
        public string[] FileTypeName
        {
            get
            {
                return _FileTypeName;
            }
            set
            {
                _FileTypeName_set = true;
                _FileTypeName = value;
            }
        }
        #endregion
        
        
        public override Command Command
        {
            get 
            {
                Command command = new Command("Get-XAApplication");
                if(_FileTypeName_set) {
                    command.Parameters.Add("FileTypeName", FileTypeName);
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
