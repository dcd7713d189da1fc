namespace Obrotro.XenApp.Sdk
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.XenApp.Commands;
    using Obrotro.Management.Automation;
    
    
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAApplicationByServerName: CommandGeneratorBase
    , ICommandGenerator<XAApplication>
    {
        #region Parameter base properties
        
        private string[] _ServerName;
        private bool _ServerName_set;
        private int[] _SessionId;
        private bool _SessionId_set;
        
        public string[] ServerName
        {
            get
            {
                return _ServerName;
            }
            set
            {
                _ServerName_set = true;
                _ServerName = value;
            }
        }
        
        public int[] SessionId
        {
            get
            {
                return _SessionId;
            }
            set
            {
                _SessionId_set = true;
                _SessionId = value;
            }
        }
        #endregion
        
        
        public override Command Command
        {
            get 
            {
                Command command = new Command("Get-XAApplication");
                if(_ServerName_set) {
                    command.Parameters.Add("ServerName", ServerName);
                }
                if(_SessionId_set) {
                    command.Parameters.Add("SessionId", SessionId);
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
