using System;
using System.Management.Automation;
using System.Data.SqlClient;
using System.IO;
using Obrotro.Common.Commands.Data;
using System.Linq;

namespace Obrotro.Common.Commands
{
    /// <summary>
    /// The one and only cmdlet for getting icons. It gets icons from a
    /// variaety of sources, based on a common data structure.
    /// </summary>
    /// <remarks>
    /// Supporting sources include:
    /// - Executable Files (files .exe .dll .ocx .cpl)
    /// - Files with internal icons (.ico .bmp .png)
    /// - Comma Seperated Content Locations
    /// - Well-Known Programs
    /// - Profile Locations
    /// - Default, when all else fails
    /// The object parameters may be specified as:
    /// - Raw icon objects coming from an external data store
    /// - Instances of the parameter set object returned by Get-CtxIcon
    /// This cmdlet returns CtxIcon objects.
    /// </remarks>
    [Cmdlet(VerbsCommon.Get, "CtxIcon", DefaultParameterSetName = "ByFileName")]
    [XAOutputType(typeof(CtxIcon))]
    public class GetIconStreamCmdlet : BaseCmdlet
    {
        #region Public Semantic Parameters

        #region By Filename

        /// <summary>
        /// Get an icon stream from a file's internal icon. For files that have resources, this 
        /// will be the first found icon, or default to the file's icon. For file formats with 
        /// internal icons (bmp ico), the icon will be retrieved.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, ParameterSetName = "ByFileName", Position = 0, ValueFromPipelineByPropertyName = true)]
        public string FileName { get; set; }

        /// <summary>
        /// Empty or unspecified values default to the local server name
        /// </summary>
        [Parameter(ParameterSetName = "ByFileName", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string ServerName { get; set; }
        #endregion

        #region By Content Location

        /// <summary>
        /// Get an icon stream from a comma-seperated <i>content location</i>,
        /// as specified in ICA. The data must be preceeded by the string "URL:".
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, ParameterSetName = "ByContentLocation", ValueFromPipelineByPropertyName = true)]
        public string ContentLocation { get; set; }

        /// <summary>
        /// For just the content location, with no related profile, a default ico
        /// will be retrieved from the web root, if there is one. Specifying this option guarantees the return 
        /// to be the configured icon, or null if there is no configured icon.
        /// </summary>
        [Parameter(ParameterSetName = "ByContentLocation", ValueFromPipelineByPropertyName = true)]
        public SwitchParameter IgnoreFavIcon { get; set; }
        #endregion

        #region By Profile Location

        /// <summary>
        /// Get an icon stream from an ICA file. This may be either a path
        /// to the ICA file on the disk, or the contents of the ICA file passed
        /// to the cmdlet via the pipeline. The path string is identified by the 
        /// ICA file extension.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, ParameterSetName = "ByProfileLocation", ValueFromPipelineByPropertyName = true)]
        public string ProfileLocation { get; set; }

        /// <summary>
        /// Inspect the ICA for this program name instead of the program name
        /// associated with the ProfileLocation.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(ParameterSetName = "ByProfileLocation", ValueFromPipelineByPropertyName = true)]
        public string ProfileProgramName { get; set; }

        /// <summary>
        /// Get only the default icon for the specified ICA profile
        /// </summary>
        [Parameter(ParameterSetName = "ByProfileLocation", ValueFromPipelineByPropertyName = true)]
        public SwitchParameter ProfileDefault { get; set; }
        #endregion

        #region By Type Default

        /// <summary>
        /// Get an icon stream from the static icon data within the module, 
        /// as designated by the icon type. Generally used as the fallack 
        /// for when all else fails to find an icon.
        /// </summary>
        [ValidateNotNull]
        [Parameter(Mandatory = true, ParameterSetName = "ByTypeDefault", ValueFromPipelineByPropertyName = true)]
        public ApplicationIconType TypeDefault { get; set; }
        #endregion

        #region By Obrotro Provided Default

        /// <summary>
        /// The Obrotro Provided Default icon is  unique from the Static icon.
        /// For apps that are provisioned via WebInterface that don't have any
        /// configured icons use the Obrotro provided default and all others 
        /// will play off the application type.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "ByObrotroProvided", ValueFromPipelineByPropertyName = true)]
        public SwitchParameter ObrotroProvided { get; set; }

        #endregion

        #region By Index Resource

        /// <summary>
        /// Get an icon at a specific index into the collection of icons
        /// that a resource holds. If the index is not present in the resource,
        /// Get-CtxIcon will use its built in fall backs to seek a better icon. 
        /// </summary>
        [ValidateRange(0, 9999)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public int? Index { get; set; }
        #endregion

        #region By Object

        /// <summary>
        /// Get an icon stream from raw icon data.
        /// </summary>
        [Parameter(ParameterSetName = "ByObject", Mandatory = true, ValueFromPipelineByPropertyName = true)]
        public byte[] IconData { get; set; }

        /// <summary>
        /// The icon data encoded as a base64 string, as held by the objects returned by Get-CtxIcon.
        /// </summary>
        [ValidateNotNullOrEmpty]
        [Parameter(ParameterSetName = "ByInstance", Mandatory = true, ValueFromPipelineByPropertyName = true)]
        public string EncodedIconData
        {
            // The base64 form mirrors IconData, so objects returned by Get-CtxIcon can be piped
            // back in by property name.
            get
            {
                if (IconData == null)
                {
                    return null;
                }
                return Convert.ToBase64String(IconData);
            }
            set
            {
                // A null value leaves any IconData already set unchanged.
                if (value == null)
                {
                    return;
                }
                // Invalid base64 raises a FormatException during parameter binding.
                IconData = Convert.FromBase64String(value);
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Resolves relative PowerShell paths against the current location; absolute URIs and bare
        /// file names are left unchanged.
        /// </summary>
        private void ExpandFileName()
        {
            Uri url;
            if (!Uri.TryCreate(FileName, UriKind.RelativeOrAbsolute, out url))
                return;
            if (url.IsAbsoluteUri)
                return;
            // A bare name with no directory part is kept as it is, so it can be resolved by the
            // model rather than as a PowerShell path.
            if (Path.GetFileName(FileName) == FileName)
                return;
            try
            {
                ProviderInfo provider;
                // Only the first resolved path is used when a wildcard matches several files.
                FileName = GetResolvedProviderPathFromPSPath(FileName, out provider).First<String>();
            }
            catch (ItemNotFoundException e)
            {
                // A path that cannot be resolved is only traced, and the unresolved name is passed
                // on.
                LocalTrace.TraceError(e.Message);
            }
        }

        #region Overriden Members

        /// <summary>
        /// Cmdlet and core model behavior implementation.
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            // Index applies to every parameter set; null leaves the choice to the model.
            IconModel model = new IconModel(Index);

            switch (ParameterSetName)
            {
                case "ByFileName":
                    ExpandFileName();
                    model.GetIconStreamsByFileName(FileName, this.ServerName);
                    break;

                case "ByContentLocation":
                    model.GetIconStreamsByContentLocation(ContentLocation, IgnoreFavIcon);
                    break;

                case "ByProfileLocation":
                    model.GetIconStreamsByProfileLocation(ProfileLocation, ProfileProgramName, ProfileDefault);
                    break;

                case "ByTypeDefault":
                    model.GetIconStreamsByTypeDefault(TypeDefault);
                    break;

                case "ByObrotroProvided":
                    model.GetIconStreamsByObrotroProvided();
                    break;

                case "ByObject":
                case "ByInstance":
                    // Both sets feed the same bytes, because EncodedIconData decodes into
                    // IconData.
                    model.GetIconStreamsByInputObject(IconData);
                    break;

                default:
                    break;
            }

            // Any errors that we encounter are to be dealt with in a common fashion accross 
            // all cmdlets. Calling the function CheckError defined in base cmdlet checks 
            // for any occurences of error while executing a cmdlet and based on the error(s)
            // accordingly writes them out to trace tool and writes out the error(s)
            CheckError(model.Errors);
            // Icons are written even when errors were reported, so partial results still reach the
            // pipeline.
            this.WriteObject(model.Icons, true);
        }
        #endregion
    }
}
