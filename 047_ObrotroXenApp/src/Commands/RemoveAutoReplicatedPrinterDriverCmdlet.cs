/*
 * Removes drivers from the auto-replicated printer driver list. Each record first asks the printer
 * service for the matching drivers, either by driver and server name or by the given objects. It
 * keeps the drivers the user confirms and sends only those back to the service for removal. With
 * PassThru, each driver name the service reports is matched against the confirmed drivers and the
 * first match is written.
 */
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Core;

namespace Obrotro.XenApp.Commands
{
    [XAOutputTypeAttribute(typeof(XAAutoReplicatedPrinterDriver))]
    [Cmdlet(VerbsCommon.Remove, "XAAutoReplicatedPrinterDriver", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    public class RemoveAutoReplicatedPrinterDriverCmdlet : ObrotroCmdletBase
    {
        #region Parameters

        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty()]
        public string[] DriverName { get; set; }

        [Parameter(Mandatory = true, Position = 1, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty()]
        public string ServerName { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        [ValidateNotNull()]
        public XAAutoReplicatedPrinterDriver[] InputObject { get; set; }

        [Parameter]
        public SwitchParameter PassThru { get; set; }
        #endregion

        #region Private helper methods
        /// <summary>
        /// Looks up drivers with the bound parameters and reports lookup errors, then yields
        /// lazily. ShouldProcess and the verbose message run only as the caller enumerates.
        /// </summary>
        private IEnumerable<XAAutoReplicatedPrinterDriver> EnumShouldProcessDrivers()
        {
            var conn = GetService<IPrinterTasks>();

            var taskParams = new GetAutoReplicatedPrinterDriverParams
            {
                ParameterSetName = ParameterSetName,
                DriverName = DriverName,
                ServerName = ServerName,
                InputObject = InputObject
            };

            GetAutoReplicatedPrinterDriverResults results = conn.GetAutoReplicatedPrinterDriver(taskParams);
            CheckImaError(results.ErrorItems);

            foreach (var item in results.Drivers)
                if (ShouldProcess(item.DriverName))
                {
                    WriteVerbose(LocalizedStrings.ProcessingServerDriver(item.DriverName, item.ServerName));
                    yield return item;
                }
        }
        #endregion

        #region Override methods
        protected override void ProcessRecordInternal()
        {
            var conn = GetService<IPrinterTasks>();

            // A fresh parameter object holds only the set name, because the search fields are not
            // copied and removal works from the resolved objects alone.
            var taskParams = new GetAutoReplicatedPrinterDriverParams
            {
                ParameterSetName = ParameterSetName
            };

            // ToArray forces the whole lookup and every confirmation before any removal, so the
            // array holds exactly the drivers to remove.
            var drivers = EnumShouldProcessDrivers().ToArray();
            if (drivers.Length == 0)
                return;

            taskParams.InputObject = drivers.Select(drv => drv).ToArray();

            TaskResults results = conn.RemoveAutoReplicatedPrinterDriver(taskParams);
            CheckImaError(results.ErrorItems);

            if (PassThru)
                foreach (var driverName in results.PassthruItems)
                {
                    var temp = drivers.Where(p => p.DriverName == driverName).FirstOrDefault();
                    // A reported name that matches no confirmed driver is skipped.
                    if (temp != null)
                        WriteObject(temp);
                }
        }

        #endregion
    }
}
