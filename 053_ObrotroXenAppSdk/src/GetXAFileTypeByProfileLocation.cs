using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAFileTypeByProfileLocation : CommandGeneratorBase, ICommandGenerator<XAFileType>
    {
        private string _ProfileLocation;
        private bool _ProfileLocation_set;
        private string _ProfileProgramName;
        private bool _ProfileProgramName_set;
        
        // Bonus Constructor
        public GetXAFileTypeByProfileLocation(string ProfileLocation) {
            this.ProfileLocation = ProfileLocation;
        }
        // Parameter ProfileLocation of type System.String
        public string ProfileLocation {
            get {
                return _ProfileLocation;
            }
            set {
                _ProfileLocation_set = true;
                _ProfileLocation = value;
            }
        }
        // Parameter ProfileProgramName of type System.String
        public string ProfileProgramName {
            get {
                return _ProfileProgramName;
            }
            set {
                _ProfileProgramName_set = true;
                _ProfileProgramName = value;
            }
        }
        public override Command Command {
            get {
                Command command = new Command("Get-XAFileType");
                
                if (_ProfileLocation_set) {
                    command.Parameters.Add("ProfileLocation", ProfileLocation);                
                }
                
                if (_ProfileProgramName_set) {
                    command.Parameters.Add("ProfileProgramName", ProfileProgramName);                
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
