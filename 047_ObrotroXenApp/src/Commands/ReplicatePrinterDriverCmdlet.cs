/*
 * Copies one or more printer drivers from a source server to target servers and can write the
 * copied drivers back. ProcessRecordInternal resolves names or piped driver objects through
 * EnumShouldProcessDrivers. It sends only the resolved DriverName values, with the source, the
 * targets and the Overwrite flag, in one ReplicatePrinterDriverParams. It then checks the errors
 * and, with PassThru, matches the returned names to the resolved drivers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Core;
namespace Obrotro.XenApp.Commands
{
    [CmdletAttribute("Replicate", "XAPrinterDriver", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [Example("C:\\PS>{0} -DriverName DRIVER1 -SourceServerName SERVER1 -TargetServerName SERVER2, SERVER3", 1)]
    [RelatedLink(typeof(GetPrinterDriverCmdlet))]
    [RelatedLink(typeof(GetAutoReplicatedPrinterDriverCmdlet))]
    [RelatedLink(typeof(NewAutoReplicatedPrinterDriverCmdlet))]
    [RelatedLink(typeof(RemoveAutoReplicatedPrinterDriverCmdlet))]
    public class ReplicatePrinterDriverCmdlet : ObrotroCmdletBase
    {
        #region Client Printer Parameters
        
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        [ValidateNotNullOrEmpty]
        [AcceptWildcardAttribute]
        public string[] DriverName { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Version OSVersion { get; set; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? Is64Bit { get; set; }

        [Parameter(ParameterSetName = "ByObject", Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAPrinterDriver[] InputObject { get; set; }

        [Parameter(Position = 1, Mandatory = true, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string SourceServerName { get; set; }

        /// <summary>
        /// Accepts several servers. Through the ServerName alias, piped objects that carry a
        /// ServerName property bind here by property name.
        /// </summary>
        [Parameter(Position = 2, Mandatory = true, ValueFromPipelineByPropertyName = true)]
        [Alias("ServerName")]
        [ValidateNotNullOrEmpty]
        public string[] TargetServerName { get; set; }

        [Parameter]
        public SwitchParameter Overwrite { get; set; }

        [Parameter]
        public SwitchParameter PassThru { get; set; }
            
        #endregion
        
        /// <summary>
        /// Resolves names or piped objects through the driver-listing cmdlet's shared helper, so
        /// wildcards select drivers the same way there and here. Farm drivers carry no OS version
        /// or bitness, so OSVersion and Is64Bit narrow nothing. This cmdlet makes no ShouldProcess
        /// call of its own.
        /// </summary>
        IEnumerable<XAPrinterDriver> EnumShouldProcessDrivers()
        {
            GetPrinterDriverParams input = new GetPrinterDriverParams
            {
                ParameterSetName = ParameterSetName,
                DriverName = DriverName,
                InputDriver = InputObject
            };

            return GetPrinterDriverCmdlet.EnumShouldProcessDrivers(this, input);
        }

        protected override void ProcessRecordInternal()
        {
            IPrinterTasks service = GetService<IPrinterTasks>();

            // Only ParameterSetName is set up front. The remaining fields are filled once at least
            // one driver has resolved.
            ReplicatePrinterDriverParams input = new ReplicatePrinterDriverParams
            {
                ParameterSetName = ParameterSetName
            };

            // Materialised once so that the same resolved drivers feed both the request and the
            // PassThru matching.
            XAPrinterDriver[] drivers = EnumShouldProcessDrivers().ToArray();
            if (drivers.Length == 0)
                return;

            // Wildcards are expanded here: if DRIVER* resolves to DRIVER1 and DRIVER2, both
            // concrete names are sent in a single call.
            input.Driver = drivers.Select(d => d.DriverName).ToArray();
            input.SourceServerName = SourceServerName;
            input.TargetServerName = TargetServerName;
            // The switch becomes a plain true or false for the request, and it is false when
            // -Overwrite is omitted.
            input.Overwrite = Overwrite;

            TaskResults results = service.ReplicatePrinterDriver(input);
            CheckImaError(results.ErrorItems);
            if (PassThru)
            {
                foreach (string driverName in results.PassthruItems)
                {
                    var name = driverName;
                    // Each returned name writes the first resolved driver with that name. Names
                    // that are not among the resolved drivers produce no output.
                    XAPrinterDriver xapd = drivers.Where(p => p.DriverName == name).FirstOrDefault();
                    if (xapd != null)
                        WriteObject(xapd);
                }
            }

        }
    }
}
