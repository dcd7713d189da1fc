namespace Obrotro.XenApp.Sdk
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;

    /// <summary/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class SetXAAdministratorByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAAdministrator>
    {
        /// <summary/>
        private string[] _AdministratorName;
        /// <summary/>
        private bool _AdministratorName_set;
        /// <summary/>
        private AdministratorType? _AdministratorType;
        /// <summary/>
        private bool _AdministratorType_set;
        /// <summary/>
        private bool? _Enabled;
        /// <summary/>
        private bool _Enabled_set;
        /// <summary/>
        private FarmPrivilege[] _FarmPrivileges;
        /// <summary/>
        private bool _FarmPrivileges_set;
        /// <summary/>
        private bool? _PassThru;
        /// <summary/>
        private bool _PassThru_set;
        
        /// <summary/>
        public SetXAAdministratorByName(string[] AdministratorName)
        {
            this.AdministratorName = AdministratorName;
        }
        
        /// <summary>
        /// Specifies the account name of the administrator to modify.
        /// Type a Domain\Account name, SID, account GUID, DN, or a valid
        /// "user@domain" (UPN) to identify the account. Separate multiple
        /// account names with commas.
        /// </summary>
        public string[] AdministratorName
        {
            get 
            { 
                return _AdministratorName;
            }
            set 
            { 
                _AdministratorName = value;_AdministratorName_set = true;
            }
        }
        
        /// <summary>
        /// Specifies the type of administrator.
        /// </summary>
        public AdministratorType? AdministratorType
        {
            get 
            { 
                return _AdministratorType;
            }
            set 
            { 
                _AdministratorType = value;_AdministratorType_set = true;
            }
        }
        
        /// <summary>
        /// Indicates whether the administrator account is disabled or
        /// enabled. If disabled, the administrator account can no longer
        /// connect to the farm using Obrotro consoles.
        /// </summary>
        public bool? Enabled
        {
            get 
            { 
                return _Enabled;
            }
            set 
            { 
                _Enabled = value;_Enabled_set = true;
            }
        }
        
        /// <summary>
        /// Specifies task permissions to grant to the administrator.
        /// </summary>
        public FarmPrivilege[] FarmPrivileges
        {
            get 
            { 
                return _FarmPrivileges;
            }
            set 
            { 
                _FarmPrivileges = value;_FarmPrivileges_set = true;
            }
        }
        
        /// <summary>
        /// Passes the modified administrator object to the pipeline.
        /// </summary>
        public bool? PassThru
        {
            get 
            { 
                return _PassThru;
            }
            set 
            { 
                _PassThru = value;_PassThru_set = true;
            }
        }

        #region Command generation

        /// <summary>
        /// Returns a command for the current state of the generator.
        /// </summary>
        public override System.Management.Automation.Runspaces.Command Command
        {
            get
            {
                Command localCommand = new Command("Set-XAAdministrator");
                if (_AdministratorName_set)
                {
                    localCommand.Parameters.Add("AdministratorName", AdministratorName);
                }
                if (_AdministratorType_set)
                {
                    localCommand.Parameters.Add("AdministratorType", (AdministratorType == null) ? null : AdministratorType.ToString());
                }
                if (_Enabled_set)
                {
                    localCommand.Parameters.Add("Enabled", Enabled);
                }
                if (_FarmPrivileges_set)
                {
                    localCommand.Parameters.Add("FarmPrivileges", FarmPrivileges);
                }
                if (_PassThru_set)
                {
                    localCommand.Parameters.Add("PassThru", PassThru);
                }
                AddCommonParameters(localCommand);
                return localCommand;
            }
        }
        /// <summary>
        /// Gets objects from a command result.
        /// </summary>
        public IEnumerable<XAAdministrator> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (System.Management.Automation.PSObject result in results)
                {
                    XAAdministrator tempXAAdministrator = PSObjectHelper.ConvertTo<XAAdministrator>(result);
                    if (tempXAAdministrator != null) yield return tempXAAdministrator;
                }
            }
        }

        #endregion
        
    }
}
