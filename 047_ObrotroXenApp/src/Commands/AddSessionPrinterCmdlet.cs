using System;
using System.Management.Automation;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    /// <para>Add-XASessionPrinter adds session printer to policy.</para>
    [ExampleAttribute("C:\\PS>{0} Policy1 -PrinterName Printer1 -ServerName Server1", 1)]
    [RelatedLink(typeof(GetSessionPrinterCmdlet))]
    [RelatedLink(typeof(RemoveSessionPrinterCmdlet))]
    [Cmdlet(VerbsCommon.Add, "XASessionPrinter", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    public class AddSessionPrinterCmdlet : ObrotroCmdletBase
    {
        /// <para>Type: System.String</para>
        /// <para>Parameter Sets: ByName</para>
        /// <para>Specify the policy name.</para>
        [Parameter(
            Mandatory = true,
            Position = 0,
            ParameterSetName = "ByName",
            ValueFromPipelineByPropertyName = true)]
        public string PolicyName
        {
            get { return Input.PolicyName; }
            set { Input.PolicyName = value; }
        }

        /// <para>Type: System.String</para>
        /// <para>Parameter Sets: (all)</para>
        /// <para>Specify the session printer to add. Value should be a full path of printer such as \\server\printer.</para>
        [Parameter(
            Mandatory = true,
            Position = 2,
            ValueFromPipelineByPropertyName = true)]
        public string PrinterName
        {
            get { return Input.Printer.PrinterName; }
            set { Input.Printer.PrinterName = value; }
        }

        /// <para>Type: System.String</para>
        /// <para>Parameter Sets: (all)</para>
        /// <para>Specify Server Name</para>
        [Parameter(
            Mandatory = true,
            Position = 1,
            ValueFromPipelineByPropertyName = true)]
        public string ServerName
        {
            get { return Input.Printer.ServerName; }
            set { Input.Printer.ServerName = value; }
        }

        /// <para>Type: System.Management.Automation.PSCredential</para>
        /// <para>Parameter Sets: (all)</para>
        /// <para>Specifies the user account credentials to use when performing this task. The default is the credentials of the currently logged on user.</para>
        [Parameter]
        [System.Management.Automation.Credential]
        public PSCredential Credential 
        { get; set; }

        /// <summary>
        /// All bound values live in this object. The parameter properties only read and write its
        /// fields.
        /// </summary>
        private SetSessionPrinterParams Input = new SetSessionPrinterParams();

        /// <summary>
        /// Printer must exist before parameter binding, because the PrinterName and ServerName
        /// setters write straight into it.
        /// </summary>
        public AddSessionPrinterCmdlet()
        {
            this.Input.Printer = new XASessionPrinter();
        }

        protected override void ProcessRecordInternal()
        {
            // Confirmation is asked once per policy name.
            if (!ShouldProcess(Input.PolicyName))
            {
                return;
            }

            IPrinterTasks conn = this.GetService<IPrinterTasks>();
            // Input is reused for each pipeline record, so the parameter set and credential are
            // refreshed every time.
            Input.ParameterSetName = this.ParameterSetName;
            Input.Credential = DataConverter.ToObrotroCredential(this.Credential);
            TaskResults results = conn.AddSessionPrinter(Input);
            // The added printers are read back from the policy by the names the add returned, then
            // written by EnumPrinters. Nothing is written if the add reported an error.
            if (CheckImaError(results.ErrorItems))
            {
                GetSessionPrinterParams input = new GetSessionPrinterParams();
                input.ParameterSetName = "ByName";
                // Only the one policy named on this record is searched.
                input.PolicyName = new string[] { PolicyName };
                input.PrinterName = results.PassthruItems;
                GetSessionPrinterCmdlet.EnumPrinters(this, input);
            }
        }
    }
}
