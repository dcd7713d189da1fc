/*
 * Implements Start-XAPrinterDriverReplication. Driver names are resolved through
 * GetPrinterDriverCmdlet's static EnumShouldProcessDrivers helper. One ReplicatePrinterDriver call
 * then passes those drivers, the optional source server and every listed target server to the
 * service. Errors are checked after the call, and with PassThru the reported driver names are
 * echoed back as strings.
 */
namespace Obrotro.XenApp.Commands
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Collections;
    using System.Management.Automation;
    using Obrotro.XenApp.Commands;
    using Obrotro.XenApp.Service;
    using Obrotro.XenApp.Core;

    [CmdletAttribute(VerbsLifecycle.Start, "XAPrinterDriverReplication", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [XAOutputTypeAttribute(typeof(string))]
    public class StartPrinterDriverReplicationCmdlet : ObrotroCmdletBase
    {
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        public string[] DriverName
        {
            get;set;
        }

        /// <summary>
        /// Optional; when not given, null is passed as SourceServerName in the request.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string SourceServerName
        {
            get;set;
        }

        [ValidateNotNullOrEmpty]
        [Alias("ServerName")]
        [Parameter(Mandatory = true, Position = 1, ValueFromPipelineByPropertyName=true)]
        public string[] TargetServerName
        {
            get;set;
        }

        [ValidateNotNullOrEmpty]
        [Parameter]
        public SwitchParameter Overwrite
        {
            get;set;
        }

        [Parameter]
        public SwitchParameter PassThru
        {
            get;set;
        }

        /// <summary>
        /// Builds GetPrinterDriverParams from this cmdlet's own parameter set name and driver
        /// names, so the Get cmdlet's static enumerator does the selection for this cmdlet.
        /// </summary>
        private IEnumerable<XAPrinterDriver> EnumShouldProcessDrivers()
        {
            GetPrinterDriverParams ps = new GetPrinterDriverParams();
            ps.ParameterSetName = ParameterSetName;
            ps.DriverName = DriverName;
            return GetPrinterDriverCmdlet.EnumShouldProcessDrivers(this, ps);
        }

        protected override void ProcessRecordInternal()
        {
            var gas = GetService<IPrinterTasks>();

            ReplicatePrinterDriverParams ps = new ReplicatePrinterDriverParams();
            ps.ParameterSetName = ParameterSetName;
            // Only the names are kept, because the replication request takes strings; ToArray lets
            // the count be tested.
            string[] drivers = EnumShouldProcessDrivers().Select(d => d.DriverName).ToArray();
            // If no drivers were selected, return without contacting the service.
            if (drivers.Length == 0)
            {
                return;
            }
            ps.Driver = drivers;
            ps.SourceServerName = SourceServerName;
            ps.TargetServerName = TargetServerName;
            ps.Overwrite = (bool)Overwrite;
            TaskResults rs = gas.ReplicatePrinterDriver(ps);

            CheckImaError(rs.ErrorItems);
            if (PassThru)
            {
                foreach (string name in rs.PassthruItems)
                {
                    // Only reported names that also appear in the requested list are written, in
                    // the service's order, and == compares case-sensitively. For example,
                    // requested {D1, D2} and reported {D2, X} writes only D2.
                    string driver = drivers.Where(p=>p == name).FirstOrDefault();
                    if (driver != null)
                    {
                        WriteObject(driver);
                    }
                }
            }
        }
    }
}
