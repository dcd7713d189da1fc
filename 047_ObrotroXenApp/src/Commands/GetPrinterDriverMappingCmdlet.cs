using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;
using Obrotro.Commands.HelpGenerator.Attributes;
namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">
    /// Get a list of client printer driver mappings.
    /// </para>
    /// <para type="description">
    /// Get a list of client printer driver mappings which exist within the client printer object model.
    /// </para>
    /// </summary>
    [RelatedLink(typeof(GetPrinterCmdlet))]
    [RelatedLink(typeof(GetPrinterDriverCmdlet))]
    [Example("C:\\PS>{0}", 1)]
    [Cmdlet("Get", "XAPrinterDriverMapping", DefaultParameterSetName = "ByName")]
    public class GetPrinterDriverMappingCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// <para type="description">
        /// Specifies one or more client driver names. 
        /// The names can include wildcards.
        /// If this parameter is not specified, the cmdlet returns a list of all client printer driver mappings in the farm.
        /// </para>
        /// </summary>
        [Parameter(ParameterSetName = "ByName", Position = 0, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmptyAttribute()]
        public string[] ClientDriverName { get { return Input.ClientDriverName; } set { Input.ClientDriverName = value; } }

        /// <summary>
        /// <para type="description">
        /// Specifies the client driver mapping object to retrieve. 
        /// A client driver mapping object should be specified using this parameter when the client driver mapping object 
        /// itself is available.
        /// </para>
        /// </summary>
        [ValidateNotNull()]
        [Parameter(ParameterSetName = "ByObject", Mandatory = true, ValueFromPipeline = true)]
        public XAPrinterDriverMapping[] InputObject { get { return Input.InputObject; } set { Input.InputObject = value; } }

        /// <summary>
        /// This is the backing store for both parameters, so bound values go straight into the
        /// service request and persist across pipeline records.
        /// </summary>
        private GetPrinterDriverMappingParams Input = new GetPrinterDriverMappingParams();

        #region Methods

        /// <summary>
        /// This is an iterator for use by other cmdlets. The service call and error check run only
        /// when the caller first enumerates the result, not when this method is called.
        /// </summary>
        internal static IEnumerable<XAPrinterDriverMapping> EnumDrivers(ObrotroCmdletBase cmd, GetPrinterDriverMappingParams input)
        {
            IPrinterTasks service = cmd.GetService<IPrinterTasks>();

            GetPrinterDriverMappingResults result = service.GetPrinterDriverMapping(input);

            // Errors are raised before any driver is yielded, so a failed lookup produces no
            // partial output.
            cmd.CheckImaError(result.ErrorItems);
            foreach (XAPrinterDriverMapping driver in result.Drivers)
                yield return driver;
        }

        /// <summary>
        /// Yields only the mappings the user confirms. Prompts happen as the caller iterates, so a
        /// caller must materialise the sequence if it wants every confirmation before acting.
        /// </summary>
        internal static IEnumerable<XAPrinterDriverMapping> EnumShouldProcessDrivers(ObrotroCmdletBase cmd, GetPrinterDriverMappingParams input)
        {
            foreach (XAPrinterDriverMapping driver in EnumDrivers(cmd, input))
            {
                if (cmd.ShouldProcess(driver.ClientDriverName))
                {
                    // The verbose message is written only for confirmed mappings.
                    cmd.WriteVerbose(LocalizedStrings.ProcessingDriver(driver.ClientDriverName));
                    yield return driver;
                }
            }
        }
        protected override void ProcessRecordInternal()
        {
            IPrinterTasks service = this.GetService<IPrinterTasks>();

            Input.ParameterSetName = this.ParameterSetName;
            var results = service.GetPrinterDriverMapping(Input);

            CheckImaError(results.ErrorItems);
            // Passing true writes each mapping as its own pipeline object.
            WriteObject(results.Drivers, true);
        }

        #endregion
    }
}
