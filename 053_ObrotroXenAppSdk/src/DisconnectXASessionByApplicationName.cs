using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;

namespace Obrotro.XenApp.Sdk
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class DisconnectXASessionByApplicationName : ShouldProcessCommandGeneratorBase, ICommandGenerator<PSObject>
    {
        #region ParameterProperties

        private string _BrowserName;
        private bool _BrowserName_set;
        public string BrowserName
        {
            get { return _BrowserName; }
            set { _BrowserName_set = true; _BrowserName = value; }
        }
        #endregion

        #region ConstructorOverloads

        #endregion

        public override System.Management.Automation.Runspaces.Command Command 
        {
            get 
            {
                Command command = new Command("Disconnect-XASession");

                if (_BrowserName_set) command.Parameters.Add("BrowserName", BrowserName);
                AddCommonParameters(command); 
                return command;
            }
        }

     
        public IEnumerable<PSObject> ParseResult(IEnumerable<PSObject> results)
        {
            return results;
        }
    }
    
}
