using System.Collections.Generic;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;
using PM = System.Management.Automation;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">Gets printer objects from the XenApp farm.</para>
    /// <para type="description">This cmdlet enumerates printer objects from a XenApp farm.  You can limit the enumeration to printers of specific
    /// printer servers by using <strong>ServerName</strong> or <strong>InputObject</strong>.</para>
    /// </summary>
    /// 
    [PM.Cmdlet(PM.VerbsCommon.Get, "XAPrinter", DefaultParameterSetName = "ByName")]
    [Example("C:\\PS>{0}", 1)]
    [RelatedLink(typeof(ImportPrintServerCmdlet))]
    [RelatedLink(typeof(RemovePrintServerCmdlet))]
    [RelatedLink(typeof(UpdatePrinterCmdlet))]
    public class GetPrinterCmdlet : ObrotroCmdletBase
    {
        #region Parameters

        /// <summary>
        /// The names of the printers to get. Wildcards are accepted.
        /// </summary>
        /// 
        /// <para type="description">The name of a printer to retrieve. You can also pass a name of a client printer to retrieve the server's matching printers. You can pass in "User_" to retrieve the server's auto-created printers. You can specify multiple printers by specifying an array of printer names or using a wildcard string. Printer names must begin with "User_", "Client_", "Local_", "##", or "\\".</para>
        [PM.Parameter(Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        [PM.ValidateNotNullOrEmpty]
        public string[] PrinterName { get { return _input.PrinterName; } set { _input.PrinterName = value; } }

        /// <summary>
        /// The printers to get.
        /// </summary>
        ///
        /// <para type="description">By passing an instance of <see cref="XAPrinter">XAPrinter</see>, you can specify the printer 
        /// of which to get printer settings.</para>
        [PM.Parameter(Mandatory = true, ParameterSetName = "ByObject", ValueFromPipeline = true)]
        [PM.ValidateNotNull]
        public XAPrinter[] InputObject { get { return _input.InputObject; } set { _input.InputObject = value; } }

        #endregion

        #region Cmdlet Code

        /// <summary>Enumerates printers using parameters specified in this instance.</summary>
        /// <returns>Printers, or <c>null</c> if no matching printers were found.</returns>        
        private IEnumerable<XAPrinter> EnumPrinters()
        {
            // This cmdlet acts as its own error handler and passes the parameter set that binding
            // selected.
            return EnumPrinters(this, ParameterSetName);
        }

        /// <summary>Enumerates printers using specified parameters.</summary>
        /// <returns>Printers, or <c>null</c> if no matching printers were found.</returns>        
        private IEnumerable<XAPrinter> EnumPrinters(IErrorHandler handler, string parameterSet)
        {
            var imaPrint = GetService<IPrinterTasks>();

            // _input is the request that the parameter properties fill directly. Setting the
            // parameter set name tells the service whether to read PrinterName or InputObject from
            // it.
            _input.ParameterSetName = parameterSet;
            var result = imaPrint.GetPrinter(_input);
            handler.CheckImaError(result.ErrorItems);

            return result.Printers;
        }

        /// <summary>Helper method for UI to enumerate printers in XenApp.</summary>
        /// <param name="handler">Error handler</param>
        /// <param name="name">Name of the printer to enumerate, or <c>null</c> to enumerate all printers.</param>
        /// <returns>List of printers.</returns>
        internal static IEnumerable<XAPrinter> EnumPrintersInternal(IErrorHandler handler, string name)
        {
            // A fresh instance gives this helper its own request object, separate from any
            // pipeline-bound cmdlet.
            var cmdlet = new GetPrinterCmdlet();
            if (name != null)
            {
                // When name is null, PrinterName stays unset and the request is not filtered by
                // name.
                cmdlet.PrinterName = new string[] { name };
            }

            // "ByName" is forced because an instance built here has no bound parameter set. Errors
            // go to the caller's handler, not to this instance.
            return cmdlet.EnumPrinters(handler, "ByName");
        }

        /// <summary>
        /// This method gets called once for each cmdlet in the pipeline when the pipeline starts executing.
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            // Passing true writes each printer to the pipeline as a separate object.
            WriteObject(EnumPrinters(), true);
        }

        /// <summary>
        /// PrinterName and InputObject read and write this object directly, so parameter binding
        /// builds the service request as it goes.
        /// </summary>
        readonly GetPrinterParams _input = new GetPrinterParams();

        #endregion
    }
}
