#pragma warning disable 1591
namespace Obrotro.XenApp.Sdk
{
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;
    
    
    /// <summary>
    /// Command generator for PowerShell command Add-XAApplicationAccount taking application names.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class AddXAApplicationAccountByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAApplication>
    {
        private string[] _BrowserName;
        private bool _BrowserName_set;
        private string[] _Accounts;
        private bool _Accounts_set;
        private Boolean? _SkipLogOnCheck;
        private bool _SkipLogOnCheck_set;
        /// <summary>
        /// Add-XAApplicationAccountByName PowerShell command generator constructor with Mandatory parameters
        /// </summary>
        public AddXAApplicationAccountByName(string[] BrowserName, string[] Accounts)
        {
            this.BrowserName = BrowserName;
            this.Accounts = Accounts;
        }
        public string[] BrowserName
        {
            get
            {
                return _BrowserName;
            }
            set
            {
                _BrowserName_set = true;
                _BrowserName = value;
            }
        }
        public string[] Accounts
        {
            get
            {
                return _Accounts;
            }
            set
            {
                _Accounts_set = true;
                _Accounts = value;
            }
        }
        public Boolean? SkipLogOnCheck
        {
            get
            {
                return _SkipLogOnCheck;
            }
            set
            {
                _SkipLogOnCheck_set = true;
                _SkipLogOnCheck = value;
            }
        }
        /// <summary>
        /// Add-XAApplicationAccountByName PowerShell command constructor
        /// </summary>
        /// \returns PowerShell Command
        public override Command Command
        {
            get
            {
                Command cmd = new Command("Add-XAApplicationAccount");
                if (_BrowserName_set) 
                {
                    cmd.Parameters.Add("BrowserName", BrowserName);
                }
                if (_Accounts_set) 
                {
                    cmd.Parameters.Add("Accounts", Accounts);
                }
                if (_SkipLogOnCheck_set) 
                {
                    cmd.Parameters.Add("SkipLogOnCheck", SkipLogOnCheck);
                }
                AddCommonParameters(cmd);
                return cmd;
            }
        }
        public IEnumerable<XAApplication> ParseResult(IEnumerable<PSObject> results)
        {
            if(null == results)
            {
                yield break;
            }
            foreach (PSObject item in results)
            {
                XAApplication target = PSObjectHelper.ConvertTo<XAApplication>(item);
                if(null == target)
                {
                    continue;
                }
                yield return target;
            }
        }
    }
}
#pragma warning restore 1591
