/*
 * Implements Get-XAApplication, which looks up applications and writes them to the pipeline. The
 * lookup can go by browser name, folder path, server (optionally with session IDs), worker group,
 * file type, account, load evaluator, or passed-in objects. Each parameter property reads and
 * writes a field of the base's InputParams, and the active parameter set name tells EnumApps which
 * field to query by. ProcessRecordInternal streams the results, and EnumAppsInternal lets other
 * code run the same lookup without a PowerShell pipeline.
 */
namespace Obrotro.XenApp.Commands
{
    using System;
    using System.Collections.Generic;
    using Obrotro.XenApp.Service;
    using System.Management.Automation;

    [CmdletAttribute(VerbsCommon.Get, "XAApplication", DefaultParameterSetName = "ByName")]
    [XAOutputTypeAttribute(typeof(XAApplication))]
    public class GetAppCmdlet : Obrotro.XenApp.Commands.GetAppCmdletBase
    {

        /// <summary>
        /// Not mandatory, unlike every other selector here, so the default ByName set can be
        /// invoked with no arguments at all.
        /// </summary>
        [Parameter(Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        [Alias("Name")]
        public string[] BrowserName
        {
            get
            {
                return InputParams.Name;
            }
            set
            {
                InputParams.Name = value;
            }
        }

        /// <summary>
        /// ValueFromPipelineByPropertyName is false, so a piped object's FolderPath property does
        /// not bind here, unlike the other selectors.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "ByFolderPath", ValueFromPipelineByPropertyName = false)]
        [ValidateNotNullOrEmpty]
        public String[] FolderPath
        {
            get
            {
                return InputParams.FolderPath;
            }
            set
            {
                InputParams.FolderPath = value;
            }
        }
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, ParameterSetName = "ByServerName", ValueFromPipelineByPropertyName = true)]
        public String[] ServerName
        {
            get
            {
                return InputParams.Server;
            }
            set
            {
                InputParams.Server = value;
            }
        }
        [Parameter(Mandatory = true, ParameterSetName = "ByWorkerGroupName", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public String[] WorkerGroupName
        {
            get
            {
                return InputParams.WorkerGroup;
            }
            set
            {
                InputParams.WorkerGroup = value;
            }
        }
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, ParameterSetName = "ByFileType", ValueFromPipelineByPropertyName = true)]
        public String[] FileTypeName
        {
            get
            {
                return InputParams.FileTypeName;
            }
            set
            {
                InputParams.FileTypeName = value;
            }
        }
        [Alias("Account")]
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, ParameterSetName = "ByAccount", ValueFromPipelineByPropertyName = true)]
        public String[] AccountDisplayName
        {
            get
            {
                // Accounts are held in InputParams as XA account objects, not strings. The getter
                // and setter convert in each direction through DataConverter.
                return DataConverter.GetInputStringsFromXAAccounts(InputParams.Account);
            }
            set
            {
                InputParams.Account = DataConverter.GetXAAccountsFromInputStrings(value);
            }
        }
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, ParameterSetName = "ByLoadEvaluator", ValueFromPipelineByPropertyName = true)]
        public String[] LoadEvaluatorName
        {
            get
            {
                return InputParams.LoadEvaluatorName;
            }
            set
            {
                InputParams.LoadEvaluatorName = value;
            }
        }

        /// <summary>
        /// Belongs only to the ByServerName set and is optional there, so it can only be supplied
        /// together with ServerName.
        /// </summary>
        [Parameter(ParameterSetName = "ByServerName", ValueFromPipelineByPropertyName = true)]
        public Int32[] SessionId
        {
            get
            {
                return InputParams.Session;
            }
            set
            {
                InputParams.Session = value;
            }
        }

        [Parameter]
        public SwitchParameter LocalhostOnly
        {
            get
            {
                return InputParams.LocalhostOnly;
            }
            set
            {
                // The chained assignment stores the switch both in InputParams and in the base's
                // ForceLocal, so the two values are set together.
                InputParams.LocalhostOnly = ForceLocal = (bool)value;
            }
        }

        [ValidateNotNull]
        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        public Obrotro.XenApp.Commands.XAApplication[] InputObject
        {
            get
            {
                return InputParams.InputApp;
            }
            set
            {
                InputParams.InputApp = value;
            }
        }

        protected override void ProcessRecordInternal()
        {
            // The true argument makes PowerShell enumerate the returned sequence and write each
            // application as its own object rather than one collection.
            WriteObject(EnumApps(this, ParameterSetName), true);
        }
        /// <summary>
        /// Builds a throwaway GetAppCmdlet, fills its parameters as a caller would, and runs
        /// EnumApps with the supplied error handler instead of a pipeline.
        /// </summary>
        internal static IEnumerable<XAApplication> EnumAppsInternal(IErrorHandler handler, string path, string name)
        {
            GetAppCmdlet cmdlet = new GetAppCmdlet();
            if (path != null)
            {
                cmdlet.FolderPath = new string[] { path };
            }
            if (name != null)
            {
                cmdlet.BrowserName = new string[] { name };
            }
            // A non-null name selects ByName, otherwise ByFolderPath. For example, path "Apps"
            // with name null queries that folder. Path "Apps" with name "Calc" stores both values
            // but queries ByName. With both null, ByFolderPath runs with no folder set.
            return cmdlet.EnumApps(handler, name == null ? "ByFolderPath" : "ByName");
        }
    }
}
