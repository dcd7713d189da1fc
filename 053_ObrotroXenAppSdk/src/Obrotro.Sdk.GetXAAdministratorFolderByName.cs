namespace Obrotro.XenApp.Sdk {
    using Obrotro.Management.Automation;
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAAdministratorFolderByName : CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.AdministratorFolder> {
        
        private System.String[] _AdministratorName;
        
        private bool _AdministratorName_set;
        
        private System.String[] _FolderPath;
        
        private bool _FolderPath_set;
        
        public GetXAAdministratorFolderByName(System.String[] AdministratorName) {
            this.AdministratorName = AdministratorName;
        }
        
        public System.String[] AdministratorName {
            get {
                return this._AdministratorName;
            }
            set {
                this._AdministratorName_set = true;
                this._AdministratorName = value;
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
                if (this._AdministratorName_set) {
                    returnValue.Parameters.Add("AdministratorName", AdministratorName);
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
