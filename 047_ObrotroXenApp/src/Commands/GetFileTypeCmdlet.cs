/*
 * Gets file types for the whole farm, for applications by browser name, for a program location, or
 * for a program in a streaming profile. Each case is its own parameter set writing into one
 * GetFileTypeParams. ProcessRecordInternal tags the query with the bound set, calls the file type
 * service, reports errors and writes each file type.
 */
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Gets the file types of the farm, of applications, of a program location on the server or of
    /// a program in a streaming profile.
    /// </summary>
    [Cmdlet(VerbsCommon.Get, ObrotroNouns.FileType, DefaultParameterSetName = ObrotroParameterSets.Farm)]
    [XAOutputType(typeof(XAFileType))]
    [Example("C:\\PS>{0} -BrowserName Notepad", 1)]
    [RelatedLink(typeof(UpdateFileTypeCmdlet))]
    [RelatedLink(typeof(AddAppFileTypeCmdlet))]
    public class GetFileTypeCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// The one query object that all parameters fill. It is reused across pipeline records
        /// without being reset.
        /// </summary>
        private GetFileTypeParams input = new GetFileTypeParams();

        /// <summary>
        /// All the file types of the farm; this is also what the command gets without parameters.
        /// </summary>
        [Parameter(ParameterSetName = ObrotroParameterSets.Farm)]
        public SwitchParameter Farm { get; set; }

        /// <summary>
        /// This parameter is mandatory in its set, so supplying BrowserName moves binding from the
        /// default Farm set to the ApplicationName set.
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = ObrotroParameterSets.ApplicationName, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string[] BrowserName
        {
            get { return input.BrowserName; }
            set { input.BrowserName = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.ProgramLocation, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string ProgramLocation
        {
            get { return input.ProgramLocation; }
            set { input.ProgramLocation = value; }
        }

        [Parameter(Mandatory = true, ParameterSetName = ObrotroParameterSets.ProfileLocation, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string ProfileLocation
        {
            get { return input.ProfileLocation; }
            set { input.ProfileLocation = value; }
        }

        /// <summary>
        /// This parameter is optional. When it is left out, the query carries a null program name
        /// along with the profile location.
        /// </summary>
        [Parameter(ParameterSetName = ObrotroParameterSets.ProfileLocation, ValueFromPipelineByPropertyName = true)]
        public string ProfileProgramName
        {
            get { return input.ProfileProgramName; }
            set { input.ProfileProgramName = value; }
        }

        protected override void ProcessRecordInternal()
        {
            // The Farm switch's value is never read. Choosing its set, or passing no parameters at
            // all, reaches the service only through this set name.
            input.ParameterSetName = ParameterSetName;
            GetFileTypeResults results = GetService<IFileTypeTasks>().GetFileType(input);
            CheckImaError(results.ErrorItems);
            // Passing true writes each file type as a separate pipeline object.
            WriteObject(results.FileTypes, true);
        }
    }
}
