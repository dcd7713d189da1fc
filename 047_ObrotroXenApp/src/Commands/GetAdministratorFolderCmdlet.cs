/*
 * Lists the folder privilege entries of administrators chosen by name, by object or as the current
 * administrator. Each entry whose folder path passes the optional FolderPath filter is written to
 * the pipeline. Names and objects go into inherited input, which EnumAdministrators reads for the
 * active parameter set.
 */
using System.Management.Automation;

namespace Obrotro.XenApp.Commands
{
    [XAOutputTypeAttribute(typeof(AdministratorFolder))]
    [Cmdlet(VerbsCommon.Get, "XAAdministratorFolder", DefaultParameterSetName = "ByName")]
    public class GetAdministratorFolderCmdlet : GetAdministratorCmdletBase
    {
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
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
        /// The switch value itself is never read here. Choosing this set matters because
        /// ParameterSetName is passed to EnumAdministrators.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "ByCurrentAdmin")]
        public SwitchParameter Current { get; set; }

        [Parameter]
        public string[] FolderPath { get; set; }

        #region Override methods

        protected override void ProcessRecordInternal()
        {
            foreach (var admin in EnumAdministrators((IErrorHandler)this, ParameterSetName))
            {
                // An administrator without folder privileges yields no output instead of failing.
                if (admin.FolderPrivileges != null)
                {
                    foreach (var folderPriv in admin.FolderPrivileges)
                    {
                        // Each path is wrapped in a one-element array so that FilterStrings can
                        // compare it with the filter, and entries that fail the filter are
                        // skipped.
                        if (!FilterStrings(FolderPath, new string[] { folderPriv.FolderPath })) continue;

                        WriteObject(folderPriv);
                    }
                }
            }
        }
        #endregion
    }
}
