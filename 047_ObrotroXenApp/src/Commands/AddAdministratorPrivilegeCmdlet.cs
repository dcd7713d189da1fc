/*
 * Adds farm and folder privileges to the named or piped administrators by passing them directly to
 * IAdministratorTasks.AddAdministratorPrivilege. It does not use the base class's template update.
 * The parameter checks run once, before any input is read. Each input record then sends one
 * request, and the administrators the service reports back are read again by name and written out.
 */
using System.Linq;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Adds farm and folder privileges to administrators chosen by name or by object, and writes
    /// the changed administrators, read again from the farm.
    /// </summary>
    [Cmdlet(VerbsCommon.Add, ObrotroNouns.AdministratorPrivilege, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAAdministrator))]
    [Example("C:\\PS>{0} OBROTRO\\alice -FarmPrivileges ViewFarm", 1)]
    [RelatedLink(typeof(GetAdministratorPrivilegeCmdlet))]
    [RelatedLink(typeof(RemoveAdministratorPrivilegeCmdlet))]
    public class AddAdministratorPrivilegeCmdlet : CommonAdministratorCmdletBase
    {
        /// <summary>
        /// The value is kept in InputParams instead of a field of this class, as InputObject is;
        /// each parameter set fills its own member.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [Alias("Name", "DisplayName", "AccountDisplayName")]
        public string[] AdministratorName
        {
            get { return InputParams.Name; }
            set { InputParams.Name = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        [ValidateNotNull]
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

        /// <summary>
        /// At least one kind of privilege must be given; FolderPath and FolderPrivileges go
        /// together.
        /// </summary>
        protected override void BeginProcessingInternal()
        {
            // Traces of the three checks: FarmPrivileges alone passes all of them; FolderPath
            // alone fails the third check; FolderPrivileges alone fails the second. Giving nothing
            // at all fails the first check.
            if (FarmPrivileges == null && FolderPrivileges == null && FolderPath == null)
                ThrowArgumentError(LocalizedStrings.ErrorPrivilegesNotSpecified, "Privileges", null);
            if (FolderPrivileges != null && FolderPath == null)
                ThrowArgumentError(LocalizedStrings.ErrorFolderPathNotSpecified, "FolderPath", null);
            if (FolderPrivileges == null && FolderPath != null)
                ThrowArgumentError(LocalizedStrings.ErrorFolderPrivilegesNotSpecified, "FolderPrivs", null);
        }

        /// <summary>
        /// Replaces the base ProcessRecordInternal, so the Administrator template of
        /// CommonAdministratorCmdletBase is never applied by this command.
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            var conn = GetService<IAdministratorTasks>();
            var taskParams = new AdministratorPrivilegeParams
            {
                ParameterSetName = ParameterSetName,
                Names = EnumShouldProcessAdministrators().ToArray(),
            };
            // When the enumeration yields no names, the service is not called and nothing is
            // written for this record.
            if (taskParams.Names.Length == 0)
                return;

            taskParams.FarmPrivileges = FarmPrivileges;
            taskParams.FolderPath = FolderPath;
            taskParams.FolderPrivileges = FolderPrivileges;

            TaskResults results = conn.AddAdministratorPrivilege(taskParams);
            // Output appears only when CheckImaError returns true. The administrators are then
            // read again by the names in PassthruItems, and the true argument makes WriteObject
            // write each one separately.
            if (CheckImaError(results.ErrorItems))
                WriteObject(GetAdministratorCmdletBase.GetAdministratorByName(results.PassthruItems, conn, this), true);
        }
    }
}
