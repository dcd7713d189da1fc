using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk {
[GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
public class GetXAServerHotfixByName : Obrotro.Management.Automation.CommandGeneratorBase, Obrotro.Management.Automation.ICommandGenerator<Obrotro.XenApp.Commands.XAServerHotfix>  {
    private string[] _ServerName;
    private bool _ServerName_set;
    
    public GetXAServerHotfixByName(string[] ServerName) {
        this.ServerName = ServerName;
    }
    
    
    public string[] ServerName {
        get { return _ServerName; }
        set { _ServerName_set = true; _ServerName = value; }
    }
    
    
    public override System.Management.Automation.Runspaces.Command Command {
        get {
            var command = new Command("Get-XAServerHotfix");
            if (_ServerName_set) {
                command.Parameters.Add("ServerName", ServerName); }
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
