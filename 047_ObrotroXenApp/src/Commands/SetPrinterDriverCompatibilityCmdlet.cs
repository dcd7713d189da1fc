using System;
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Changes printer driver compatibilities.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "XAPrinterDriverCompatibility", SupportsShouldProcess = true, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [Example("C:\\PS>{0} -DriverName DRIVER1 -OSVersionMajor 6 -OSVersionMinor 0 -Is64Bit -Allowed $false")]
    [RelatedLink(typeof(GetPrinterDriverCompatibilityCmdlet))]
    [RelatedLink(typeof(NewPrinterDriverCompatibilityCmdlet))]
    [RelatedLink(typeof(RemovePrinterDriverCompatibilityCmdlet))]
    public class SetPrinterDriverCompatibilityCmdlet : ObrotroCmdletBase
    {
        #region Fields and Properties

        /// <summary>
        /// Input object
        /// </summary>
        GetPrinterDriverCompatibilityParams Input = new GetPrinterDriverCompatibilityParams();
        
        /// <summary>
        /// The name of an existing printer driver, or a wildcarded filter for multiple drivers.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [AcceptWildcard]
        public String[] DriverName
        {
            get { return Input.DriverName; }
            set { Input.DriverName = value; }
        }

        /// <summary>
        /// The major and minor revision numbers of the operating system that the printer driver is running on.
        /// </summary>
        [Parameter(Mandatory = true, Position = 1, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        public Version OSVersion
        {
            get { return Input.OSVersion; }
            set { Input.OSVersion = value; }
        }

        /// <summary>
        /// Indicates whether the operating system is 64-bit. By default, the operating system is 32-bit.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        public Boolean? Is64Bit
        {
            get { return Input.Is64Bit; }
            set { Input.Is64Bit = value; }
        }

        /// <summary>
        /// Specifies an object that describes the new settings for the printer driver.
        /// </summary>
        [ValidateNotNull]
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipeline = true)]
        public XAPrinterDriverCompatibility[] InputObject
        {
            get { return Input.InputObject; }
            set { Input.InputObject = value; }
        }

        /// <summary>
        /// Indicates whether the driver version specified is capable of printing from Terminal Services sessions
        /// </summary>
        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true)]
        public Boolean? Allowed { get; set; }

        /// <summary>
        /// Return the printer compatibility mapping object(s), whether specified or not in the source collection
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

            // The Input field doubles as the lookup query, because DriverName, OSVersion, Is64Bit
            // and InputObject all write straight into it. The set name tells the lookup whether to
            // match by those values or use the piped objects.
            Input.ParameterSetName = this.ParameterSetName;
            // This resolves the matching compatibility entries and keeps only those passing
            // ShouldProcess. ToArray answers every prompt before anything is changed.
            XAPrinterDriverCompatibility[] availableDrivers = GetPrinterDriverCompatibilityCmdlet.EnumShouldProcessDrivers(this, Input).ToArray();
            // If nothing matched or everything was declined, the service is not called and
            // PassThru writes nothing.
            if (availableDrivers.Length == 0)
                return;

            // The template carries only Allowed. Its other members are left at their defaults.
            // Select with ToArray hands the service a new array holding the same confirmed
            // objects.
            SetPrinterDriverCompatibilityParams input = new SetPrinterDriverCompatibilityParams(){ ParameterSetName = this.ParameterSetName, InputObject = availableDrivers.Select(drv => drv).ToArray(), TemplateObject = new XAPrinterDriverCompatibility(){Allowed = this.Allowed}};
            TaskResults res = tasks.SetPrinterDriverCompatibility(input);

            //generate warning or error message for the user
            CheckImaError(res.ErrorItems);

            // return the names of the printers, if requested
            if (PassThru)
            {
                // PassThru reads the entries back in their changed state. The query is by name
                // only, using the names the service reported, whichever parameter set the cmdlet
                // was called with.
                GetPrinterDriverCompatibilityParams query = new GetPrinterDriverCompatibilityParams();
                query.ParameterSetName = ObrotroParameterSets.Name;
                query.DriverName = res.PassthruItems;
                WriteObject(GetPrinterDriverCompatibilityCmdlet.EnumDrivers(this, query), true);
            }
        }

    }
}
