using System.Management.Automation;
using Obrotro.XenApp.Service;


namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">The "Get-XAAdministrator" cmdlet returns a list of administrators defined in the farm and their accessible folders.</para>
    /// <para type="description">The "Get-XAAdministrator" cmdlet returns a list of administrators defined in the farm and their accessible folders. You can optionally specify a pattern for selecting certain administrators by name.</para>
    /// <para type="link">New-XAAdministrator</para>
    /// <para type="link">Remove-XAAdministrator</para>
    /// <para type="link">Set-XAAdministrator</para>
    /// <example>
    ///     <para>This command retrieves all of the administrators in the farm whose names start with the letter A.</para>  
    ///     <code>C:\PS> Get-XAAdministrator a*</code>
    /// </example>
    /// </summary>

    [XAOutputType(typeof(XAAdministrator))]
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.Administrator, DefaultParameterSetName = ObrotroParameterSets.Name)]
    public class GetAdministratorCmdlet : GetAdministratorCmdletBase
    {
        /// <summary>
        /// <para type="description">Specifies the name of an existing administrator</para>
        /// </summary>
        [Parameter(Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [Alias("Name", "DisplayName", "AccountDisplayName")]
        [ValidateNotNullOrEmpty]
        public string[] AdministratorName
        {
            // The name is optional in ByName, the default set. Running the cmdlet with no
            // arguments therefore binds ByName with InputParams.Name left null.
            get { return InputParams.Name; }
            set { InputParams.Name = value; }
        }
        

        /// <summary>
        /// <para type="description">Specifies the folder in which all administrators contained by or in subfolders should be returned</para>
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.FolderPath, ValueFromPipelineByPropertyName = false)]
        public string[] FolderPath
        {
            // FolderPath is mandatory only in ByFolderPath. It does not bind from pipeline
            // properties, so a piped object with a FolderPath property never switches to that set.
            get { return InputParams.FolderPath; }
            set { InputParams.FolderPath = value; }
        }

        /// <summary>
        /// Get the administrator on this machine
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.CurrentAdmin)]
        public SwitchParameter Current { get; set; }


        /// <summary>
        /// InputObject is mandatory only in ByObject, so passing administrator objects selects that
        /// set. ValidateNotNull rejects a null array.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object)]
        [ValidateNotNull]
        public XAAdministrator[] InputObject
        {
            get { return InputParams.InputObject; }
            set { InputParams.InputObject = value; }
        }


        /// <summary>
        /// Processes the record and makes we call to Server Admin service
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            // The cmdlet and its active parameter set name are both handed to EnumAdministrators.
            // The true argument enumerates the result, so each administrator is written as its own
            // pipeline object.
            WriteObject(EnumAdministrators(this, ParameterSetName), true);
        }
    }
}
