/*
 * Reads administrators through the base class's two-argument EnumAdministrators, which queries
 * IAdministratorTasks for the bound parameter set. It then writes privileges from each
 * administrator. Without FolderPath, the farm privileges are written. With it, each folder entry
 * whose path FilterStrings matches against the FolderPath values contributes its privileges. An
 * administrator whose list is null contributes nothing.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the farm privileges of administrators or, with FolderPath, their privileges on the
    /// folders that match it. Only custom administrators have privileges of their own to list.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.AdministratorPrivilege, DefaultParameterSetName = ObrotroParameterSets.Name)]
    [XAOutputType(typeof(FarmPrivilege))]
    [Example("C:\\PS>{0} OBROTRO\\alice", 1)]
    [RelatedLink(typeof(AddAdministratorPrivilegeCmdlet))]
    [RelatedLink(typeof(RemoveAdministratorPrivilegeCmdlet))]
    public class GetAdministratorPrivilegeCmdlet : GetAdministratorCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [Alias("Name", "DisplayName", "AccountDisplayName")]
        public string[] AdministratorName
        {
            get { return InputParams.Name; }
            set { InputParams.Name = value; }
        }

        /// <summary>
        /// Unlike the name set, this set does not bind from the pipeline.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        [ValidateNotNull]
        public XAAdministrator[] InputObject
        {
            get { return InputParams.InputObject; }
            set { InputParams.InputObject = value; }
        }

        /// <summary>
        /// The switch value is never read. Binding it only selects the parameter set that is handed
        /// to EnumAdministrators, which sets Current when the set name is ByCurrentAdmin.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.CurrentAdmin)]
        public SwitchParameter Current { get; set; }

        /// <summary>
        /// Several paths can be given; a folder's privileges are written when FilterStrings accepts
        /// its path against them.
        /// </summary>
        [Parameter]
        public string[] FolderPath { get; set; }

        protected override void ProcessRecordInternal()
        {
            // This overload always calls the service with InputParams, so even plain names and
            // given objects are looked up again rather than used as they are.
            foreach (XAAdministrator admin in EnumAdministrators(this, ParameterSetName))
            {
                if (FolderPath == null)
                {
                    // FarmPrivileges can be null, so it is checked before writing to avoid writing
                    // a null entry.
                    if (admin.FarmPrivileges != null)
                        WriteObject(admin.FarmPrivileges, true);
                }
                else if (admin.FolderPrivileges != null)
                {
                    foreach (AdministratorFolder folder in admin.FolderPrivileges)
                    {
                        // A folder whose path fails FilterStrings is skipped, so an administrator
                        // may write only some of its folders, or none.
                        if (FilterStrings(FolderPath, folder.FolderPath))
                        {
                            WriteObject(folder.FolderPrivileges, true);
                        }
                    }
                }
            }
        }
    }
}
