using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAFileTypeByApplicationName : CommandGeneratorBase, ICommandGenerator<XAFileType>
    {
        private string[] _BrowserName;
        private bool _BrowserName_set;
        
        // Bonus Constructor
        public GetXAFileTypeByApplicationName(string[] BrowserName) {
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
        public override Command Command {
            get {
                Command command = new Command("Get-XAFileType");
                
                if (_BrowserName_set) {
                    command.Parameters.Add("BrowserName", BrowserName);                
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
