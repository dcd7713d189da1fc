/*
 * Removes farm privileges and folder privileges from the administrators the user confirms, in one
 * service call per record. The arguments are checked once in BeginProcessingInternal. After that,
 * each record resolves the names, copies the privilege parameters into
 * AdministratorPrivilegeParams and calls RemoveAdministratorPrivilege. With PassThru, the updated
 * administrators are fetched again by the names the service returns.
 */
using Obrotro.XenApp.Service;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;

namespace Obrotro.XenApp.Commands
{
    [XAOutputTypeAttribute(typeof(XAAdministrator))]
    [Cmdlet(VerbsCommon.Remove, "XAAdministratorPrivilege", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    public class RemoveAdministratorPrivilegeCmdlet : CommonAdministratorCmdletBase
    {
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

        [Parameter(Position = 1)]
        public FarmPrivilege[] FarmPrivileges { get; set; }

        [Parameter(Position = 2)]
        public string[] FolderPath { get; set; }

        [Parameter(Position = 3)]
        public FolderPrivilege[] FolderPrivileges { get; set; }

        [Parameter]
        public SwitchParameter PassThru
        {
            get { return InputPassThru; }
            set { InputPassThru = value; }
        }

        #region Override methods

        /// <summary>
        /// FolderPath and FolderPrivileges must be given together: folder privileges mean nothing
        /// without the folders they apply to, and paths alone name nothing to remove.
        /// FarmPrivileges on its own passes this check.
        /// </summary>
        protected override void BeginProcessingInternal()
        {
            if (FolderPrivileges != null && FolderPath == null)
                ThrowArgumentError(LocalizedStrings.ErrorFolderPathNotSpecified, "FolderPath", null);
            if (FolderPrivileges == null && FolderPath != null)
                ThrowArgumentError(LocalizedStrings.ErrorFolderPrivilegesNotSpecified, "FolderPrivs", null);
        }

        protected override void ProcessRecordInternal()
        {
            var conn = GetService<IAdministratorTasks>();

            var taskParams = new AdministratorPrivilegeParams
            {
                ParameterSetName = ParameterSetName,
                Names = EnumShouldProcessAdministrators().ToArray()
            };
            // If no administrator was resolved or confirmed, processing stops before the
            // privileges are copied and before the service is called.
            if (taskParams.Names.Length == 0)
                return;

            taskParams.FarmPrivileges = FarmPrivileges;
            taskParams.FolderPath = FolderPath;
            taskParams.FolderPrivileges = FolderPrivileges;

            TaskResults results = conn.RemoveAdministratorPrivilege(taskParams);
            CheckImaError(results.ErrorItems);
            if (InputPassThru)
                WriteObject(GetAdministratorCmdletBase.GetAdministratorByName(results.PassthruItems, conn, this), true);
        }
        #endregion
    }
}
