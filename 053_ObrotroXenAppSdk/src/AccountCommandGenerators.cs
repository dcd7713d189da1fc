namespace Obrotro.XenApp.Sdk
{
    using System.Collections.Generic;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;
    
    #region GetXAAccountByName

    /// <summary>
    /// This class generates the Get-XAAccount command
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAAccountByName : CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAAccount>
    {
        private string[] _AccountDisplayName;
        private bool _AccountDisplayName_set;
        private System.Management.Automation.PSCredential _Credential;
        private bool _Credential_set;

        /// <summary>The AccountDisplayName parameter to be used when invoking Get-XAAccount</summary>
        public string[] AccountDisplayName { get { return _AccountDisplayName; } set { _AccountDisplayName_set = true; _AccountDisplayName = value; } }
        /// <summary>The Credential parameter to be used when invoking Get-XAAccount</summary>
        public System.Management.Automation.PSCredential Credential { get { return _Credential; } set { _Credential_set = true; _Credential = value; } }

        /// <summary>
        /// Gets the command that this class is generating
        /// </summary>
        public override Command Command
        {
            get
            {
                var Command = new Command("Get-XAAccount");
                if (_AccountDisplayName_set)
                    Command.Parameters.Add("AccountDisplayName", this.AccountDisplayName);
                if (_Credential_set)
                    Command.Parameters.Add("Credential", this.Credential);
                AddCommonParameters(Command);
                return Command;
            }
        }

        /// <summary>
        /// Parses the Get-XAAccount command output
        /// </summary>
        public IEnumerable<Obrotro.XenApp.Commands.XAAccount> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject instance in results)
                {
                    var item = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAAccount>(instance);
                    if (item != null)
                        yield return item;
                }
            }
        }
    }


    #endregion
    #region GetXAAccountByAccountAuthority

    /// <summary>
    /// This class generates the Get-XAAccount command
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAAccountByAccountAuthority : CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAAccount>
    {
        private string[] _AccountAuthority;
        private bool _AccountAuthority_set;
        private AccountTypes? _AccountType;
        private bool _AccountType_set;
        private string _SearchPath;
        private bool _SearchPath_set;
        private string _StartAt;
        private bool _StartAt_set;
        private int? _MaximumResults;
        private bool _MaximumResults_set;
        private System.Management.Automation.PSCredential _Credential;
        private bool _Credential_set;

        /// <summary>The AccountAuthority parameter to be used when invoking Get-XAAccount</summary>
        public string[] AccountAuthority { get { return _AccountAuthority; } set { _AccountAuthority_set = true; _AccountAuthority = value; } }
        /// <summary>The AccountType parameter to be used when invoking Get-XAAccount</summary>
        public AccountTypes? AccountType { get { return _AccountType; } set { _AccountType_set = true; _AccountType = value; } }
        /// <summary>The SearchPath parameter to be used when invoking Get-XAAccount</summary>
        public string SearchPath { get { return _SearchPath; } set { _SearchPath_set = true; _SearchPath = value; } }
        /// <summary>The StartAt parameter to be used when invoking Get-XAAccount</summary>
        public string StartAt { get { return _StartAt; } set { _StartAt_set = true; _StartAt = value; } }
        /// <summary>The MaximumResults parameter to be used when invoking Get-XAAccount</summary>
        public int? MaximumResults { get { return _MaximumResults; } set { _MaximumResults_set = true; _MaximumResults = value; } }
        /// <summary>The Credential parameter to be used when invoking Get-XAAccount</summary>
        public System.Management.Automation.PSCredential Credential { get { return _Credential; } set { _Credential_set = true; _Credential = value; } }

        /// <summary>Construct an instance of GetXAAccountByAccountAuthority</summary>
        public GetXAAccountByAccountAuthority(string[] AccountAuthority) { this.AccountAuthority = AccountAuthority; }

        /// <summary>
        /// Gets the command that this class is generating
        /// </summary>
        public override Command Command
        {
            get
            {
                var Command = new Command("Get-XAAccount");
                if (_AccountAuthority_set)
                    Command.Parameters.Add("AccountAuthority", this.AccountAuthority);
                if (_AccountType_set)
                    Command.Parameters.Add("AccountType", this.AccountType.HasValue ? this.AccountType.ToString() : null);
                if (_SearchPath_set)
                    Command.Parameters.Add("SearchPath", this.SearchPath);
                if (_StartAt_set)
                    Command.Parameters.Add("StartAt", this.StartAt);
                if (_MaximumResults_set)
                    Command.Parameters.Add("MaximumResults", this.MaximumResults);
                if (_Credential_set)
                    Command.Parameters.Add("Credential", this.Credential);
                AddCommonParameters(Command);
                return Command;
            }
        }

        /// <summary>
        /// Parses the Get-XAAccount command output
        /// </summary>
        public IEnumerable<Obrotro.XenApp.Commands.XAAccount> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject instance in results)
                {
                    var item = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAAccount>(instance);
                    if (item != null)
                        yield return item;
                }
            }
        }
    }


    #endregion
    #region GetXAAccountByApplicationName

    /// <summary>
    /// This class generates the Get-XAAccount command
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAAccountByApplicationName : CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAAccount>
    {
        private string[] _BrowserName;
        private bool _BrowserName_set;
        private System.Management.Automation.PSCredential _Credential;
        private bool _Credential_set;

        /// <summary>The BrowserName parameter to be used when invoking Get-XAAccount</summary>
        public string[] BrowserName { get { return _BrowserName; } set { _BrowserName_set = true; _BrowserName = value; } }
        /// <summary>The Credential parameter to be used when invoking Get-XAAccount</summary>
        public System.Management.Automation.PSCredential Credential { get { return _Credential; } set { _Credential_set = true; _Credential = value; } }

        /// <summary>
        /// Gets the command that this class is generating
        /// </summary>
        public override Command Command
        {
            get
            {
                var Command = new Command("Get-XAAccount");
                if (_BrowserName_set)
                    Command.Parameters.Add("BrowserName", this.BrowserName);
                if (_Credential_set)
                    Command.Parameters.Add("Credential", this.Credential);
                AddCommonParameters(Command);
                return Command;
            }
        }

        /// <summary>
        /// Parses the Get-XAAccount command output
        /// </summary>
        public IEnumerable<Obrotro.XenApp.Commands.XAAccount> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject instance in results)
                {
                    var item = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAAccount>(instance);
                    if (item != null)
                        yield return item;
                }
            }
        }
    }


    #endregion
    #region GetXAAccountAuthorityByName

    /// <summary>
    /// This class generates the Get-XAAccountAuthority command
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAAccountAuthorityByName : CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAAccountAuthority>
    {
        private string[] _Name;
        private bool _Name_set;

        /// <summary>The Name parameter to be used when invoking Get-XAAccountAuthority</summary>
        public string[] Name { get { return _Name; } set { _Name_set = true; _Name = value; } }

        /// <summary>
        /// Gets the command that this class is generating
        /// </summary>
        public override Command Command
        {
            get
            {
                var Command = new Command("Get-XAAccountAuthority");
                if (_Name_set)
                    Command.Parameters.Add("Name", this.Name);
                AddCommonParameters(Command);
                return Command;
            }
        }

        /// <summary>
        /// Parses the Get-XAAccountAuthority command output
        /// </summary>
        public IEnumerable<Obrotro.XenApp.Commands.XAAccountAuthority> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject instance in results)
                {
                    var item = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAAccountAuthority>(instance);
                    if (item != null)
                        yield return item;
                }
            }
        }
    }


    #endregion
    #region GetXAAccountAuthorityByServerName

    /// <summary>
    /// This class generates the Get-XAAccountAuthority command
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class GetXAAccountAuthorityByServerName : CommandGeneratorBase, ICommandGenerator<Obrotro.XenApp.Commands.XAAccountAuthority>
    {
        private string[] _ServerName;
        private bool _ServerName_set;
        private bool? _ComputeHierarchy;
        private bool _ComputeHierarchy_set;

        /// <summary>The ServerName parameter to be used when invoking Get-XAAccountAuthority</summary>
        public string[] ServerName { get { return _ServerName; } set { _ServerName_set = true; _ServerName = value; } }
        /// <summary>The ComputeHierarchy parameter to be used when invoking Get-XAAccountAuthority</summary>
        public bool? ComputeHierarchy { get { return _ComputeHierarchy; } set { _ComputeHierarchy_set = true; _ComputeHierarchy = value; } }

        /// <summary>Construct an instance of GetXAAccountAuthorityByServerName</summary>
        public GetXAAccountAuthorityByServerName(string[] ServerName) { this.ServerName = ServerName; }

        /// <summary>
        /// Gets the command that this class is generating
        /// </summary>
        public override Command Command
        {
            get
            {
                var Command = new Command("Get-XAAccountAuthority");
                if (_ServerName_set)
                    Command.Parameters.Add("ServerName", this.ServerName);
                if (_ComputeHierarchy_set)
                    Command.Parameters.Add("ComputeHierarchy", this.ComputeHierarchy);
                AddCommonParameters(Command);
                return Command;
            }
        }

        /// <summary>
        /// Parses the Get-XAAccountAuthority command output
        /// </summary>
        public IEnumerable<Obrotro.XenApp.Commands.XAAccountAuthority> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject instance in results)
                {
                    var item = PSObjectHelper.ConvertTo<Obrotro.XenApp.Commands.XAAccountAuthority>(instance);
                    if (item != null)
                        yield return item;
                }
            }
        }
    }


    #endregion
    #region UpdateXAPrinterDriverByName

    /// <summary>
    /// This class generates the Update-XAPrinterDriver command
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class UpdateXAPrinterDriverByName : ShouldProcessCommandGeneratorBase, ICommandGenerator<System.Management.Automation.PSObject>
    {
        private string[] _ServerName;
        private bool _ServerName_set;

        /// <summary>The ServerName parameter to be used when invoking Update-XAPrinterDriver</summary>
        public string[] ServerName { get { return _ServerName; } set { _ServerName_set = true; _ServerName = value; } }

        /// <summary>
        /// Gets the command that this class is generating
        /// </summary>
        public override Command Command
        {
            get
            {
                var Command = new Command("Update-XAPrinterDriver");
                if (_ServerName_set)
                    Command.Parameters.Add("ServerName", this.ServerName);
                AddCommonParameters(Command);
                return Command;
            }
        }

        /// <summary>
        /// Parses the Update-XAPrinterDriver command output
        /// </summary>
        public IEnumerable<System.Management.Automation.PSObject> ParseResult(IEnumerable<System.Management.Automation.PSObject> results)
        {
            return results;
        }
    }


    #endregion
}
