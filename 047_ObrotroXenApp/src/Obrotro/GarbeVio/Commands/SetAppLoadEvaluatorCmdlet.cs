using System.Management.Automation;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Cmdlet class to set the load evaluator of an application.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "XAApplicationLoadEvaluator",
        DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [XAOutputTypeAttribute(typeof(XAApplication))]
    public class SetAppLoadEvaluatorCmdlet : AttachAppLoadEvaluatorCmdletBase
    {
        /// <summary>
        /// Load evaluator name.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, Position = 0, ValueFromPipelineByPropertyName = true)]
        public string LoadEvaluatorName
        {
            get
            {
                // The name is held in InputLEName on the base class, which performs the attach for
                // every selected application.
                return this.InputLEName;
            }

            set
            {
                this.InputLEName = value;
            }
        }

        /// <summary>
        /// Browser names of the applications.
        /// By default, this parameter is used.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, Position = 1,
            ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        public string[] BrowserName
        {
            get
            {
                // BrowserName and InputObject belong to different parameter sets, so one call
                // selects applications either by name or by object, never by both.
                return this.InputParams.Name;
            }

            set
            {
                this.InputParams.Name = value;
            }
        }

        /// <summary>
        /// XAApplication object to which the load evaluators should be attached.
        /// </summary>
        [ValidateNotNull]
        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        public XAApplication[] InputObject
        {
            get
            {
                return this.InputParams.InputApp;
            }

            // Application objects are stored as given; resolving them to applications on the farm
            // is left to the base class.
            set
            {
                this.InputParams.InputApp = value;
            }
        }

        /// <summary>
        /// Pass thru on or off flag.
        /// </summary>
        [Parameter]
        public SwitchParameter PassThru
        {
            get
            {
                return this.InputPassThru;
            }

            set
            {
                this.InputPassThru = value;
            }
        }
    }
}
