/*
 * Creates an auto-replication entry for one printer driver on a source server, then lists the
 * entries that result. ProcessRecordInternal resolves the driver by name or from a piped driver
 * object through GetPrinterDriverCmdlet.EnumShouldProcessDrivers and keeps only the first match,
 * so a wildcard that matches several drivers registers just one per record. The service returns
 * names in PassthruItems, and EnumDrivers looks those names up on SourceServerName to write the
 * created entries.
 */
using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Core;
namespace Obrotro.XenApp.Commands
{
    [CmdletAttribute(VerbsCommon.New, "XAAutoReplicatedPrinterDriver", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [Example("C:\\PS>{0} -DriverName DRIVER1 -ServerName SERVER1", 1)]
    [RelatedLink(typeof(GetAutoReplicatedPrinterDriverCmdlet))]
    [RelatedLink(typeof(RemoveAutoReplicatedPrinterDriverCmdlet))]
    public class NewAutoReplicatedPrinterDriverCmdlet : ObrotroCmdletBase
    {
        #region Client Printer Parameters
        
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        [ValidateNotNullOrEmpty]
        [AcceptWildcardAttribute]
        public string DriverName { get; set; }
        [Parameter(ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        public Version OSVersion { get; set; }
        [Parameter(ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        public bool? Is64Bit { get; set; }
        [Parameter(ParameterSetName = "ByObject", ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAPrinterDriver InputObject { get; set; }
        [Parameter(Position = 1, Mandatory = true, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcardAttribute]
        public string SourceServerName { get; set; }
        [Parameter]
        public SwitchParameter Overwrite { get; set; }
        #endregion

        /// <summary>
        /// Reads the auto-replicated entries for the given names on one server and writes each as
        /// its own pipeline object. ParameterSetName is fixed to ByName because only names are
        /// supplied. Service errors go to CheckImaError before anything is written.
        /// </summary>
        void EnumDrivers(string[] driverName, string serverName)
        {
            IPrinterTasks service = GetService<IPrinterTasks>();
           
            GetAutoReplicatedPrinterDriverParams getInput = new GetAutoReplicatedPrinterDriverParams
            {
                ParameterSetName = "ByName",
                DriverName = driverName,
                ServerName = serverName
            };
            GetAutoReplicatedPrinterDriverResults getResults = service.GetAutoReplicatedPrinterDriver(getInput);
            CheckImaError(getResults.ErrorItems);
            WriteObject(getResults.Drivers, true);
        }

        protected override void ProcessRecordInternal()
        {
            // Both DriverName and InputObject are wrapped whichever parameter set is active, and
            // ParameterSetName is passed so the helper knows which one was bound.
            GetPrinterDriverParams gpdInput = new GetPrinterDriverParams
            {
                ParameterSetName = ParameterSetName,
                DriverName = new string[] { DriverName },
                InputDriver = new XAPrinterDriver[] { InputObject },
            };

            // If the lookup yields nothing, drv_obj is null and the record ends without a service
            // call.
            XAPrinterDriver drv_obj = GetPrinterDriverCmdlet.EnumShouldProcessDrivers(this, gpdInput).FirstOrDefault();
            if (drv_obj == null)
                return;

            IPrinterTasks service = GetService<IPrinterTasks>();

            NewAutoReplicatedPrinterDriverParams input = new NewAutoReplicatedPrinterDriverParams
            {
                Driver = new[] { new XAAutoReplicatedPrinterDriver
                {
                    // The resolved driver's name is sent rather than the typed value, so a pattern
                    // such as DRIV* becomes the concrete name of the first match.
                    ServerName = SourceServerName,
                    DriverName = drv_obj.DriverName,
                    Overwrite = Overwrite
                } },
                ParameterSetName = ParameterSetName
            };

            TaskResults results = service.NewAutoReplicatedPrinterDriver(input);
            CheckImaError(results.ErrorItems);
            // PassthruItems are treated as driver names and are read back from SourceServerName,
            // the same server the entry was created for.
            EnumDrivers(results.PassthruItems, SourceServerName);
        }
    }
}
