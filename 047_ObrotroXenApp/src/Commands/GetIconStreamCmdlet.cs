using System;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Core;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">Retrieves a streaming icon.</para>
    /// <para type="description">The Get-XAIconStream cmdlet retrieves an icon from a file, a content location, an application profile, the default icon of an application type, the Obrotro provided icon or binary icon data.
    /// </para>
    /// <example>
    ///    <code>C:\PS>Get-XAIconStream icon1.dll</code>
    ///    <para>Retrieves an icon from icon1.dll.</para>
    /// </example>
    /// <example>
    ///    <code>C:\PS>Get-XAIconStream c:\icons\icon1.dll -ServerName Server1 –Index 0</code>
    ///    <para>Retrieves the first icon in c:\icons\icon1.dll on Server1.</para>
    /// </example>
    /// <example>
    ///    <code>C:\PS>Get-XAIconStream \\Server1\Share\app1.profile app1.exe –Index 0</code>
    ///    <para>Retrieves the first icon of app1.exe from the application profile app1.profile.</para>
    /// </example>
    /// <example>
    ///    <code>C:\PS>Get-XAIconStream -TypeDefault StreamedToClient</code>
    ///    <para>Retrieves the default icon for the client side streaming application type.</para>
    /// </example>
    /// <example>
    ///    <code>C:\PS>Get-XAIconStream -ObrotroProvided</code>
    ///    <para>Retrieves the Obrotro icon.</para>
    /// </example>
    /// <example>
    ///    <code>C:\PS>Get-XAIconStream -ContentLocation http://website.com</code>
    ///    <para>Retrieves the icon for the web page specified by http://website.com</para>
    /// </example>
    /// <example>
    ///    <code>C:\PS>Get-XAIconStream -ContentLocation \\Server1\Share\proposal.doc</code>
    ///    <para>Retrieves the icon of the application associated with the file proposal.doc</para>
    /// </example>
    /// <example>
    ///    <code>C:\PS>Get-XAIconStream -IconData (Get-Content icon1.ico -Encoding Byte)</code>
    ///    <para>Retrieves an icon from binary data that represents one or more icons.</para>
    /// </example>
    /// </summary>
    [Cmdlet(VerbsCommon.Get, "XAIconStream", DefaultParameterSetName = "ByFileName")]
    [Example(@"C:\PS>{0} icon1.dll", 1)]
    [Example(@"C:\PS>{0} c:\icons\icon1.dll -ServerName Server1 –Index 0", 2)]
    [Example(@"C:\PS>{0} \\Server1\Share\app1.profile app1.exe –Index 0", 3)]
    [Example(@"C:\PS>{0} -TypeDefault StreamedToClient", 4)]
    [Example(@"C:\PS>{0} -ObrotroProvided", 5)]
    [Example(@"C:\PS>{0} -ContentLocation http://website.com", 6)]
    [Example(@"C:\PS>{0} -ContentLocation \\Server1\Share\proposal.doc", 7)]
    [Example(@"C:\PS>{0} -IconData (Get-Content icon1.ico -Encoding Byte)", 8)]
    public class GetIconStreamCmdlet : ObrotroCmdletBase
    {
        #region API Parameters

        /// <summary>
        /// One parameter object backs every parameter set. Only the properties of the bound set are
        /// filled, and the rest keep their defaults. IconData and EncodedIconData share one byte
        /// array, so ByInstance is the Base64 view of the ByObject data: bytes 00 01 02 read back
        /// as "AAEC". A malformed string makes Convert.FromBase64String throw FormatException
        /// during binding, and a null string leaves IconData unchanged. Index, limited to 0 through
        /// 9999, is available in every set.
        /// </summary>
        private GetIconStreamParams InputParams = new GetIconStreamParams();

        // ByFileName
        [Parameter(Mandatory = true, Position = 0, ParameterSetName = "ByFileName", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string FileName { get => InputParams.FileName; set => InputParams.FileName = value; }

        /// <summary>
        /// ServerName belongs only to ByFileName. The documented default is localhost.
        /// </summary>
        [Parameter(ParameterSetName = "ByFileName", ValueFromPipelineByPropertyName = true)]
        [ParameterDefaultValue("localhost")]
        [ValidateNotNullOrEmpty]
        public string ServerName { get => InputParams.ServerName; set => InputParams.ServerName = value; }

        // ByContentLocation
        [Parameter(Mandatory = true, ParameterSetName = "ByContentLocation", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string ContentLocation { get => InputParams.ContentLocation; set => InputParams.ContentLocation = value; }

        /// <summary>
        /// IgnoreFavIcon applies only to ContentLocation lookups, such as the web page example.
        /// </summary>
        [Parameter(ParameterSetName = "ByContentLocation", ValueFromPipelineByPropertyName = true)]
        public SwitchParameter IgnoreFavIcon { get => InputParams.IgnoreFavIcon; set => InputParams.IgnoreFavIcon = value; }

        // ByProfileLocation
        [Parameter(Mandatory = true, ParameterSetName = "ByProfileLocation", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string ProfileLocation { get => InputParams.ProfileLocation; set => InputParams.ProfileLocation = value; }

        /// <summary>
        /// A profile lookup needs both the profile path and the program name inside it, for example
        /// app1.profile and app1.exe.
        /// </summary>
        [Parameter(Mandatory = true, ParameterSetName = "ByProfileLocation", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string ProfileProgramName { get => InputParams.ProfileProgramName; set => InputParams.ProfileProgramName = value; }

        [Parameter(ParameterSetName = "ByProfileLocation", ValueFromPipelineByPropertyName = true)]
        public SwitchParameter ProfileDefault { get => InputParams.ProfileDefault; set => InputParams.ProfileDefault = value; }

        // ByTypeDefault
        [Parameter(Mandatory = true, ParameterSetName = "ByTypeDefault", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNull]
        public ApplicationType TypeDefault { get => InputParams.TypeDefault; set => InputParams.TypeDefault = value; }

        // ByName
        [Parameter(Mandatory = true, ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        public SwitchParameter ObrotroProvided { get => InputParams.ObrotroProvided; set => InputParams.ObrotroProvided = value; }

        // Index
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(0, 9999)]
        public int? Index { get => InputParams.Index; set => InputParams.Index = value; }

        // ByObject
        [Parameter(Mandatory = true, ParameterSetName = "ByObject", ValueFromPipelineByPropertyName = true)]
        public byte[] IconData { get => InputParams.IconData; set => InputParams.IconData = value; }

        // ByInstance
        [Parameter(Mandatory = true, ParameterSetName = "ByInstance", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNullOrEmpty]
        public string EncodedIconData { get => InputParams.IconData == null ? null : Convert.ToBase64String(InputParams.IconData); set { if (value != null) InputParams.IconData = Convert.FromBase64String(value); } }

        #endregion

        #region Cmdlet Overrides

        /// <summary>
        /// Overridden to false for every parameter set of this cmdlet.
        /// </summary>
        protected override bool RequireIma { get { return false; } }
        protected override void ProcessRecordInternal()
        {
            IAppTasks AppTasks = GetService<IAppTasks>();
            // The service needs the set name to know which fields of the shared params object are
            // meaningful.
            InputParams.ParameterSetName = ParameterSetName;
            GetIconStreamResults returnValue = AppTasks.GetIconStream(InputParams);
            CheckImaError(returnValue.ErrorItems);
            // Passing true writes each icon as its own pipeline object.
            WriteObject(returnValue.Icons, true);
        }

        #endregion
    }
}
