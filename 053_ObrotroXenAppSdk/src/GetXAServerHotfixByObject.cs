using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk {
[GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
public class GetXAServerHotfixByObject : Obrotro.Management.Automation.CommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XAServerHotfix>  {
    private Obrotro.XenApp.Commands.XAServer[] _InputObject;
    private bool _InputObject_set;
    
    public GetXAServerHotfixByObject(Obrotro.XenApp.Commands.XAServer[] InputObject) {
        this.InputObject = InputObject;
    }
    
    
    public Obrotro.XenApp.Commands.XAServer[] InputObject {
        get { return _InputObject; }
        set { _InputObject_set = true; _InputObject = value; }
    }
    
    
    public override System.Management.Automation.Runspaces.Command Command {
        get {
            var command = new Command("Get-XAServerHotfix");
            if (_InputObject_set) {
                command.Parameters.Add("InputObject", InputObject); }
            AddCommonParameters(command);
            return command;
        }
    }
    
    
    public IEnumerable<Obrotro.XenApp.Commands.XAServerHotfix> ParseResult(IEnumerable<PSObject> results) {
        if (results == null) { yield break; }
        foreach (var result in results)
        {
            var typedResult = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAServerHotfix>(result);
            if (typedResult == null) { continue; }
            yield return typedResult;
        }
    }
}
}
