using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using Obrotro.Management.Automation;
using Obrotro.XenApp.Commands;

namespace Obrotro.XenApp.Sdk
{
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class RemoveXAApplicationByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
    {
        private XAApplication[] _InputObject;
        private bool _InputObject_set;
        private bool? _PassThru;
        private bool _PassThru_set;
        
        // Bonus Constructor
        public RemoveXAApplicationByObject(XAApplication[] InputObject) {
            this.InputObject = InputObject;
        }
        // Parameter InputObject of type Obrotro.XenApp.Commands.XAApplication[]
        public XAApplication[] InputObject {
            get {
                return _InputObject;
            }
            set {
                _InputObject_set = true;
                _InputObject = value;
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
                
                if (_InputObject_set) {
                    command.Parameters.Add("InputObject", InputObject);                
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
