using System.Management.Automation;
using System.Data.SqlClient;
using Obrotro.Common.Commands.Data;

namespace Obrotro.Common.Commands
{
    /// <summary>
    /// The one and only cmdlet for getting profile PSObjects. Profiles are ASCII-encoded 
    /// text files that define and/or reference user documents, volumes, applications, 
    /// plugins, and locations where the user can retrieve documents. Right now this cmdlet
    /// only enumerates profile information  for the ICA application section, but the rest of 
    /// the logic needed for the underlying Streaming Profile API is available.
    /// </summary>
    /// <remarks>
    /// Supporting Sources include:
    /// - Profile Files (.profile and .profiles). These can be specified as a path.
    /// - Profile Sections (src or icaFile), which may in part specify a profile file, and is 
    /// usually extracted from an Ica file directly.
    /// - Plugin Zip Files, which export all types listed above.
    /// The return object is Obrotro.Common.Commands.Data.CtxProfileApplication.
    /// </remarks>
    [Cmdlet(VerbsCommon.Get, "CtxProfileApplication")]
    [XAOutputType(typeof(CtxProfileApplication))]
    public class GetStreamingProfileCmdlet : BaseCmdlet
    {
        #region Public Parameters

        /// <summary>
        /// This specifies the location of the Profile. The Profile may be either
        /// a path to a file, or a configuration section of an Ica file. 
        /// </summary>
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByProfileLocation", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string[] ProfileLocation { get; set; }
        #endregion

        #region Overriden Members

        /// <summary>
        /// Scenario Record Cmdlet behaviour
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            ProfileModel model = new ProfileModel();
            // The whole array of locations is handled in one model call per pipeline record.
            model.GetProfile(ProfileLocation);

            // Any errors that we encounter are to be dealt with in a common fashion accross 
            // all cmdlets. Calling the function CheckError defined in base cmdlet checks 
            // for any occurences of error while executing a cmdlet and based on the error(s)
            // accordingly writes them out to trace tool and writes out the error(s)
            CheckError(model.Errors);
            // Items are written whether or not errors occurred.
            WriteObject(model.Items, true);
        }
        #endregion
    }
}
