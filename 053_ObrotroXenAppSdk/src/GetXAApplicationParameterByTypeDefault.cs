using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk {
[GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
public class GetXAApplicationParameterByTypeDefault : Obrotro.Management.Automation.CommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<System.String>  {
    private Obrotro.XenApp.Commands.ApplicationType _ApplicationType;
    private bool _ApplicationType_set;
    
    public GetXAApplicationParameterByTypeDefault(Obrotro.XenApp.Commands.ApplicationType ApplicationType) {
        this.ApplicationType = ApplicationType;
    }
    
    
    public Obrotro.XenApp.Commands.ApplicationType ApplicationType {
        get { return _ApplicationType; }
        set { _ApplicationType_set = true; _ApplicationType = value; }
    }
    
    
    public override System.Management.Automation.Runspaces.Command Command {
        get {
            var command = new Command("Get-XAApplicationParameter");
            if (_ApplicationType_set) {
                command.Parameters.Add("ApplicationType", ApplicationType.ToString()); }
            AddCommonParameters(command);
            return command;
        }
    }
    
    
    public IEnumerable<System.String> ParseResult(IEnumerable<PSObject> results) {
        if (results == null) { yield break; }
        foreach (var result in results)
        {
            var typedResult = PSObjectHelper.ConvertTo<System.String>(result);
            if (typedResult == null) { continue; }
            yield return typedResult;
        }
    }
}
}
