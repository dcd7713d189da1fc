namespace Obrotro.XenApp.Sdk
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.XenApp.Commands;
    using Obrotro.Management.Automation;
    
    
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAApplicationByAccount: CommandGeneratorBase
    , ICommandGenerator<XAApplication>
    {
        #region Parameter base properties
        
        private string[] _Account;
        private bool _Account_set;
        
        public string[] Account
        {
            get
            {
                return _Account;
            }
            set
            {
                _Account_set = true;
                _Account = value;
            }
        }
        #endregion
        
        
        public override Command Command
        {
            get 
            {
                Command command = new Command("Get-XAApplication");
                if(_Account_set) {
                    command.Parameters.Add("Account", Account);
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
