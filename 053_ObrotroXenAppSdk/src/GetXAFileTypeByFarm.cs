using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAFileTypeByFarm : CommandGeneratorBase, ICommandGenerator<XAFileType>
    {
        private bool? _Farm;
        private bool _Farm_set;
        
        // Parameter Farm of type System.Nullable`1[System.Boolean]
        public bool? Farm {
            get {
                return _Farm;
            }
            set {
                _Farm_set = true;
                _Farm = value;
            }
        }
        public override Command Command {
            get {
                Command command = new Command("Get-XAFileType");
                
                if (_Farm_set) {
                    command.Parameters.Add("Farm", Farm);                
                }
                
                AddCommonParameters(command);
                return command;
            }
        }
        public IEnumerable<XAFileType> ParseResult(IEnumerable<PSObject> results) {
            if (results != null) {
                foreach (var r in results) {
                    XAFileType result = PSObjectHelper.ConvertTo<XAFileType>(r);
                    if (result != null) {
                        yield return result;
                    }
                }
            }
        }
    }
}
