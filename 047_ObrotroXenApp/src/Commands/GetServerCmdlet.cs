/*
 * Implements Get-XAServer, which finds servers and writes them out. The lookup can go by name,
 * published application, folder, zone, account authority, load evaluator, printer driver, worker
 * group, the local host, or given server objects. Every parameter writes to a field of the base's
 * InputParams, and the parameter set name passed to EnumServers selects which field drives the
 * query. The constructor starts in common-data-only mode, which the Full switch turns off.
 * OnlineOnly and ExplicitOnly add to the zone and worker-group lookups.
 */
namespace Obrotro.XenApp.Commands
{
    using System;
    using Obrotro.XenApp.Service;
    using System.Management.Automation;

    [CmdletAttribute(VerbsCommon.Get, "XAServer", DefaultParameterSetName = "ByName")]
    [XAOutputTypeAttribute(typeof(XAServer))]
    public class GetServerCmdlet : GetServerCmdletBase
    {
        public GetServerCmdlet()
        {
            // Defaults the query to common data only; unless -Full is bound, this flag stays true.
            InputParams.CommonDataOnly = true;
        }

        /// <summary>
        /// Optional in the default set, so Get-XAServer with no arguments binds to ByName with Name
        /// left null.
        /// </summary>
        [Alias("Name")]
        [Parameter(Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        public string[] ServerName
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

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, ParameterSetName = "ByApplicationName", ValueFromPipelineByPropertyName = true)]
        public string[] BrowserName
        {
            get
            {
                return InputParams.BrowserName;
            }
            set
            {
                InputParams.BrowserName = value;
            }
        }

        /// <summary>
        /// ValueFromPipelineByPropertyName is false, so piped objects never bind a FolderPath here,
        /// unlike the other selectors.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "ByFolderPath", ValueFromPipelineByPropertyName = false)]
        [ValidateNotNullOrEmpty]
        public string[] FolderPath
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

        [Parameter(Mandatory = true, ParameterSetName = "ByZoneName", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public String[] ZoneName
        {
            get
            {
                return InputParams.ZoneName;
            }
            set
            {
                InputParams.ZoneName = value;
            }
        }

        /// <summary>
        /// Belongs only to the ByZoneName set, so it can only be combined with ZoneName.
        /// </summary>
        [Parameter(ParameterSetName = "ByZoneName")]
        public SwitchParameter OnlineOnly
        {
            get
            {
                return InputParams.OnlineOnly;
            }
            set
            {
                InputParams.OnlineOnly = (bool)value;
            }
        }

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, ParameterSetName = "ByAccountAuthority", ValueFromPipelineByPropertyName = true)]
        public string[] AccountAuthorityName
        {
            get
            {
                return InputParams.AccountAuthorityName;
            }
            set
            {
                InputParams.AccountAuthorityName = value;
            }
        }

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, ParameterSetName = "ByLoadEvaluator", ValueFromPipelineByPropertyName = true)]
        public string[] LoadEvaluatorName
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

        [Parameter(Mandatory = true, ParameterSetName = "ByPrinterDriver", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string[] DriverName
        {
            get
            {
                return InputParams.DriverName;
            }
            set
            {
                InputParams.DriverName = value;
            }
        }

        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, ParameterSetName = "ByWorkerGroupName", ValueFromPipelineByPropertyName = true)]
        public string[] WorkerGroupName
        {
            get
            {
                return InputParams.WorkerGroupName;
            }
            set
            {
                InputParams.WorkerGroupName = value;
            }
        }

        /// <summary>
        /// Belongs only to the ByWorkerGroupName set, so it can only be combined with
        /// WorkerGroupName.
        /// </summary>
        [Parameter(ParameterSetName = "ByWorkerGroupName")]
        public SwitchParameter ExplicitOnly
        {
            get
            {
                return InputParams.ExplicitOnly;
            }
            set
            {
                InputParams.ExplicitOnly = (bool)value;
            }
        }

        /// <summary>
        /// Mandatory in ByInstance, which has no other parameters, so passing -LocalhostOnly is
        /// what selects that set. The setter also copies the value into the base's ForceLocal.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "ByInstance")]
        public SwitchParameter LocalhostOnly
        {
            get
            {
                return InputParams.LocalhostOnly;
            }
            set
            {
                InputParams.LocalhostOnly = ForceLocal = (bool)value;
            }
        }

        [ValidateNotNull]
        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        public Obrotro.XenApp.Commands.XAServer[] InputObject
        {
            get
            {
                return InputParams.InputServer;
            }
            set
            {
                InputParams.InputServer = value;
            }
        }

        /// <summary>
        /// Full is the inverse of CommonDataOnly. -Full sets the flag to false, -Full:$false sets
        /// it back to true, and the getter negates it again.
        /// </summary>
        [Parameter]
        public SwitchParameter Full
        {
            get
            {
                return !InputParams.CommonDataOnly;
            }
            set
            {
                InputParams.CommonDataOnly = !value.IsPresent;
            }
        }

        protected override void ProcessRecordInternal()
        {
            // The true argument enumerates the results, so each server is written individually.
            WriteObject(EnumServers(this, ParameterSetName), true);
        }
    }
}
