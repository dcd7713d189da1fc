using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Removes the policy-based printers from a policy at Farm level.
    /// </summary>
    [Cmdlet(VerbsCommon.Remove, ObrotroNouns.SessionPrinter, SupportsShouldProcess = true, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [Example("C:\\PS>{0} Policy1 -PrinterName Printer1 -ServerName Server1")]
    [RelatedLink(typeof(AddSessionPrinterCmdlet))]
    [RelatedLink(typeof(GetSessionPrinterCmdlet))]
    [RelatedLink(typeof(SetSessionPrinterCmdlet))]
    public class RemoveSessionPrinterCmdlet : ObrotroCmdletBase
    {

        /// <summary>
        /// The name of an existing policy.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Name, Position = 0, ValueFromPipelineByPropertyName = true)]
        [Alias("Name")]
        public String PolicyName { get; set; }
        
        /// <summary>
        /// The name of an existing policy-based printer. Valid values are the server non-mapped and client printers set in Device Manager or in the printer administration utility on the server.
        /// </summary>
        [Parameter(Mandatory = true, Position = 2, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        public String PrinterName { get; set; }

        /// <summary>
        /// The server to which the client printer for this policy is mapped.
        /// </summary>
        [Parameter(Mandatory = true, Position = 1, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        public String ServerName { get; set; }

        /// <summary>
        /// Policy-based session printers.
        /// </summary>
        [Parameter(ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        public XASessionPrinter[] InputObject { get; set; }

        /// <summary>
        /// Return the printer(s), whether specified or not in the source collection
        /// </summary>
        [Parameter]
        public SwitchParameter PassThru { get; set; }

        /// <summary>
        /// If an existing policy printer is found in the input, return matching printer objects
        /// </summary>
        internal IEnumerable<XASessionPrinter> EnumShouldPricessPrinters()
        {
            // This is a lazy iterator, so the lookup, the error check and the prompts run only
            // while the caller enumerates it. The name lists hold one entry each, taken from this
            // cmdlet's own parameters.
            IPrinterTasks tasks = GetService<IPrinterTasks>();
            GetSessionPrinterParams query = new GetSessionPrinterParams() { ParameterSetName = this.ParameterSetName, PolicyName = new String[] { this.PolicyName }, PrinterName = new String[] { this.PrinterName }, InputObject = this.InputObject };
            GetSessionPrinterResults res = tasks.GetSessionPrinter(query);

            // Service errors are checked before any printer is offered for confirmation.
            CheckImaError(res.ErrorItems);

            foreach (XASessionPrinter p in res.Printers)
            {
                // A printer the user declines is left out and so is not removed.
                if (!ShouldProcess(p.PrinterName)) continue;
                yield return p;
            }
        }

        /// <summary>
        /// cmdlet processing
        /// </summary>
        protected override void ProcessRecordInternal()
        {

            IPrinterTasks tasks = GetService<IPrinterTasks>();

            // call a private function to retrieve printers 
            RemoveSessionPrinterParams input = new RemoveSessionPrinterParams();
            // ToArray drains the iterator, so the lookup and every prompt finish before any
            // printer is removed.
            input.Printers = EnumShouldPricessPrinters().ToArray();

            // If nothing matched or everything was declined, there is nothing to remove and no
            // PassThru output.
            if (input.Printers.Length == 0)
                return;

            TaskResults res = tasks.RemoveSessionPrinter(input);

            //generate warning or error message for the user
            CheckImaError(res.ErrorItems);

            // return the names of the printers, if requested
            if (PassThru)
            {
                // Removed printers cannot be queried again, so PassThru writes the objects fetched
                // before removal. They are filtered to the names the service reported. The match
                // is on PrinterName alone.
                foreach (XASessionPrinter p in input.Printers)
                    if (res.PassthruItems.Contains(p.PrinterName))
                        WriteObject(p);
            }
        }

    }
}
