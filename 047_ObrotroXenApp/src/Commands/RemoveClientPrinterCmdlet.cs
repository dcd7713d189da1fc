using System.Management.Automation;
using System.Linq;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;
using Obrotro.Commands.HelpGenerator.Attributes;
using System.Management.Automation.Runspaces;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">
    /// Remove a client printer object.
    /// </para>
    /// <para type="description">
    /// Remove a client printer which currently exists from within the client printer object model.
    ///      
    /// This cmdlet will only work with client printers that currently exist within the client printer object model.
    ///      
    /// This cmdlet will NOT delete a client printer which has already been deleted from the client printer object model.
    /// </para>
    /// </summary>
    [RelatedLink(typeof(GetClientPrinterCmdlet))]
    [RelatedLink(typeof(NewClientPrinterCmdlet))]
    [Example("C:\\PS>{0} ClientPrt1", 1)]
    [Cmdlet("Remove", "XAClientPrinter", SupportsShouldProcess = true, DefaultParameterSetName = "ByName")]
    public class RemoveClientPrinterCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// <para type="description">
        /// Specifies one or more names of the client printers to remove.
        /// A client name can be specified and wildcards are supported.
        /// </para>
        /// </summary>
        [AcceptWildcard]
        [Parameter(ParameterSetName = "ByName", Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmptyAttribute()]
        public string[] ClientName { get; set; }

        /// <summary>
        /// <para type="description">
        /// Specifies the client printer object to remove.
        /// A client printer object should be specified using this parameter when the client printer object itself is available.
        /// </para>
        /// </summary>
        [ValidateNotNull()]
        [Parameter(ParameterSetName = "ByObject", Mandatory = true, ValueFromPipeline = true)]
        public XAClientPrinter[] InputObject { get; set; }

        /// <summary>
        /// <para type="description">
        /// This parameter determines whether remove items from the data store can be returned by the cmdlet.
        /// </para>
        /// </summary>
        [Parameter()]
        public SwitchParameter PassThru { get; set; }

        #region Methods

        /// <summary>
        /// Runs once per pipeline record. Printers are matched by name or by object, each one is
        /// confirmed with the user, and then all confirmed printers are removed in a single service
        /// call.
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            IPrinterTasks service = this.GetService<IPrinterTasks>();

            // first, get matching printers
            var p = new GetClientPrinterParams
            {
                ParameterSetName = this.ParameterSetName,
                ClientName = this.ClientName,
                InputObject = this.InputObject
            };
            // ToArray runs every ShouldProcess prompt before anything is removed. The array is
            // also reused later to look up PassThru output.
            var matchedPrinters = GetClientPrinterCmdlet.EnumShouldProcessPrinters(this, p).ToArray();

            // No matches, all prompts declined, or -WhatIf: no removal request is sent.
            if (matchedPrinters.Length == 0)
                return;

            // second, delete the printers found by object
            var c = new GetClientPrinterParams { ParameterSetName = "ByObject", InputObject = matchedPrinters };
            // The request is rebuilt by object from the confirmed printers only, so declined
            // printers are left out of it.
            var results = service.RemoveClientPrinter(c);
            // Service errors are reported before anything is written to the pipeline.
            CheckImaError(results.ErrorItems);

            //return client printers object if required
            if (PassThru)
            {
                // PassthruItems holds client names. Each name is mapped back to a confirmed
                // printer object, and names without a match are skipped. If printers share a name,
                // only the first match is written.
                foreach (var name in results.PassthruItems)
                {
                    XAClientPrinter matched = matchedPrinters.Where(printer => printer.ClientName == name).FirstOrDefault();
                    if (matched != null) 
                        WriteObject(matched);
                }
            }

        }

        #endregion
    }
}
