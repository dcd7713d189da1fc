namespace Obrotro.XenApp.Sdk {
    using Obrotro.Management.Automation;
    using System;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class RemoveXAAdministratorPrivilegeByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAAdministrator> {
        
        private System.String[] _AdministratorName;
        
        private bool _AdministratorName_set;
        
        private Obrotro.XenApp.Commands.FarmPrivilege[] _FarmPrivileges;
        
        private bool _FarmPrivileges_set;
        
        private System.String[] _FolderPath;
        
        private bool _FolderPath_set;
        
        private Obrotro.XenApp.Commands.FolderPrivilege[] _FolderPrivileges;
        
        private bool _FolderPrivileges_set;
        
        private System.Nullable<System.Boolean> _PassThru;
        
        private bool _PassThru_set;
        
        public RemoveXAAdministratorPrivilegeByName(System.String[] AdministratorName) {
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
        
        public Obrotro.XenApp.Commands.FarmPrivilege[] FarmPrivileges {
            get {
                return this._FarmPrivileges;
            }
            set {
                this._FarmPrivileges_set = true;
                this._FarmPrivileges = value;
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
        
        public Obrotro.XenApp.Commands.FolderPrivilege[] FolderPrivileges {
            get {
                return this._FolderPrivileges;
            }
            set {
                this._FolderPrivileges_set = true;
                this._FolderPrivileges = value;
            }
        }
        
        public System.Nullable<System.Boolean> PassThru {
            get {
                return this._PassThru;
            }
            set {
                this._PassThru_set = true;
                this._PassThru = value;
            }
        }
        
        public override System.Management.Automation.Runspaces.Command Command {
            get {
                System.Management.Automation.Runspaces.Command returnValue = new System.Management.Automation.Runspaces.Command("Remove-XAAdministratorPrivilege");
                if (this._AdministratorName_set) {
                    returnValue.Parameters.Add("AdministratorName", AdministratorName);
                }
                if (this._FarmPrivileges_set) {
                    returnValue.Parameters.Add("FarmPrivileges", FarmPrivileges);
                }
                if (this._FolderPath_set) {
                    returnValue.Parameters.Add("FolderPath", FolderPath);
                }
                if (this._FolderPrivileges_set) {
                    returnValue.Parameters.Add("FolderPrivileges", FolderPrivileges);
                }
                if (this._PassThru_set) {
                    returnValue.Parameters.Add("PassThru", PassThru);
                }
                AddCommonParameters(returnValue);
                return returnValue;
            }
        }
        
        public IEnumerable<Obrotro.XenApp.Commands.XAAdministrator> ParseResult(IEnumerable<PSObject> results) {
            if ((results == null)) {
                yield break;
            }
            foreach (PSObject result in results) {
                Obrotro.XenApp.Commands.XAAdministrator convertResult = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAAdministrator>(result);
                if ((convertResult != null)) {
                    yield return convertResult;
                }
            }
        }
    }
}
