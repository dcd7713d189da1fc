using System;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Modifies the settings for a policy-based printer.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, ObrotroNouns.SessionPrinter, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [RelatedLink(typeof(SetPolicyConfigurationCmdlet))]
    [RelatedLink(typeof(GetSessionPrinterCmdlet))]
    [Example("C:\\PS>{0} Policy1 -PrinterName Printer1 -ServerName Server1 -PaperSize Letter")]
    public class SetSessionPrinterCmdlet : ObrotroCmdletBase
    {
        #region Fields and Properties

        /// <summary>
        /// Input object
        /// </summary>
        SetSessionPrinterParams Input = new SetSessionPrinterParams();

        /// <summary>
        /// Printer must exist before parameter binding starts. Every printer parameter setter
        /// writes through Input.Printer, so without it the first bound parameter would throw a
        /// NullReferenceException.
        /// </summary>
        public SetSessionPrinterCmdlet()
            : base()
        {
            Input.Printer = new XASessionPrinter();
        }

        /// <summary>
        /// The name of an existing policy.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [Alias("Name")]
        public String PolicyName
        {
            // PolicyName is kept on the request itself, while the printer identity and settings
            // are kept on Input.Printer.
            get
            {
                return Input.PolicyName;
            }

            set
            {
                Input.PolicyName = value;
            }
        }

        /// <summary>
        /// The name of an existing non-mapped client printer server printer.
        /// </summary>
        [Parameter(Mandatory = true, Position = 2, ValueFromPipelineByPropertyName = true)]
        public String PrinterName
        {
            get
            {
                return Input.Printer.PrinterName;
            }

            set
            {
                Input.Printer.PrinterName = value;
            }
        }

        /// <summary>
        /// The server to which the client printer for this policy is mapped.
        /// </summary>
        [Parameter(Mandatory = true, Position = 1, ValueFromPipelineByPropertyName = true)]
        public String ServerName
        {
            get
            {
                return Input.Printer.ServerName;
            }

            set
            {
                Input.Printer.ServerName = value;
            }
        }

        /// <summary>
        /// If specified, indicates to apply the specified driver settings to the printer, either client or server printer.
        /// </summary>
        [Parameter]
        public Boolean? ApplyCustomSettings
        {
            get
            {
                return Input.Printer.ApplyCustomSettings;
            }

            set
            {
                Input.Printer.ApplyCustomSettings = value;
            }
        }

        /// <summary>
        /// The paper size to set for the client printer, or null to leave unchanged.
        /// </summary>
        [Parameter]
        public PaperSize? PaperSize
        {
            get
            {
                return Input.Printer.PaperSize;
            }

            set
            {
                Input.Printer.PaperSize = value;
            }
        }

        /// <summary>
        /// The non-standard printer page width, in 1/10th of millimeters, to set for the client printer. (Ignored if PaperSize is not 'Custom'.)
        /// </summary>
        [Parameter]
        public Int16? Width
        {
            get
            {
                return Input.Printer.Width;
            }

            set
            {
                Input.Printer.Width = value;
            }
        }

        /// <summary>
        /// The non-standard printer page height, in 1/10th of millimeters, to set for the client printer. (Ignored if PaperSize is not 'Custom'.)
        /// </summary>
        [Parameter]
        public Int16? Height
        {
            get
            {
                return Input.Printer.Height;
            }

            set
            {
                Input.Printer.Height = value;
            }
        }

        /// <summary>
        /// The number of copies to set for the client printer.
        /// </summary>
        [Parameter]
        public Int16? CopyCount
        {
            get
            {
                return Input.Printer.CopyCount;
            }

            set
            {
                Input.Printer.CopyCount = value;
            }
        }

        /// <summary>
        /// Determines whether multiple copy printouts should be collated
        /// </summary>
        [Parameter]
        public Boolean? Collated
        {
            get
            {
                return Input.Printer.Collated;
            }

            set
            {
                Input.Printer.Collated = value;
            }
        }

        /// <summary>
        /// The print quality to set for the client printer.
        /// </summary>
        [Parameter]
        public PrintQuality? PrintQuality
        {
            get
            {
                return Input.Printer.PrintQuality;
            }

            set
            {
                Input.Printer.PrintQuality = value;
            }
        }

        /// <summary>
        /// The landscape or portrait orientation of the printer.
        /// </summary>
        [Parameter]
        public PaperOrientation? PaperOrientation
        {
            get
            {
                return Input.Printer.PaperOrientation;
            }

            set
            {
                Input.Printer.PaperOrientation = value;
            }
        }

        /// <summary>
        /// The settings are applied when the user logs on.
        /// </summary>
        [Parameter]
        public Boolean? ApplySettingsOnLogOn
        {
            get
            {
                return Input.Printer.ApplySettingsOnLogOn;
            }

            set
            {
                Input.Printer.ApplySettingsOnLogOn = value;
            }
        }

        /// <summary>
        /// Return the modified printer, whether specified or not in the source collection
        /// </summary>
        [Parameter]
        public SwitchParameter PassThru { get; set; }

        #endregion

        /// <summary>
        /// validation 
        /// </summary>
        protected override void BeginProcessingInternal()
        {
            // Supplying any page or print setting without ApplyCustomSettings switches
            // ApplyCustomSettings on, so the settings take effect. For example, -CopyCount 2 alone
            // sends ApplyCustomSettings = true. An explicit $false is kept. ApplySettingsOnLogOn
            // is not in this list, so it does not trigger the switch. These parameters take no
            // pipeline input, so they are already bound when this runs.
            if ((this.PaperSize != null) || (Width != null) || (Height != null) || (CopyCount != null)
                || (Collated != null) || (this.PrintQuality != null) || (this.PaperOrientation != null))
            {
                if (ApplyCustomSettings == null) ApplyCustomSettings = true;
            }
        }

        /// <summary>
        /// cmdlet processing
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            // Confirmation is keyed on the printer name only. A declined printer is neither
            // changed nor written.
            if (!base.ShouldProcess(this.PrinterName))
                return;

            IPrinterTasks tasks = GetService<IPrinterTasks>();
            // The whole Input is sent as one request. Nullable settings that were not supplied go
            // as null, and the PaperSize help describes null as leaving the value unchanged.
            TaskResults res = tasks.SetSessionPrinter(Input);

            //generate warning or error message for the user
            CheckImaError(res.ErrorItems);

            // return the names of the printers, if requested
            if (PassThru)
            {
                // PassThru reads the printer back from the same policy by name, using the names
                // the service reported. The query always uses the BYNAME set.
                GetSessionPrinterParams query = new GetSessionPrinterParams() { ParameterSetName = ObrotroParameterSets.Name, PolicyName = new String[] { this.PolicyName }, PrinterName = res.PassthruItems };
                GetSessionPrinterCmdlet.EnumPrinters(this as ObrotroCmdletBase, query);
            }
        }
    }
}
