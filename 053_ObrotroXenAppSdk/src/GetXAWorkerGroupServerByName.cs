using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk {
[GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
public class GetXAWorkerGroupServerByName : Obrotro.Management.Automation.CommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XAWorkerGroupServer>  {
    private string[] _WorkerGroupName;
    private bool _WorkerGroupName_set;
    
    public GetXAWorkerGroupServerByName(string[] WorkerGroupName) {
        this.WorkerGroupName = WorkerGroupName;
    }
    
    
    public string[] WorkerGroupName {
        get { return _WorkerGroupName; }
        set { _WorkerGroupName_set = true; _WorkerGroupName = value; }
    }
    
    
    public override System.Management.Automation.Runspaces.Command Command {
        get {
            var command = new Command("Get-XAWorkerGroupServer");
            if (_WorkerGroupName_set) {
                command.Parameters.Add("WorkerGroupName", WorkerGroupName); }
            AddCommonParameters(command);
            return command;
        }
    }
    
    
    public IEnumerable<Obrotro.XenApp.Commands.XAWorkerGroupServer> ParseResult(IEnumerable<PSObject> results) {
        if (results == null) { yield break; }
        foreach (var result in results)
        {
            var typedResult = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAWorkerGroupServer>(result);
            if (typedResult == null) { continue; }
            yield return typedResult;
        }
    }
}
}
