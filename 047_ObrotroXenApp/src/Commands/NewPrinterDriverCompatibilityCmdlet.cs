/*
 * Records whether a printer driver is allowed on a given OS version and bitness, then reads the
 * stored compatibility rules back. ProcessRecordInternal asks ShouldProcess with the driver name
 * and sends one XAPrinterDriverCompatibility built from all four parameters. It then checks the
 * errors and hands PassthruItems, together with the same OSVersion and Is64Bit, to EnumDrivers.
 */
using System;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Core;
namespace Obrotro.XenApp.Commands
{
    [CmdletAttribute(VerbsCommon.New, "XAPrinterDriverCompatibility", SupportsShouldProcess = true)]
    [Example("C:\\PS>{0} -DriverName DRIVER1 -OSVersionMajor 6 -OSVersionMinor 0 -Is64Bit -Allowed", 1)]
    [RelatedLink(typeof(GetPrinterDriverCompatibilityCmdlet))]
    [RelatedLink(typeof(RemovePrinterDriverCompatibilityCmdlet))]

    public class NewPrinterDriverCompatibilityCmdlet : ObrotroCmdletBase
    {
        #region Printer Driver Compatibility Cmdlet Parameters
        
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        [ValidateNotNullOrEmpty]
        [AcceptWildcardAttribute]
        public string DriverName { get; set; }

        [Parameter(Position = 1, Mandatory = true, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public Version OSVersion { get; set; }

        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public bool? Is64Bit { get; set; }

        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true)]
        public bool? Allowed { get; set; }
        #endregion

        /// <summary>
        /// Narrows the read-back by name, version and bitness, so only rules for the combination
        /// just written are returned, one pipeline object per rule.
        /// </summary>
        void EnumDrivers(string[] driverName, Version version, bool is64Bit)
        {
            IPrinterTasks service = GetService<IPrinterTasks>();
           
            GetPrinterDriverCompatibilityParams getInput = new GetPrinterDriverCompatibilityParams
            {
                ParameterSetName = "ByName",
                DriverName = driverName,
                OSVersion = version,
                Is64Bit = is64Bit
            };
            GetPrinterDriverCompatibilityResults getResults = service.GetPrinterDriverCompatibility(getInput);
            CheckImaError(getResults.ErrorItems);
            WriteObject(getResults.Drivers, true);
        }

        protected override void ProcessRecordInternal()
        {
            // ShouldProcess is asked before any service call, so -WhatIf or a declined prompt ends
            // the record with nothing changed.
            if (!ShouldProcess(DriverName))
                return;

            IPrinterTasks service = GetService<IPrinterTasks>();

            NewPrinterDriverCompatibilityParams input = new NewPrinterDriverCompatibilityParams
            {
                Driver = new XAPrinterDriverCompatibility
                {
                    DriverName = DriverName,
                    OSVersion = OSVersion,
                    Is64Bit = Is64Bit,
                    Allowed = Allowed,
                },
                ParameterSetName = ParameterSetName
            };

            TaskResults results = service.NewPrinterDriverCompatibility(input);
            CheckImaError(results.ErrorItems);
            // Is64Bit.Value converts to the non-nullable bool that EnumDrivers takes. Mandatory
            // together with ValidateNotNullOrEmpty keeps a null from binding to Is64Bit, which
            // this conversion relies on.
            EnumDrivers(results.PassthruItems, OSVersion, Is64Bit.Value);
        }
    }
}
