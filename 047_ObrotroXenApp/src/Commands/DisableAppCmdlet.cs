/*
 * Defines the Disable-XAApplication cmdlet. It selects applications either by browser name or by
 * application objects, and CommonAppCmdletBase does the selecting and the change. The properties
 * here only copy bound values into the base's InputParams. The constructor fixes the target state
 * to disabled before anything else runs.
 */
namespace Obrotro.XenApp.Commands
{
    using System.Management.Automation;
    using Obrotro.XenApp.Commands;
    using Obrotro.XenApp.Service;

    [CmdletAttribute(VerbsLifecycle.Disable, "XAApplication", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [XAOutputTypeAttribute(typeof(XAApplication))]
    public class DisableAppCmdlet : CommonAppCmdletBase
    {
        public DisableAppCmdlet()
        {
            // Set in the constructor, so the value is already in place before PowerShell binds any
            // parameter. That means the base sees Enabled as false for every application it
            // processes.
            App.Enabled = false;
        }

        [ValidateNotNullOrEmpty]
        [Alias("Name")]
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        public string[] BrowserName
        {
            get
            {
                return InputParams.Name;
            }
            set
            {
                InputParams.Name = value;
            }
        }

        [ValidateNotNull]
        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        public XAApplication[] InputObject
        {
            get
            {
                return InputParams.InputApp;
            }
            set
            {
                InputParams.InputApp = value;
            }
        }

        [Parameter]
        public SwitchParameter PassThru
        {
            get
            {
                return InputPassThru;
            }
            set
            {
                // The cast takes the switch's present or absent state as a plain bool for the
                // base's InputPassThru field.
                InputPassThru = (bool)value;
            }
        }
    }
}
