/*
 * Adds one client printer definition built from four names, then writes back the client printers
 * the service reports for the affected clients. ProcessRecordInternal gates the work on
 * ShouldProcess, sends a single XAClientPrinter, checks the returned errors and passes
 * PassthruItems to EnumPrinters as client names.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Core;
namespace Obrotro.XenApp.Commands
{
    [CmdletAttribute(VerbsCommon.New, "XAClientPrinter", SupportsShouldProcess = true)]
    [Example("C:\\PS>{0} ClientPrt1 -PrinterName Printer1 -DriverName Driver1 -PortName LPT1", 1)]
    [RelatedLink(typeof(GetClientPrinterCmdlet))]
    [RelatedLink(typeof(RemoveClientPrinterCmdlet))]

    public class NewClientPrinterCmdlet : ObrotroCmdletBase
    {
        #region Client Printer Parameters
        
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        [ValidateNotNullOrEmpty]
        [AcceptWildcardAttribute]
        public string ClientName { get; set; }

        [Parameter(Position = 1, Mandatory = true, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcardAttribute]
        public string PrinterName { get; set; }

        [Parameter(Position = 2, Mandatory = true, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcardAttribute]
        public string DriverName { get; set; }

        [Parameter(Position = 3, Mandatory = true, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcardAttribute]
        public string PortName { get; set; }
        #endregion

        /// <summary>
        /// Reads printers by client name and writes them one at a time. The names come from the
        /// service's reply, not from the parameters. The query filters only by client name, not by
        /// PrinterName, so the output is not narrowed to the printer just added.
        /// </summary>
        void EnumPrinters(string[] clientName)
        {
            IPrinterTasks service = GetService<IPrinterTasks>();
           
            GetClientPrinterParams getInput = new GetClientPrinterParams
            {
                ParameterSetName = "ByName",
                ClientName = clientName
            };
            GetClientPrinterResults getResults = service.GetClientPrinter(getInput);
            CheckImaError(getResults.ErrorItems);
            WriteObject(getResults.Printers, true);
        }

        protected override void ProcessRecordInternal()
        {
            // With -WhatIf, or when -Confirm is declined, the record ends here before the service
            // is reached.
            if (!ShouldProcess(ClientName))
                return;

            IPrinterTasks service = GetService<IPrinterTasks>();

            // The four values go to the service exactly as typed. No lookup step resolves them
            // first, unlike the driver cmdlets that resolve a driver object before they call the
            // service.
            NewClientPrinterParams input = new NewClientPrinterParams
            {
                Printer = new XAClientPrinter
                {
                    ClientName = ClientName,
                    PrinterName = PrinterName,
                    DriverName = DriverName,
                    PortName = PortName,
                },
                ParameterSetName = ParameterSetName
            };

            TaskResults results = service.NewClientPrinter(input);
            CheckImaError(results.ErrorItems);
            EnumPrinters(results.PassthruItems);
        }
    }
}
