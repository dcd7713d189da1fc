using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Resets the settings of existing client printers.
    /// </summary>
    [Cmdlet(VerbsCommon.Reset, "XAClientPrinter", SupportsShouldProcess = true, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [Example("C:\\PS>{0} ClientPrt1")]
    [RelatedLink(typeof(NewClientPrinterCmdlet))]
    [RelatedLink(typeof(GetClientPrinterCmdlet))]
    [RelatedLink(typeof(RemoveClientPrinterCmdlet))]
    public class ResetClientPrinterCmdlet : ObrotroCmdletBase
    {
        #region Fields and Properties
        
        /// <summary>
        /// The name of the existing client printer.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        public String[] ClientName { get; set; }

        /// <summary>
        /// Specifies an object that describes the new settings for the printer.
        /// </summary>
        [ValidateNotNull]
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        public XAClientPrinter[] InputObject { get; set; }

        /// <summary>
        /// Return the printer(s), whether specified or not in the source collection
        /// </summary>
        [Parameter]
        public SwitchParameter PassThru { get; set; }

        #endregion

        /// <summary>
        /// cmdlet processing
        /// </summary>
        protected override void ProcessRecordInternal()
        {

            IPrinterTasks tasks = GetService<IPrinterTasks>();

            // call a private function to retrieve printers 
            GetClientPrinterParams input = new GetClientPrinterParams(){ ParameterSetName = this.ParameterSetName, ClientName = ClientName, InputObject = InputObject };
            // Printers given by name or piped as objects are resolved, and only those passing
            // ShouldProcess are kept. ToArray runs the whole enumeration, so every confirmation
            // prompt is answered before the reset call.
            GetClientPrinterParams par = new GetClientPrinterParams() { ParameterSetName = this.ParameterSetName, InputObject = GetClientPrinterCmdlet.EnumShouldProcessPrinters(this, input).ToArray() };

            // If nothing matched or every printer was declined, the service is not called and
            // nothing is written, even with PassThru.
            if (par.InputObject.Length == 0)
                return;

            TaskResults res = tasks.ResetClientPrinter(par);

            // generate warning or error message for the PowerShell user
            CheckImaError(res.ErrorItems);

            // return the names of the printers, if requested
            if (PassThru)
            {
                // For PassThru the printers are looked up again by name in their state after the
                // reset. Only names the service reported back are used. InputObject is cleared so
                // the piped objects do not feed into this lookup.
                input.ParameterSetName = ObrotroParameterSets.Name;
                input.InputObject = null;
                input.ClientName = res.PassthruItems;
                WriteObject(GetClientPrinterCmdlet.EnumPrinters(this, input), true);
            }
        }

    }
}
