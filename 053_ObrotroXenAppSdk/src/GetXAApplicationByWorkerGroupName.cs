namespace Obrotro.XenApp.Sdk
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.XenApp.Commands;
    using Obrotro.Management.Automation;
    
    
    [GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAApplicationByWorkerGroupName: CommandGeneratorBase
    , ICommandGenerator<XAApplication>
    {
        #region Parameter base properties
        
        private string[] _WorkerGroupName;
        private bool _WorkerGroupName_set;
        
        public string[] WorkerGroupName
        {
            get
            {
                return _WorkerGroupName;
            }
            set
            {
                _WorkerGroupName_set = true;
                _WorkerGroupName = value;
            }
        }
        #endregion
        
        
        public override Command Command
        {
            get 
            {
                Command command = new Command("Get-XAApplication");
                if(_WorkerGroupName_set) {
                    command.Parameters.Add("WorkerGroupName", WorkerGroupName);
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
