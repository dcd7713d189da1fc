namespace Obrotro.XenApp.Sdk
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.CodeDom.Compiler;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using Obrotro.Management.Automation;
    using Obrotro.XenApp.Commands;
    
    
    /// <summary>
    /// Class for running the command 'Set-XAConfigurationLog':
    /// Configures configuration logging.
    /// </summary>
    [GeneratedCode("CommandGeneratorGenerator.tt", "1.0.0.0")]
    public class SetXAConfigurationLog : ShouldProcessCommandGeneratorBase, ICommandGenerator<XAConfigurationLog>
    {
        private Nullable<bool> _LoggingEnabled;
        private bool _LoggingEnabled_set;
        
        private Nullable<bool> _ChangesWhileDisconnectedAllowed;
        private bool _ChangesWhileDisconnectedAllowed_set;
        
        private Nullable<bool> _CredentialsOnClearLogRequired;
        private bool _CredentialsOnClearLogRequired_set;
        
        private Nullable<DatabaseType> _DatabaseType;
        private bool _DatabaseType_set;
        
        private Nullable<AuthenticationMode> _AuthenticationMode;
        private bool _AuthenticationMode_set;
        
        private PSCredential _DatabaseUser;
        private bool _DatabaseUser_set;
        
        private string _ConnectionString;
        private bool _ConnectionString_set;
        
        private Nullable<bool> _PassThru;
        private bool _PassThru_set;
        
        /// <summary>
        /// Gets or sets the LoggingEnabled.
        /// Enables or disables logging. The parameter is required if any other parameters needs to be changed.
        /// </summary>
        public Nullable<bool> LoggingEnabled
        {
            get
            {
                return this._LoggingEnabled;
            }
            set
            {
                this._LoggingEnabled_set = true;
                this._LoggingEnabled = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the ChangesWhileDisconnectedAllowed.
        /// Enables configuration logging to Microsoft SQL Server Express when Microsoft SQL Server is unavailable. The parameter is required if the databaseType parameter is set to False.
        /// </summary>
        public Nullable<bool> ChangesWhileDisconnectedAllowed
        {
            get
            {
                return this._ChangesWhileDisconnectedAllowed;
            }
            set
            {
                this._ChangesWhileDisconnectedAllowed_set = true;
                this._ChangesWhileDisconnectedAllowed = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the CredentialsOnClearLogRequired.
        /// Requires administrators to enter credentials to clear the log.
        /// 
        /// </summary>
        public Nullable<bool> CredentialsOnClearLogRequired
        {
            get
            {
                return this._CredentialsOnClearLogRequired;
            }
            set
            {
                this._CredentialsOnClearLogRequired_set = true;
                this._CredentialsOnClearLogRequired = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the DatabaseType.
        /// Select the Microsoft SQL Server database type to connect to.
        /// </summary>
        public Nullable<DatabaseType> DatabaseType
        {
            get
            {
                return this._DatabaseType;
            }
            set
            {
                this._DatabaseType_set = true;
                this._DatabaseType = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the AuthenticationMode.
        /// Specify whether to log on with Microsoft Windows Credentials or SQL Server credentials.
        /// </summary>
        public Nullable<AuthenticationMode> AuthenticationMode
        {
            get
            {
                return this._AuthenticationMode;
            }
            set
            {
                this._AuthenticationMode_set = true;
                this._AuthenticationMode = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the DatabaseUser.
        /// Provide Microsoft SQL Server Credentials.
        /// </summary>
        public PSCredential DatabaseUser
        {
            get
            {
                return this._DatabaseUser;
            }
            set
            {
                this._DatabaseUser_set = true;
                this._DatabaseUser = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the ConnectionString.
        /// Specifies the connection string to connect to a Microsoft SQL Server database.
        /// </summary>
        public string ConnectionString
        {
            get
            {
                return this._ConnectionString;
            }
            set
            {
                this._ConnectionString_set = true;
                this._ConnectionString = value;
            }
        }
        
        /// <summary>
        /// Gets or sets the PassThru.
        /// When specified, runs the cmdlet in pipeline mode, passing the configuration logging data to the next cmdlet in the pipeline.
        /// </summary>
        public Nullable<bool> PassThru
        {
            get
            {
                return this._PassThru;
            }
            set
            {
                this._PassThru_set = true;
                this._PassThru = value;
            }
        }
        
        /// <summary>
        /// Gets the Powershell command instance.
        /// </summary>
        public override Command Command
        {
            get
            {
                Command command = new Command("Set-XAConfigurationLog");
                if (_LoggingEnabled_set)
                {
                    command.Parameters.Add("LoggingEnabled", this.LoggingEnabled);
                }
                if (_ChangesWhileDisconnectedAllowed_set)
                {
                    command.Parameters.Add("ChangesWhileDisconnectedAllowed", this.ChangesWhileDisconnectedAllowed);
                }
                if (_CredentialsOnClearLogRequired_set)
                {
                    command.Parameters.Add("CredentialsOnClearLogRequired", this.CredentialsOnClearLogRequired);
                }
                if (_DatabaseType_set)
                {
                    command.Parameters.Add("DatabaseType", (this.DatabaseType == null) ? null : this.DatabaseType.ToString());
                }
                if (_AuthenticationMode_set)
                {
                    command.Parameters.Add("AuthenticationMode", (this.AuthenticationMode == null) ? null : this.AuthenticationMode.ToString());
                }
                if (_DatabaseUser_set)
                {
                    command.Parameters.Add("DatabaseUser", this.DatabaseUser);
                }
                if (_ConnectionString_set)
                {
                    command.Parameters.Add("ConnectionString", this.ConnectionString);
                }
                if (_PassThru_set)
                {
                    command.Parameters.Add("PassThru", this.PassThru);
                }
                this.AddCommonParameters(command);
                return command;
            }
        }
        
        /// <summary>
        /// Method which will parse/convert the result from PowerShell command into .NET types
        /// </summary>
        public IEnumerable<XAConfigurationLog> ParseResult(IEnumerable<PSObject> results)
        {
            if (results != null)
            {
                foreach (PSObject result in results)
                {
                    XAConfigurationLog converted = PSObjectHelper.ConvertTo<XAConfigurationLog>(result);
                    if (converted != null)
                    {
                        yield return converted;
                    }
                }
            }
        }
    }
}
