using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk {
[GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
public class GetXAWorkerGroupServerByObject : Obrotro.Management.Automation.CommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XAWorkerGroupServer>  {
    private Obrotro.XenApp.Commands.XAWorkerGroup[] _InputObject;
    private bool _InputObject_set;
    
    public GetXAWorkerGroupServerByObject(Obrotro.XenApp.Commands.XAWorkerGroup[] InputObject) {
        this.InputObject = InputObject;
    }
    
    
    public Obrotro.XenApp.Commands.XAWorkerGroup[] InputObject {
        get { return _InputObject; }
        set { _InputObject_set = true; _InputObject = value; }
    }
    
    
    public override System.Management.Automation.Runspaces.Command Command {
        get {
            var command = new Command("Get-XAWorkerGroupServer");
            if (_InputObject_set) {
                command.Parameters.Add("InputObject", InputObject); }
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
