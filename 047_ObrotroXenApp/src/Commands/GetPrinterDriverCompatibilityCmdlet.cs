using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">
    /// Get a list of client printer compatible drivers.
    /// </para>
    /// <para type="description">
    /// Get a list of client printer compatible drivers which exist within the object model.
    /// </para>
    /// </summary>
    [RelatedLink(typeof(GetPrinterCmdlet))]
    [RelatedLink(typeof(GetPrinterDriverCmdlet))]
    [Example("C:\\PS>{0}", 1)]
    [Cmdlet("Get", "XAPrinterDriverCompatibility", DefaultParameterSetName = "ByName")]
    public class GetPrinterDriverCompatibilityCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// <para type="description">
        /// Specifies one or more client driver names. The names can include wildcards. If this parameter is not specified, 
        /// the cmdlet returns a list of all client printer compatibile drivers in the farm.
        /// </para>
        /// </summary>
        [ValidateNotNullOrEmptyAttribute()]
        [Parameter(ParameterSetName = "ByName", Position = 0, ValueFromPipelineByPropertyName = true)]
        public string[] DriverName { get { return Input.DriverName; } set { Input.DriverName = value; } }

        /// <summary>
        /// <para type="description">
        /// Specifies one or more operating systems to which the driver compatibility should apply. 
        /// The version numbers should be in the format major.minor, such as 5.1.  
        /// If this parameter is not specified, the cmdlet returns a list of all client printer compatible drivers for all versions of the operating system.
        /// </para>
        /// </summary>
        [Parameter(ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        public System.Version OSVersion { get { return Input.OSVersion; } set { Input.OSVersion = value; } }

        /// <summary>
        /// <para type="description">
        /// Specifies whether the 64-bit or 32-bit version of the driver should be retrieved. 
        /// Set this value to $true for the 64-bit driver, set the value to $false for the 32-bit driver. 
        /// If this parameter is not specified, the cmdlet returns information for 64 bit drivers.
        /// </para>
        /// </summary>
        [Parameter(ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        public bool? Is64Bit { get { return Input.Is64Bit; } set { Input.Is64Bit = value; } }

        /// <summary>
        /// <para type="description">
        /// Specifies printer driver compatibility object to retrieve.A printer driver compatibility object should be 
        /// specified using this parameter when the printer driver compatibility object itself is available.
        /// </para>
        /// </summary>
        [ValidateNotNull()]
        [Parameter(ParameterSetName = "ByObject", Mandatory = true, ValueFromPipeline = true)]
        public XAPrinterDriverCompatibility[] InputObject { get { return Input.InputObject; } set { Input.InputObject = value; } }

        /// <summary>
        /// This is the backing store for all four parameters. Parameters that are not bound stay
        /// null in the request, and the instance is reused across pipeline records.
        /// </summary>
        private GetPrinterDriverCompatibilityParams Input = new GetPrinterDriverCompatibilityParams();

        #region Methods

        /// <summary>
        /// This iterator defers the service call and error check until the caller first enumerates
        /// the result.
        /// </summary>
        internal static IEnumerable<XAPrinterDriverCompatibility> EnumDrivers(ObrotroCmdletBase cmd, GetPrinterDriverCompatibilityParams input)
        {
            IPrinterTasks service = cmd.GetService<IPrinterTasks>();

            GetPrinterDriverCompatibilityResults result = service.GetPrinterDriverCompatibility(input);

            // Errors are raised before any entry is yielded.
            cmd.CheckImaError(result.ErrorItems);
            foreach (XAPrinterDriverCompatibility driver in result.Drivers)
                yield return driver;
        }

        /// <summary>
        /// Yields only the entries the user confirms. Confirmation prompts and verbose messages are
        /// keyed on DriverName. Prompts happen lazily as the caller iterates.
        /// </summary>
        internal static IEnumerable<XAPrinterDriverCompatibility> EnumShouldProcessDrivers(ObrotroCmdletBase cmd, GetPrinterDriverCompatibilityParams input)
        {
            foreach (XAPrinterDriverCompatibility printer in EnumDrivers(cmd, input))
            {
                if (cmd.ShouldProcess(printer.DriverName))
                {
                    cmd.WriteVerbose(LocalizedStrings.ProcessingPrinter(printer.DriverName));
                    yield return printer;
                }
            }
        }

        protected override void ProcessRecordInternal()
        {
            IPrinterTasks service = this.GetService<IPrinterTasks>();

            // ParameterSetName tells the service whether to use DriverName, OSVersion and Is64Bit,
            // or InputObject. Is64Bit is nullable so that "not specified" reaches the service as
            // null, distinct from $false.
            Input.ParameterSetName = this.ParameterSetName;
            var results = service.GetPrinterDriverCompatibility(Input);

            CheckImaError(results.ErrorItems);
            // Passing true writes each compatibility entry as its own pipeline object.
            WriteObject(results.Drivers, true);
        }

        #endregion
    }
}
