/*
 * Removes printer driver compatibility rules, chosen by name, version and bitness or piped in as
 * objects, and can write the removed rules back. Parameters write straight into the Input query
 * object. ProcessRecordInternal resolves Input through
 * GetPrinterDriverCompatibilityCmdlet.EnumShouldProcessDrivers and sends the resolved rules to the
 * service as objects. With PassThru it matches the names the service returns back to those rules.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Core;

namespace Obrotro.XenApp.Commands
{
    [CmdletAttribute(VerbsCommon.Remove, "XAPrinterDriverCompatibility", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [Example("C:\\PS>{0} -DriverName DRIVER1 -OSVersionMajor 6 -OSVersionMinor 0 -Is64Bit", 1)]
    [RelatedLink(typeof(GetPrinterDriverCompatibilityCmdlet))]
    [RelatedLink(typeof(NewPrinterDriverCompatibilityCmdlet))]
    public class RemovePrinterDriverCompatibilityCmdlet : ObrotroCmdletBase
    {
        #region Client Printer Parameters
        
        /// <summary>
        /// Each parameter property reads and writes Input, so binding fills the lookup query
        /// directly and the cmdlet keeps no separate copy.
        /// </summary>
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        [ValidateNotNullOrEmpty]
        [AcceptWildcardAttribute]
        public string[] DriverName
        {
            get { return Input.DriverName; }
            set { Input.DriverName = value; }
        }

        [Parameter(Position = 1, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        public Version OSVersion
        {
            get { return Input.OSVersion; }
            set { Input.OSVersion = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        public bool? Is64Bit
        {
            get { return Input.Is64Bit; }
            set { Input.Is64Bit = value; }
        }

        [Parameter(ParameterSetName = "ByObject", Mandatory = true, ValueFromPipeline = true)]
        [ValidateNotNull]
        public XAPrinterDriverCompatibility[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        [Parameter]
        public SwitchParameter PassThru { get; set; }
        #endregion

        /// <summary>
        /// A single query object lives for the cmdlet's lifetime. Values bound for one record stay
        /// in it for later records unless they are rebound.
        /// </summary>
        GetPrinterDriverCompatibilityParams Input = new GetPrinterDriverCompatibilityParams();

        protected override void ProcessRecordInternal()
        {
            IPrinterTasks service = GetService<IPrinterTasks>();
            // Copied in here because none of the parameter setters set ParameterSetName on Input.
            Input.ParameterSetName = ParameterSetName;
            // Materialised into an array because the resolved rules are used twice: once for the
            // removal request and once for PassThru matching.
            XAPrinterDriverCompatibility[] removedPrinters = GetPrinterDriverCompatibilityCmdlet.EnumShouldProcessDrivers(this, Input).ToArray();
            if (removedPrinters.Length == 0)
                return;
            // The request carries resolved objects in InputObject even under ByName, and
            // Select(drv => drv).ToArray() gives the request its own array.
            GetPrinterDriverCompatibilityParams getInput = new GetPrinterDriverCompatibilityParams
            {
                ParameterSetName = ParameterSetName,
                InputObject = removedPrinters.Select(drv => drv).ToArray()
            };
            TaskResults getResults = service.RemovePrinterDriverCompatibility(getInput);
            CheckImaError(getResults.ErrorItems);
            if (PassThru)
            {
                foreach (string driverName in getResults.PassthruItems)
                {
                    var name = driverName;
                    // Matching uses DriverName only. If rules A/6.0/x64 and A/6.1/x86 were both
                    // removed and PassthruItems is ["A"], only A/6.0/x64, the first in
                    // removedPrinters, is written.
                    var xapd = removedPrinters.Where(p => p.DriverName == name).FirstOrDefault();
                    if (xapd != null)
                        WriteObject(xapd);
                }
            }
        }
    }
}
