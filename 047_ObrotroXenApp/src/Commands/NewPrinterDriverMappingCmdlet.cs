/*
 * Creates a mapping from a client printer driver name to a server driver for one OS version and
 * bitness, then reads back the mappings the service reports. ProcessRecordInternal confirms
 * through ShouldProcess on the client driver name and sends one XAPrinterDriverMapping. It then
 * checks the returned errors and passes PassthruItems to EnumDrivers.
 */
using System;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Core;
namespace Obrotro.XenApp.Commands
{
    [CmdletAttribute(VerbsCommon.New, "XAPrinterDriverMapping", SupportsShouldProcess = true)]
    [Example("C:\\PS>{0} -ClientDriverName DRIVER1 -ServerDriverName ServerDriver1 -OSVersionMajor 6 -OSVersionMinor 0 -Is64Bit $true", 1)]
    [RelatedLink(typeof(GetPrinterDriverMappingCmdlet))]
    [RelatedLink(typeof(RemovePrinterDriverMappingCmdlet))]

    public class NewPrinterDriverMappingCmdlet : ObrotroCmdletBase
    {
        #region Printer Driver Compatibility Cmdlet Parameters
        
        [Parameter(Position = 0, Mandatory = true, ValueFromPipelineByPropertyName = true, ParameterSetName = "ByName")]
        [ValidateNotNullOrEmpty]
        public string ClientDriverName { get; set; }

        /// <summary>
        /// Through the DriverName alias, piped objects that expose a DriverName property fill this
        /// server-side name.
        /// </summary>
        [Parameter(Position = 1, Mandatory = true, ValueFromPipelineByPropertyName = true)]
        [Alias("DriverName")]
        [ValidateNotNullOrEmpty]
        public string ServerDriverName { get; set; }

        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true)]
        public Version OSVersion { get; set; }

        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true)]
        public bool? Is64Bit { get; set; }
        
        #endregion

        /// <summary>
        /// The read-back query sets no version, bitness or server-driver filter, so mappings for
        /// the client name are not narrowed to the one just created. Each match is written
        /// separately.
        /// </summary>
        void EnumDrivers(string[] driverName)
        {
            IPrinterTasks service = GetService<IPrinterTasks>();
           
            GetPrinterDriverMappingParams getInput = new GetPrinterDriverMappingParams
            {
                ParameterSetName = "ByName",
                ClientDriverName = driverName
            };
            GetPrinterDriverMappingResults getResults = service.GetPrinterDriverMapping(getInput);
            CheckImaError(getResults.ErrorItems);
            WriteObject(getResults.Drivers, true);
        }

        protected override void ProcessRecordInternal()
        {
            if (!ShouldProcess(ClientDriverName))
                return;

            IPrinterTasks service = GetService<IPrinterTasks>();

            NewPrinterDriverMappingParams input = new NewPrinterDriverMappingParams
            {
                Driver = new XAPrinterDriverMapping
                {
                    ClientDriverName = ClientDriverName,
                    ServerDriverName = ServerDriverName,
                    OSVersion = OSVersion,
                    Is64Bit = Is64Bit,
                },
                ParameterSetName = ParameterSetName
            };

            // Errors are checked before the read-back, and PassthruItems are taken to be client
            // driver names.
            TaskResults results = service.NewPrinterDriverMapping(input);
            CheckImaError(results.ErrorItems);
            EnumDrivers(results.PassthruItems);
        }
    }
}
