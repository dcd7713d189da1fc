using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class RemoveXAApplicationByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
    {
        private string[] _BrowserName;
        private bool _BrowserName_set;
        private bool? _PassThru;
        private bool _PassThru_set;
        
        // Bonus Constructor
        public RemoveXAApplicationByName(string[] BrowserName) {
            this.BrowserName = BrowserName;
        }
        // Parameter BrowserName of type System.String[]
        public string[] BrowserName {
            get {
                return _BrowserName;
            }
            set {
                _BrowserName_set = true;
                _BrowserName = value;
            }
        }
        // Parameter PassThru of type System.Nullable`1[System.Boolean]
        public bool? PassThru {
            get {
                return _PassThru;
            }
            set {
                _PassThru_set = true;
                _PassThru = value;
            }
        }
        public override Command Command {
            get {
                Command command = new Command("Remove-XAApplication");
                
                if (_BrowserName_set) {
                    command.Parameters.Add("BrowserName", BrowserName);                
                }
                
                if (_PassThru_set) {
                    command.Parameters.Add("PassThru", PassThru);                
                }
                
                this.AddCommonParameters(command);
                return command;
            }
        }
        public IEnumerable<XAApplication> ParseResult(IEnumerable<PSObject> results) {
            if (results != null) {
                foreach (var r in results) {
                    XAApplication result = PSObjectHelper.ConvertTo<XAApplication>(r);
                    if (result != null) {
                        yield return result;
                    }
                }
            }
        }
    }
}
