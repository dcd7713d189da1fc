namespace Obrotro.XenApp.Sdk
{
    using System;
    using System.Collections.Generic;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;

    /// <summary/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class RemoveXAAdministratorByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAAdministrator>
    {
        /// <summary/>
        private string[] _AdministratorName;
        /// <summary/>
        private bool _AdministratorName_set;
        /// <summary/>
        private bool? _PassThru;
        /// <summary/>
        private bool _PassThru_set;
        
        /// <summary/>
        public RemoveXAAdministratorByName(string[] AdministratorName)
        {
            this.AdministratorName = AdministratorName;
        }
        
        /// <summary>
        /// Specifies the account name of the administrator to remove. Type a
        /// Domain\Account name, SID, account GUID, DN, or a valid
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
        /// Passes the administrator object to the pipeline.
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
                Command localCommand = new Command("Remove-XAAdministrator");
                if (_AdministratorName_set)
                {
                    localCommand.Parameters.Add("AdministratorName", AdministratorName);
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
