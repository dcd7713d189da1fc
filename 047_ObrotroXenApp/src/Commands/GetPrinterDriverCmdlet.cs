using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the printer drivers of the farm by name (all of them by default), those installed on
    /// the servers named, or as the driver objects given.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.PrinterDriver, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XAPrinterDriver))]
    [Example("C:\\PS>{0}", 1)]
    [RelatedLink(typeof(ReplicatePrinterDriverCmdlet))]
    [RelatedLink(typeof(GetAutoReplicatedPrinterDriverCmdlet))]
    public class GetPrinterDriverCmdlet : ObrotroCmdletBase
    {
        private readonly GetPrinterDriverParams input = new GetPrinterDriverParams();

        [Parameter(Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        public string[] DriverName
        {
            get { return input.DriverName; }
            set { input.DriverName = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.ServerName, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string[] ServerName
        {
            get { return input.ServerName; }
            set { input.ServerName = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAPrinterDriver[] InputObject
        {
            get { return input.InputDriver; }
            set { input.InputDriver = value; }
        }

        protected override void ProcessRecordInternal()
        {
            input.ParameterSetName = ParameterSetName;
            WriteObject(EnumDrivers(this, this, input), true);
        }

        private static IEnumerable<XAPrinterDriver> EnumDrivers(ObrotroCmdletBase cmdlet, IErrorHandler handler, GetPrinterDriverParams input)
        {
            GetPrinterDriverResults results = cmdlet.GetService<IPrinterTasks>().GetPrinterDriver(input);
            handler.CheckImaError(results.ErrorItems);
            return results.Drivers;
        }

        /// <summary>
        /// The drivers the query selects (driver objects given are taken as they are) that the
        /// cmdlet's ShouldProcess confirms.
        /// </summary>
        internal static IEnumerable<XAPrinterDriver> EnumShouldProcessDrivers(ObrotroCmdletBase cmdlet, GetPrinterDriverParams input)
        {
            IEnumerable<XAPrinterDriver> drivers = input.ParameterSetName == ObrotroParameterSets.Object
                ? input.InputDriver
                : EnumDrivers(cmdlet, cmdlet, input);
            foreach (XAPrinterDriver driver in drivers)
            {
                if (driver != null && cmdlet.ShouldProcess(driver.DriverName))
                {
                    yield return driver;
                }
            }
        }

        /// <summary>
        /// The drivers of that name, or all of them, for callers outside the pipeline such as the
        /// provider.
        /// </summary>
        internal static IEnumerable<XAPrinterDriver> EnumDriversInternal(IErrorHandler handler, string name)
        {
            var cmdlet = new GetPrinterDriverCmdlet();
            var input = new GetPrinterDriverParams { ParameterSetName = ObrotroParameterSets.Name };
            if (name != null)
            {
                input.DriverName = new string[] { name };
            }
            return EnumDrivers(cmdlet, handler, input);
        }
    }
}
