/*
 * Implements Set-XAConfigurationLog. Each bound parameter writes into one XAConfigurationLog held
 * in a private field. ProcessRecordInternal then sends that object, plus an optional credential,
 * to the IConfigLogTasks service. The order is: confirmation, service lookup, building the
 * request, the set call and the error check. Only with PassThru does it then read the setting back
 * from the service and write it to the pipeline. The field lives as long as the cmdlet, so a value
 * bound for one pipeline record stays in place for later records unless it is bound again.
 */
using System.Management.Automation;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Core;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Cmdlet class to set the configuration logging.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "XAConfigurationLog", SupportsShouldProcess = true)]
    [XAOutputTypeAttribute(typeof(XAConfigurationLog))]
    public class SetConfigurationLogCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// LoggingEnabled parameter.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? LoggingEnabled
        {
            get
            {
                // Every property except DatabaseUser and PassThru forwards to ConfigLogSetting, so
                // the setting object is the only place these values are kept.
                return this.ConfigLogSetting.LoggingEnabled;
            }

            set
            {
                // A setter runs only for a bound parameter, so unsupplied settings keep whatever
                // value XAConfigurationLog starts with.
                this.ConfigLogSetting.LoggingEnabled = value;
            }
        }

        /// <summary>
        /// ChangesWhileDisconnectedAllowed parameter.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ChangesWhileDisconnectedAllowed
        {
            get
            {
                return this.ConfigLogSetting.ChangesWhileDisconnectedAllowed;
            }

            set
            {
                this.ConfigLogSetting.ChangesWhileDisconnectedAllowed = value;
            }
        }

        /// <summary>
        /// CredentialsOnClearLogRequired parameter.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? CredentialsOnClearLogRequired
        {
            get
            {
                return this.ConfigLogSetting.CredentialsOnClearLogRequired;
            }

            set
            {
                this.ConfigLogSetting.CredentialsOnClearLogRequired = value;
            }
        }

        /// <summary>
        /// DatabaseType parameter. 
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public DatabaseType? DatabaseType
        {
            get
            {
                return this.ConfigLogSetting.DatabaseType;
            }

            set
            {
                // PowerShell converts a name string to the enum during binding and rejects names
                // that are not members.
                this.ConfigLogSetting.DatabaseType = value;
            }
        }

        /// <summary>
        /// AuthenticationMode parameter.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public AuthenticationMode? AuthenticationMode
        {
            get
            {
                return this.ConfigLogSetting.AuthenticationMode;
            }

            set
            {
                this.ConfigLogSetting.AuthenticationMode = value;
            }
        }

        /// <summary>
        /// DatabaseUser parameter.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("User", "Credential")]
        public PSCredential DatabaseUser
        {
            // Not part of ConfigLogSetting; it reaches the service only through param.Credential
            // below, and only when it is supplied.
            get;
            set;
        }

        /// <summary>
        /// ConnectionString parameter.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string ConnectionString
        {
            get
            {
                return this.ConfigLogSetting.ConnectionString;
            }

            set
            {
                this.ConfigLogSetting.ConnectionString = value;
            }
        }

        /// <summary>
        /// Pass thru on or off.
        /// </summary>
        [Parameter]
        public SwitchParameter PassThru
        {
            // A plain auto-property, so pass-thru is off unless the switch is given.
            get;
            set;
        }

        #region ObrotroCmdletBase Methods

        /// <summary>
        /// Processes every piece of record passed in the pipeline.
        /// Exceptions will be captured by PowerShellHelper and terminating errors will be
        /// displayed.
        /// </summary>
        protected override void ProcessRecordInternal()
        {   
            // ConfirmImpact = Medium
            if (!ShouldProcess(LocalizedStrings.Farm))
            {
                // With -WhatIf or a declined confirmation, ShouldProcess returns false and the
                // method exits before the service is even retrieved.
                return;
            }

            Obrotro.XenApp.Service.IConfigLogTasks service =
                GetService<Obrotro.XenApp.Service.IConfigLogTasks>();

            Obrotro.XenApp.Service.SetConfigurationLogParams param =
                new Obrotro.XenApp.Service.SetConfigurationLogParams();
            // Passes the same object that the parameter setters filled; it is not copied here.
            param.Setting = this.ConfigLogSetting;
            if (DatabaseUser != null)
            {
                // The credential is converted and attached only when one was bound, so without it
                // the request carries no credential from this cmdlet.
                param.Credential = DataConverter.ToObrotroCredential(DatabaseUser);
            }

            Obrotro.XenApp.Service.TaskResults results =
                service.SetConfigurationLog(param);

            // Errors are checked before pass-thru, so the read-back below happens only after
            // CheckImaError returns.
            CheckImaError(results.ErrorItems);

            if (PassThru == true)
            {
                // Reads the setting back from the service with default query parameters instead of
                // echoing ConfigLogSetting. The output therefore shows what the service holds
                // after the change, including fields this call did not set.
                Obrotro.XenApp.Service.GetConfigurationLogResults result =
                    service.GetConfigurationLog(new Obrotro.XenApp.Service.GetConfigurationLogParams());
                
                WriteObject(result.Setting);
            }
        }

        #endregion

        #region Private Members

        /// <summary>
        /// Initialized inline so that it already exists when PowerShell binds parameters. Every
        /// property setter above dereferences it and would throw NullReferenceException if it were
        /// null.
        /// </summary>
        private XAConfigurationLog ConfigLogSetting = new XAConfigurationLog();

        #endregion
    }
}
