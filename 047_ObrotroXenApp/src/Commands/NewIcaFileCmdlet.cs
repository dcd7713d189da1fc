/*
 * Writes an ICA file for one published application. Each record first makes sure FilePath carries
 * the .ICA extension. PreprocessApp in the base class then resolves the target from BrowserName or
 * InputObject, and the call is rejected unless the ServerInstalled type is supported. Input,
 * holding the launch settings from the override parameters, goes to IAppTasks.GetIcaFile. The
 * returned lines are written to FilePath, resolved against the session's current file-system
 * location.
 */
using System;
using System.IO;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">Retrieves a published application as an ICA file.</para>
    /// <para type="description">The New-XAIcaFile cmdlet retrieves a published application as an ICA file using the IMA protocol. 
    /// </para>
    /// <example>
    ///    <code>C:\PS>New-XAIcaFile notepad -FilePath notepad.ica</code>
    ///    <para>Creates an ICA file named notepad.ica for the application notepad.</para>
    /// </example>
    /// </summary>
    [RelatedLink(typeof(GetAppCmdlet))]
    [Cmdlet(VerbsCommon.New, "XAIcaFile", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [Example(@"C:\PS>{0} notepad -FilePath notepad.ica", 1)]
    public class NewIcaFileCmdlet : SetAppCmdletBase
    {
        #region API Parameters

        /// <summary>
        /// Collects the optional launch settings: each override parameter below reads and writes
        /// one field of it, and App is filled in just before the service call.
        /// </summary>
        private GetIcaFileParams Input = new GetIcaFileParams();

        private const string IcaFileExt = ".ICA";

        /// <summary>
        /// Wraps the single name in a one-element InputName array for the base class; the getter
        /// returns that first element, or null before any value is bound.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true, Position = 0)]
        [ValidateNotNull]
        public string BrowserName { get { return InputName != null ? InputName[0] : null; } set { InputName = new string[] { value }; } }

        /// <summary>
        /// Uses the same single-element wrapping, into InputApp; each piped application object is
        /// handled in its own record.
        /// </summary>
        [Parameter(ParameterSetName = "ByObject", ValueFromPipeline = true, Mandatory = true)]
        [ValidateNotNull]
        public XAApplication InputObject { get { return InputApp != null ? InputApp[0] : null; } set { InputApp = new XAApplication[] { value }; } }

        [Parameter(Mandatory = true, ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string FilePath { get; set; }

        #endregion

        #region Overrides

        [Parameter]
        [ValidateNotNullOrEmpty]
        public string WindowType { get => Input.WindowType; set => Input.WindowType = value; }

        [Parameter]
        [ValidateNotNull]
        public ColorDepth? ColorDepth { get => Input.ColorDepth; set => Input.ColorDepth = value; }

        [Parameter]
        [ValidateNotNullOrEmpty]
        public EncryptionLevel? EncryptionLevel { get => Input.EncryptionLevel; set => Input.EncryptionLevel = value; }

        [Parameter]
        [ValidateNotNullOrEmpty]
        public AudioType? SoundType { get => Input.SoundType; set => Input.SoundType = value; }

        [Parameter]
        [ValidateNotNullOrEmpty]
        public bool? UseSeamless { get => Input.UseSeamless; set => Input.UseSeamless = value; }

        [Parameter]
        [ValidateNotNullOrEmpty]
        public bool? UseCompression { get => Input.UseCompression; set => Input.UseCompression = value; }

        [Parameter]
        [ValidateNotNullOrEmpty]
        public bool? UseSsl { get => Input.UseSsl; set => Input.UseSsl = value; }

        /// <summary>
        /// The ServerName alias lets piped objects with a ServerName property bind here too.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        [Alias("ServerName")]
        public string HttpServerName { get => Input.HttpServerName; set => Input.HttpServerName = value; }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateNotNull]
        [Alias("ServerPortNumber")]
        public ushort? HttpServerPortNumber { get => Input.HttpServerPortNumber; set => Input.HttpServerPortNumber = value; }

        #endregion

        #region Cmdlet Overrides

        /// <summary>
        /// FilePath is changed in place, ignoring case: notepad becomes notepad.ICA, while
        /// notepad.ica stays as it is.
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            // Add an ICA extension if one is not present
            if (!FilePath.EndsWith(IcaFileExt, StringComparison.OrdinalIgnoreCase))
                FilePath = FilePath + IcaFileExt;

            if (PreprocessApp())
            {
                // If AllTypesSupported rejects ServerInstalled for the resolved applications,
                // ThrowInvalidParameterError is called with the unsupported-type message before
                // any service call.
                if (!AllTypesSupported(ApplicationType.ServerInstalled))
                    ThrowInvalidParameterError(LocalizedStrings.ErrorOperationNotSupportedByAppType);

                IAppTasks AppTasks = GetService<IAppTasks>();
                // Only the first resolved name is sent, so each record requests one application.
                Input.App = AppName[0];
                GetIcaFileResults returnValue = AppTasks.GetIcaFile(Input);
                // The file is written only when CheckImaError returns true for the result's error
                // items.
                if (CheckImaError(returnValue.ErrorItems))
                {
                    // Path.Combine keeps an absolute FilePath as given and otherwise roots it at
                    // the current location. StreamWriter creates the file or overwrites an
                    // existing one, and the using block flushes and closes it.
                    using (TextWriter tw = new StreamWriter(Path.Combine(SessionState.Path.CurrentFileSystemLocation.ProviderPath, FilePath)))
                    {
                        foreach (string line in returnValue.IcaFile)
                        {
                            tw.WriteLine(line);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
