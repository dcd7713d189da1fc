namespace Obrotro.XenApp.Sdk
{
    using Obrotro.Management.Automation;
    using System;
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;

    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class SetXAAdministratorFolderByObject : ShouldProcessCommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAAdministrator>
    {
        public SetXAAdministratorFolderByObject(global::Obrotro.XenApp.Commands.XAAdministrator[] InputObject, string[] FolderPath, global::Obrotro.XenApp.Commands.FolderPrivilege[] FolderPrivileges)
        {
            this.InputObject = InputObject;
            this.FolderPath = FolderPath;
            this.FolderPrivileges = FolderPrivileges;
        }

        private global::Obrotro.XenApp.Commands.XAAdministrator[] _InputObject;
        private bool _InputObject_set;
        public global::Obrotro.XenApp.Commands.XAAdministrator[] InputObject
        {
            get
            {
                return _InputObject;
            }

            set
            {
                _InputObject_set = true;
                _InputObject = value;
            }
        }

        private string[] _FolderPath;
        private bool _FolderPath_set;
        public string[] FolderPath
        {
            get
            {
                return _FolderPath;
            }

            set
            {
                _FolderPath_set = true;
                _FolderPath = value;
            }
        }

        private global::Obrotro.XenApp.Commands.FolderPrivilege[] _FolderPrivileges;
        private bool _FolderPrivileges_set;
        public global::Obrotro.XenApp.Commands.FolderPrivilege[] FolderPrivileges
        {
            get
            {
                return _FolderPrivileges;
            }

            set
            {
                _FolderPrivileges_set = true;
                _FolderPrivileges = value;
            }
        }

        private Nullable<bool> _PassThru;
        private bool _PassThru_set;
        public Nullable<bool> PassThru
        {
            get
            {
                return _PassThru;
            }

            set
            {
                _PassThru_set = true;
                _PassThru = value;
            }
        }

        public override Command Command
        {
            get
            {
                Command cmd = new Command("Set-XAAdministratorFolder");

                if (_InputObject_set) { cmd.Parameters.Add("InputObject", InputObject); }
                if (_FolderPath_set) { cmd.Parameters.Add("FolderPath", FolderPath); }
                if (_FolderPrivileges_set) { cmd.Parameters.Add("FolderPrivileges", FolderPrivileges); }
                if (_PassThru_set) { cmd.Parameters.Add("PassThru", PassThru); }

                AddCommonParameters(cmd);

                return cmd;
            }
        }

        public IEnumerable<global::Obrotro.XenApp.Commands.XAAdministrator> ParseResult(IEnumerable<PSObject> results)
        {
            if(results != null)
            {
                foreach(PSObject result in results)
                {
                    global::Obrotro.XenApp.Commands.XAAdministrator resultObj = global::Obrotro.Management.Automation.PSObjectHelper.ConvertTo<global::Obrotro.XenApp.Commands.XAAdministrator>(result);

                    if(resultObj != null)
                    {
                        yield return resultObj;
                    }
                }
            }
        }
    }
}
