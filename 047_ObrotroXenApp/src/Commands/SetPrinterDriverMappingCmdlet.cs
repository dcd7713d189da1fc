using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Changes printer driver mappings between client and server.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "XAPrinterDriverMapping", SupportsShouldProcess = true, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [Example("C:\\PS>{0} -ClientDriverName DRIVER1 -ServerDriverName DRIVER2")]
    [RelatedLink(typeof(GetPrinterDriverMappingCmdlet))]
    [RelatedLink(typeof(NewPrinterDriverMappingCmdlet))]
    [RelatedLink(typeof(RemovePrinterDriverMappingCmdlet))]
    public class SetPrinterDriverMappingCmdlet : ObrotroCmdletBase
    {
        #region Fields and Properties
        
        /// <summary>
        /// Input object
        /// </summary>
        GetPrinterDriverMappingParams Input = new GetPrinterDriverMappingParams();
        
        /// <summary>
        /// The client-side printer driver name, or wildcarded filter for multiple drivers.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [AcceptWildcard]
        public String[] ClientDriverName
        {
            get { return Input.ClientDriverName; }
            set { Input.ClientDriverName = value; }
        }

        /// <summary>
        /// Specifies an object that describes the new settings for the printer driver.
        /// </summary>
        [ValidateNotNull]
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        public XAPrinterDriverMapping[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        /// <summary>
        /// The new client-side printer driver name.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public String NewClientDriverName { get; set; }

        /// <summary>
        /// The server driver name.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("DriverName")]
        public String ServerDriverName { get; set; }

        /// <summary>
        /// The version number of the operating system that the printer driver is running on.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Version OSVersion { get; set; }

        /// <summary>
        /// Indicates whether the printer driver is 32-bit or 64-bit.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public Boolean? Is64Bit { get; set; }

        /// <summary>
        /// Return the printer driver mapping object(s), whether specified or not in the source collection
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

            // Input is the lookup query as well as the holder of ClientDriverName and InputObject.
            // The set name selects between matching by name and using the piped mappings.
            Input.ParameterSetName = this.ParameterSetName;
            // This finds the matching mappings and keeps those passing ShouldProcess. ToArray
            // makes every prompt complete before the update.
            XAPrinterDriverMapping[] availableDrivers = GetPrinterDriverMappingCmdlet.EnumShouldProcessDrivers(this, Input).ToArray();
            // If there are no confirmed mappings, nothing is sent and nothing is written.
            if (availableDrivers.Length == 0)
                return;

            // ClientDriverName is only the selection filter. The template's ClientDriverName comes
            // from NewClientDriverName instead. All four template values are optional, so any that
            // were not supplied go to the service as null.
            SetPrinterDriverMappingParams input = new SetPrinterDriverMappingParams(){ ParameterSetName = this.ParameterSetName, InputObject = availableDrivers.Select(drv => drv).ToArray(), TemplateObject = new XAPrinterDriverMapping(){ClientDriverName = this.NewClientDriverName, ServerDriverName = this.ServerDriverName, OSVersion = this.OSVersion, Is64Bit = this.Is64Bit}};
            TaskResults res = tasks.SetPrinterDriverMapping(input);

            //generate warning or error message for the user
            CheckImaError(res.ErrorItems);

            // return the names of the printers, if requested
            if (PassThru)
            {
                // PassThru queries by name again with the client driver names the service
                // reported, so the output shows the mappings after the change.
                GetPrinterDriverMappingParams query = new GetPrinterDriverMappingParams();
                query.ParameterSetName = ObrotroParameterSets.Name;
                query.ClientDriverName = res.PassthruItems;
                WriteObject(GetPrinterDriverMappingCmdlet.EnumDrivers(this, query), true);
            }
        }

    }
}
