using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">
    /// Get a list of client printers.
    /// </para>
    /// <para type="description">
    /// Get a list of client printers which exist within the client printer object model.
    /// </para>
    /// </summary>
    [RelatedLink(typeof(GetPrinterCmdlet))]
    [RelatedLink(typeof(GetPrinterDriverCmdlet))]
    [Example("C:\\PS>{0}", 1)]
    [Cmdlet("Get", "XAClientPrinter", DefaultParameterSetName = "ByName")]
    public class GetClientPrinterCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// <para type="description">
        /// Specifies one or more client printer names. 
        /// The names can include wildcards. If this parameter is not specified, the cmdlet returns a list of all client printers in the farm.
        /// </para>
        /// </summary>
        [Parameter(ParameterSetName = "ByName", Position = 0, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmptyAttribute()]
        public string[] ClientName { get { return Input.ClientName; } set { Input.ClientName = value; } }

        /// <summary>
        /// <para type="description">
        /// Specifies the client printer object to retrieve. 
        /// A client printer object should be specified using this parameter when the client printer object itself is available.
        /// </para>
        /// </summary>
        [ValidateNotNull()]
        [Parameter(ParameterSetName = "ByObject", Mandatory = true, ValueFromPipeline = true)]
        public XAClientPrinter[] InputObject { get { return Input.InputObject; } set { Input.InputObject = value; } }

        /// <summary>
        /// This is the backing store for both parameters, filled by binding and reused for every
        /// pipeline record.
        /// </summary>
        private GetClientPrinterParams Input = new GetClientPrinterParams();

        #region Methods

        /// <summary>
        /// This is not an iterator, so unlike the other Enum helpers the service call and error
        /// check run as soon as it is called. The returned collection is the service result itself.
        /// </summary>
        internal static IEnumerable<XAClientPrinter> EnumPrinters(ObrotroCmdletBase cmd, GetClientPrinterParams input)
        {
            IPrinterTasks service = cmd.GetService<IPrinterTasks>();

            GetClientPrinterResults result = service.GetClientPrinter(input);

            cmd.CheckImaError(result.ErrorItems);
            return result.Printers;
        }

        /// <summary>
        /// Because this is an iterator, the EnumPrinters call happens on the first MoveNext. Only
        /// printers confirmed by ClientName are yielded.
        /// </summary>
        internal static IEnumerable<XAClientPrinter> EnumShouldProcessPrinters(ObrotroCmdletBase cmd, GetClientPrinterParams input)
        {
            foreach (XAClientPrinter printer in EnumPrinters(cmd, input))
            {
                if (cmd.ShouldProcess(printer.ClientName))
                {
                    // The verbose message is written only for confirmed printers.
                    cmd.WriteVerbose(LocalizedStrings.ProcessingPrinter(printer.ClientName));

                    yield return printer;
                }
            }
        }

        protected override void ProcessRecordInternal()
        {
            IPrinterTasks service = this.GetService<IPrinterTasks>();

            Input.ParameterSetName = this.ParameterSetName;
            var results = service.GetClientPrinter(Input);

            CheckImaError(results.ErrorItems);
            // Passing true writes each printer as its own pipeline object.
            WriteObject(results.Printers, true);
        }

        #endregion
    }
}
