using System.Management.Automation;
using Obrotro.XenApp.Service;


namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Modifies configuration of an existing administrator in the targeted farm.
    /// </summary>    
    [XAOutputType(typeof(XAAdministrator))]
    [Cmdlet(VerbsCommon.Set, ObrotroNouns.Administrator,
            DefaultParameterSetName = ObrotroParameterSets.Name,
            SupportsShouldProcess = true)]
    public class SetAdministratorCmdlet : SetAdministratorCmdletBase
    {
        /// <summary>Specifies the name of an existing administrator</summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [Alias("Name", "DisplayName", "AccountDisplayName")]
        [ValidateNotNullOrEmpty]
        public string[] AdministratorName 
        {
            // ValidateNotNullOrEmpty rejects a null or empty array, and any null or empty name in
            // it, before the value reaches InputName.
            get { return InputName; }
            set { InputName = value; }
        }

        /// <summary>
        /// InputObject is mandatory only in ByObject, so passing administrator objects selects that
        /// parameter set.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        [ValidateNotNull]
        public XAAdministrator[] InputObject
        {
            get { return InputAdministrator; }
            set { InputAdministrator = value; }
        }
        
        /// <summary>
        /// Get/Sets the administrator type
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)] 
        [ValidateNotNull]
        public AdministratorType? AdministratorType
        {
            // Each setting is written onto the shared Administrator template. ValidateNotNull
            // rejects an explicit $null, while a parameter that is left out stays null.
            get { return Administrator.AdministratorType; }
            set { Administrator.AdministratorType = value; }
        }


        /// <summary>
        /// Get/Sets whether or not this Administrator Account is enabled.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? Enabled
        {
            // The nullable bool gives three states: not given (null), true, or false.
            get { return Administrator.Enabled; }
            set { Administrator.Enabled = value; }
        }

        /// <summary>
        /// Get/Sets the farm privileges granted to this Administrator Account.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public FarmPrivilege[] FarmPrivileges
        {
            get { return Administrator.FarmPrivileges; }
            // If the parameter is not given, FarmPrivileges stays null.
            set { Administrator.FarmPrivileges = value; }
        }

        [Parameter]
        public SwitchParameter PassThru
        {
            // The switch is stored in InputPassThru in the base class.
            get { return (SwitchParameter)InputPassThru; }
            set { InputPassThru = (bool)value; }
        }
    }
}
