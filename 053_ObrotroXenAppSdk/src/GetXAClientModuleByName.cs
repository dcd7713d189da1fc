using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAClientModuleByName : CommandGeneratorBase, ICommandGenerator<XAClientModule>
    {
        #region ParameterProperties

        private string _ServerName;
        private bool _ServerName_set;
        private int _SessionId;
        private bool _SessionId_set;
        #endregion

        #region ConstructorOverloads

        public GetXAClientModuleByName(string ServerName,int SessionId) 
        {
            this.ServerName = ServerName;
            this.SessionId = SessionId;
        }
        #endregion

        public string ServerName
        {
            get { return _ServerName; }
            set { _ServerName_set = true; _ServerName = value; }
        }
        public int SessionId
        {
            get { return _SessionId; }
            set { _SessionId_set = true; _SessionId = value; }
        }

        public override System.Management.Automation.Runspaces.Command Command 
        {
            get 
            {
                Command command = new Command("Get-XAClientModule");

                if (_ServerName_set) command.Parameters.Add("ServerName", ServerName);
                if (_SessionId_set) command.Parameters.Add("SessionId", SessionId);
                AddCommonParameters(command); 
                return command;
            }
        }

     
        public IEnumerable<XAClientModule> ParseResult(IEnumerable<PSObject> results)
        {
            if(results != null)
            {
                foreach (PSObject result in results)
                {
                    XAClientModule convertedResult = PSObjectHelper.ConvertTo<XAClientModule>(result);
                    if(convertedResult!=null)
                        yield return convertedResult;
                }
            }
        }

    }
    
}
