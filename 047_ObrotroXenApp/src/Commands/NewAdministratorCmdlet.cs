using System;
using System.Management.Automation;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// The "New-XAAdministrator" cmdlet creates a new administrator rights for the XenApp farm.
    /// </summary>
    [XAOutputType(typeof(XAAdministrator))]
    [Cmdlet(VerbsCommon.New, ObrotroNouns.Administrator, SupportsShouldProcess = true)]
    public class NewAdministratorCmdlet : SetAdministratorCmdletBase
    {
        /// <summary>
        /// Specifies the name of the new administrator
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [Alias("Name")]
        [ValidateNotNullOrEmpty]
        public string AdministratorName
        {
            // This takes a single name, unlike Set and Remove, which take arrays of names.
            // ValidateNotNullOrEmpty rejects null or empty text.
            get { return Administrator.AdministratorName; }
            set { Administrator.AdministratorName = value; }
        }

        /// <summary>
        /// Get/Sets the administrator type
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateNotNull]
        [Alias("Type")]
        public AdministratorType? AdministratorType
        {
            // ValidateNotNull refuses an explicit $null. If the parameter is left out, the type
            // stays null on the template.
            get { return Administrator.AdministratorType; }
            set { Administrator.AdministratorType = value; }
        }


        /// <summary>
        /// Get/Sets whether or not this Administrator Account is enabled.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? Enabled
        {
            get { return Administrator.Enabled; }
            set { Administrator.Enabled = value; }
        }

        /// <summary>
        /// Get/Sets the farm privileges granted to this Administrator Account.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public FarmPrivilege[] FarmPrivileges
        {
            // If the parameter is not given, FarmPrivileges stays null on the new administrator.
            get { return Administrator.FarmPrivileges; }
            set { Administrator.FarmPrivileges = value; }
        }

        protected override bool IsAddCmdlet
        {
            // Returning true marks this cmdlet as the create path of the shared administrator
            // base.
            get { return true; }
        }

        /// <summary>
        /// PowerShell builds the cmdlet before it binds parameters, so this default of true is set
        /// first and an explicit -Enabled $false still overrides it.
        /// </summary>
        public NewAdministratorCmdlet()
        {
            this.Administrator.Enabled = true;
        }
    }
}
