namespace Obrotro.XenApp.Sdk {
    using Obrotro.Management.Automation;
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAAdministratorFolderByObject : CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.AdministratorFolder> {
        
        private Obrotro.XenApp.Commands.XAAdministrator[] _InputObject;
        
        private bool _InputObject_set;
        
        private System.String[] _FolderPath;
        
        private bool _FolderPath_set;
        
        public GetXAAdministratorFolderByObject(Obrotro.XenApp.Commands.XAAdministrator[] InputObject) {
            this.InputObject = InputObject;
        }
        
        public Obrotro.XenApp.Commands.XAAdministrator[] InputObject {
            get {
                return this._InputObject;
            }
            set {
                this._InputObject_set = true;
                this._InputObject = value;
            }
        }
        
        public System.String[] FolderPath {
            get {
                return this._FolderPath;
            }
            set {
                this._FolderPath_set = true;
                this._FolderPath = value;
            }
        }
        
        public override System.Management.Automation.Runspaces.Command Command {
            get {
                System.Management.Automation.Runspaces.Command returnValue = new System.Management.Automation.Runspaces.Command("Get-XAAdministratorFolder");
                if (this._InputObject_set) {
                    returnValue.Parameters.Add("InputObject", InputObject);
                }
                if (this._FolderPath_set) {
                    returnValue.Parameters.Add("FolderPath", FolderPath);
                }
                AddCommonParameters(returnValue);
                return returnValue;
            }
        }
        
        public IEnumerable<Obrotro.XenApp.Commands.AdministratorFolder> ParseResult(IEnumerable<PSObject> results) {
            if ((results == null)) {
                yield break;
            }
            foreach (PSObject result in results) {
                Obrotro.XenApp.Commands.AdministratorFolder convertResult = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.AdministratorFolder>(result);
                if ((convertResult != null)) {
                    yield return convertResult;
                }
            }
        }
    }
}
