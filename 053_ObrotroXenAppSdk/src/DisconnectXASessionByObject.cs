using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;

namespace Obrotro.XenApp.Sdk
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class DisconnectXASessionByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<PSObject>
    {
        #region ParameterProperties

        private Obrotro.XenApp.Commands.XASession[] _InputObject;
        private bool _InputObject_set;
        public Obrotro.XenApp.Commands.XASession[] InputObject
        {
            get { return _InputObject; }
            set { _InputObject_set = true; _InputObject = value; }
        }
        #endregion

        #region ConstructorOverloads

        #endregion

        public override System.Management.Automation.Runspaces.Command Command 
        {
            get 
            {
                Command command = new Command("Disconnect-XASession");

                if (_InputObject_set) command.Parameters.Add("InputObject", InputObject);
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
