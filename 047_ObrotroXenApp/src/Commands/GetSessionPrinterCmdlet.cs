/*
 * Lists the session printers of policies. The parameters fill one private query object,
 * ProcessRecordInternal stamps it with the chosen parameter set, and the static EnumPrinters sends
 * it to the printer service, reports its errors and writes the printers. Because EnumPrinters
 * works through whatever cmdlet it is given, other cmdlets can reuse it to write printers into
 * their own pipeline.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the session printers of policies, by policy and printer name (all of them by default)
    /// or as the printer objects given.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.SessionPrinter, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(XASessionPrinter))]
    [Example("C:\\PS>{0} Policy1", 1)]
    [RelatedLink(typeof(AddSessionPrinterCmdlet))]
    [RelatedLink(typeof(SetSessionPrinterCmdlet))]
    [RelatedLink(typeof(RemoveSessionPrinterCmdlet))]
    public class GetSessionPrinterCmdlet : ObrotroCmdletBase
    {
        private GetSessionPrinterParams Input = new GetSessionPrinterParams();

        /// <summary>
        /// Both name filters are optional and positional (policy first, printer second), so a call
        /// with no arguments sends the query with neither filter set.
        /// </summary>
        [Parameter(Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        [Alias("Name")]
        public string[] PolicyName
        {
            get { return Input.PolicyName; }
            set { Input.PolicyName = value; }
        }

        [Parameter(Position = 1, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [AcceptWildcard]
        public string[] PrinterName
        {
            get { return Input.PrinterName; }
            set { Input.PrinterName = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XASessionPrinter[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        /// <summary>
        /// Writes the session printers that the query finds, and the errors of the ones it does not.
        /// </summary>
        internal static void EnumPrinters(ObrotroCmdletBase cmd, GetSessionPrinterParams input)
        {
            // The query is sent as given. This static method does not set ParameterSetName, so
            // callers must set it first, as ProcessRecordInternal does.
            GetSessionPrinterResults results = cmd.GetService<IPrinterTasks>().GetSessionPrinter(input);
            cmd.CheckImaError(results.ErrorItems);
            // Errors are checked before any printer is written.
            cmd.WriteObject(results.Printers, true);
        }

        protected override void ProcessRecordInternal()
        {
            Input.ParameterSetName = ParameterSetName;
            EnumPrinters(this, Input);
        }
    }
}
