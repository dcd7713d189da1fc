namespace Obrotro.XenApp.Sdk {
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAAdministratorFolderByCurrentAdmin : CommandGeneratorBase, ICommandGenerator<AdministratorFolder> {
        
        private System.Nullable<System.Boolean> _Current;
        
        private bool _Current_set;
        
        private System.String[] _FolderPath;
        
        private bool _FolderPath_set;
        
        public System.Nullable<System.Boolean> Current {
            get {
                return this._Current;
            }
            set {
                this._Current_set = true;
                this._Current = value;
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
                if (this._Current_set) {
                    returnValue.Parameters.Add("Current", Current);
                }
                if (this._FolderPath_set) {
                    returnValue.Parameters.Add("FolderPath", FolderPath);
                }
                AddCommonParameters(returnValue);
                return returnValue;
            }
        }
        
        public IEnumerable<AdministratorFolder> ParseResult(IEnumerable<PSObject> results) {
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
