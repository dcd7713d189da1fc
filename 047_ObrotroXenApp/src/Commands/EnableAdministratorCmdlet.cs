/*
 * Enables administrator accounts by setting Enabled to true on the inherited Administrator
 * template. Names, objects and the PassThru flag are only stored in inherited state, and the
 * inherited processing uses them.
 */
using System.Management.Automation;

namespace Obrotro.XenApp.Commands
{
    [XAOutputTypeAttribute(typeof(XAAdministrator))]
    [Cmdlet(VerbsLifecycle.Enable, "XAAdministrator", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    public class EnableAdministratorCmdlet : CommonAdministratorCmdletBase
    {
        #region Fields and constructor
        public EnableAdministratorCmdlet()
        {
            // This runs before any parameter binds, so every run of this cmdlet sends Enabled set
            // to true in the template.
            Administrator.Enabled = true;
        }
        #endregion

        #region Parameters
        [Parameter(Mandatory=true, Position=0, ParameterSetName="ByName", ValueFromPipelineByPropertyName=true)]
        [ValidateNotNullOrEmpty()]
        [Alias("Name", "DisplayName", "AccountDisplayName")]
        public string[] AdministratorName
        {
            get { return InputParams.Name; }
            set { InputParams.Name = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = "ByObject")]
        [ValidateNotNull()]
        public XAAdministrator[] InputObject
        {
            get { return InputParams.InputObject; }
            set { InputParams.InputObject = value; }
        }

        /// <summary>
        /// The switch only sets the inherited flag, and nothing is written back unless it is given.
        /// </summary>
        [Parameter]
        public SwitchParameter PassThru
        {
            get { return InputPassThru; }
            set { InputPassThru = value; }
        }
        #endregion
    }
}
