/*
 * Refreshes farm file types from one of three sources chosen by parameter set: named servers, a
 * streaming profile with an optional program, or a file type described field by field. The Name
 * and ProfileLocation parameters write straight into one UpdateFileTypeParams, and the Object
 * fields are packed into an XAFileType on it. After one confirmation the whole object goes to the
 * file type service.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Updates the farm's file types from the registry of servers, or from the file types of a
    /// program in a streaming profile.
    /// </summary>
    [Cmdlet(VerbsData.Update, ObrotroNouns.FileType, DefaultParameterSetName = ObrotroParameterSets.Name, SupportsShouldProcess = true)]
    [XAOutputType(null)]
    [Example("C:\\PS>{0} XA-SRV01", 1)]
    [RelatedLink(typeof(GetFileTypeCmdlet))]
    public class UpdateFileTypeCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// One instance serves every pipeline record of the command, so a value bound for an
        /// earlier record stays on it until rebound.
        /// </summary>
        private UpdateFileTypeParams input = new UpdateFileTypeParams();

        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Name, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string[] ServerName
        {
            get { return input.ServerName; }
            set { input.ServerName = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.ProfileLocation, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string ProfileLocation
        {
            get { return input.ProfileLocation; }
            set { input.ProfileLocation = value; }
        }

        [Parameter(ParameterSetName = ObrotroParameterSets.ProfileLocation, ValueFromPipelineByPropertyName = true)]
        public string ProfileProgramName
        {
            get { return input.ProfileProgramName; }
            set { input.ProfileProgramName = value; }
        }

        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string FileTypeName { get; set; }

        [Parameter(ParameterSetName = ObrotroParameterSets.Object, ValueFromPipelineByPropertyName = true)]
        public string Description { get; set; }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.Object, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string[] Extensions { get; set; }

        [Parameter(ParameterSetName = ObrotroParameterSets.Object, ValueFromPipelineByPropertyName = true)]
        public string[] MimeTypes { get; set; }

        [Parameter(ParameterSetName = ObrotroParameterSets.Object, ValueFromPipelineByPropertyName = true)]
        public string[] Executables { get; set; }

        protected override void ProcessRecordInternal()
        {
            if (ParameterSetName == ObrotroParameterSets.Object)
            {
                // Unset optional fields such as Description or MimeTypes are passed as null in the
                // new file type.
                input.FileType = new XAFileType(FileTypeName) { Description = Description, Extensions = Extensions, MimeTypes = MimeTypes, Executables = Executables };
            }
            // The confirmation target depends on the set: servers XA1 and XA2 give "XA1, XA2", and
            // the profile set shows ProfileLocation. In the Object set ProfileLocation is null, so
            // the target falls back to FileTypeName.
            string target = ParameterSetName == ObrotroParameterSets.Name ? string.Join(", ", ServerName) : ProfileLocation ?? FileTypeName;
            if (!ShouldProcess(target))
            {
                return;
            }
            // The set name is stored only after confirmation, just before the call, so the service
            // receives it together with the fields of that set.
            input.ParameterSetName = ParameterSetName;
            TaskResults results = GetService<IFileTypeTasks>().UpdateFileType(input);
            CheckImaError(results.ErrorItems);
        }
    }
}
