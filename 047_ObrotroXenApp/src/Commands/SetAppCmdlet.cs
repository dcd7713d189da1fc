using System;
using System.Management.Automation;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// <para type="synopsis">
    /// Sets properties of one or more applications.
    /// </para>
    /// <para type="description">
    /// The Set-XAApplication cmdlet sets properties of one or more existing applications.
    /// </para>
    /// <example>
    ///   <code>
    ///   C:\PS> Set-XAApplication -BrowserName "Notepad","Paint" -WorkingDirectory "C:\temp"
    ///   </code>
    ///   <para>
    ///   This example sets the working directory to C:\temp for the Notepad and Paint applications.
    ///   </para>
    /// </example>
    /// <example>
    ///   <code>
    ///   C:\PS> Set-XAApplication -BrowserName "Calculator" -ServerNames "CTX-SRV-01" -Accounts "CONTOSO\user1" -Enabled enable
    ///   </code>
    ///   <para>
    ///   This example sets server, account, and enabled properties for the Calculator application.
    ///   </para>
    /// </example>
    /// <example>
    ///   <code>
    ///   C:\PS> Get-XAApplication -BrowserName "App*" | Set-XAApplication -CachingOption None
    ///   </code>
    ///   <para>
    ///   This example gets all XAApplication objects that start with "App", and sets the CachingOption to None on each application.
    ///   </para>
    /// </example>
    /// <para type="link">Test-XAApplication</para>
    /// <para type="link">New-XAApplication</para>
    /// <para type="link">Get-XAApplication</para>
    /// <para type="link">Publish-XAApplication</para>
    /// <para type="link">Remove-XAApplication</para>
    /// <para type="link">New-XAApplicationFolder</para>
    /// <para type="link">Get-XAApplicationFolder</para>
    /// <para type="link">Copy-XAApplication</para>
    /// <para type="link">Copy-XAApplicationFolder</para>
    /// <para type="link">Move-XAApplication</para>
    /// <para type="link">Move-XAApplicationFolder</para>
    /// <para type="link">Rename-XAApplicationFolder</para>
    /// <para type="link">Merge-XAApplicationFolder</para>
    /// <para type="link">Remove-XAApplicationFolder</para>
    /// </summary>
    [CmdletAttribute(VerbsCommon.Set, "XAApplication", DefaultParameterSetName = "ByName", SupportsShouldProcess = true)]
    [XAOutputType(typeof(XAApplication))]
    public class SetAppCmdlet : SetAppCmdletBase
    {
        /// <summary>
        /// <para type="description">
        /// The BrowserName parameter specifies the browser name of the application whose properties you want to set. You can only set properties for one application at a time when you use this parameter.
        /// </para>
        /// </summary>
        [Alias("Name")]
        [ValidateNotNullOrEmpty()]
        [Parameter(ParameterSetName = "ByName", Position = 0, ValueFromPipelineByPropertyName = true, Mandatory = true)]
        public string[] BrowserName
        {
            // BrowserName is only a view over the base class's InputName, so "ByName" input and
            // anything else reading InputName share one array.
            get { return InputName; }
            set { InputName = value; }
        }

        /// <summary>
        /// <para type="description">
        /// The InputObject parameter specifies the application for which you want to set properties. Enter a variable that contains the application object, or type a command or expression that gets the application. This parameter accepts an array of applications, and it accepts piped input.
        /// </para>
        /// </summary>
        [ValidateNotNull()]
        [Parameter(ParameterSetName = "ByObject", Mandatory = true)]
        public XAApplication[] InputObject
        {
            // InputObject is stored in the base class's InputApp. The parameter is Mandatory only
            // in the "ByObject" set, so only one of BrowserName or InputObject is bound per call.
            get { return InputApp; }
            set { InputApp = value; }
        }

        /// <summary>
        /// <para type="description">
        /// The PassThru parameter passes the application object to the pipeline. By default, Set-XAApplication does not pass an application object.
        /// </para>
        /// </summary>
        [Parameter()]
        public SwitchParameter PassThru
        {
            // PassThru is held in the base class as InputPassThru; it only controls whether
            // objects are written out.
            get { return InputPassThru; }
            set { InputPassThru = value; }
        }

        #region Set-XAApplication parameters

        /// <summary>
        /// <para type="description">
        /// The Description parameter specifies the descriptive text to be associated with the
        /// application.
        /// </para>
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Description
        {
            // Description and the scalar parameters below write straight into
            // InputParam.AppTemplate, so each getter returns whatever was last bound, not the
            // current value on the server.
            set { InputParam.AppTemplate.Description = value; }
            get { return InputParam.AppTemplate.Description; }
        }

        /// <summary>
        /// <para type="description">
        /// The Enabled parameter specifies the enabled state of the application. You can use the words "enable" or "disable" for this value or, alternatively, you can use a boolean equivalent.
        /// </para>
        /// <maml:para>
        /// If this switch is used to explicitly enable a disabled application, but the application is disabled as a result of the server being disabled, the application will not be enabled.
        /// </maml:para>
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? Enabled
        {
            // Nullable so that leaving the parameter out can be told apart from an explicit false;
            // the same applies to every bool? and enum? parameter below.
            set { InputParam.AppTemplate.Enabled = value; }
            get { return InputParam.AppTemplate.Enabled; }
        }

        /// <summary>
        /// <para type="description">
        /// The HideWhenDisabled parameter specifies whether to display the application in
        /// the client's list of available applications when the application is in the disabled state.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.Name)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? HideWhenDisabled
        {
            set { InputParam.AppTemplate.HideWhenDisabled = value; }
            get { return InputParam.AppTemplate.HideWhenDisabled; }
        }

        /// <summary>
        /// <para type="description">
        /// The LoadBalancingApplicationCheckEnabled parameter specifies whether to verify that a particular application is available before allowing a client connection to that application.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.Name)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? LoadBalancingApplicationCheckEnabled
        {
            set { InputParam.AppTemplate.LoadBalancingApplicationCheckEnabled = value; }
            get { return InputParam.AppTemplate.LoadBalancingApplicationCheckEnabled; }
        }


        /// <summary>
        /// <para type="description">
        /// The CommandLineExecutable parameter specifies the executable name and fully qualified path of the
        /// executable. Include the executable's file name extension in the path.
        /// </para>
        /// </summary>
        [Alias("CommandLine")]
        [AppProperty(AppPage.Location)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string CommandLineExecutable
        {
            // Reachable by the alias CommandLine as well, so piped objects with either property
            // name bind here.
            set { InputParam.AppTemplate.CommandLineExecutable = value; }
            get { return InputParam.AppTemplate.CommandLineExecutable; }
        }

        /// <summary>
        /// <para type="description">
        /// The WorkingDirectory parameter specifies the fully qualified path and name of the application working
        /// directory. Enclose the working directory in double quotes if it contains spaces.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.Location)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string WorkingDirectory
        {
            set { InputParam.AppTemplate.WorkingDirectory = value; }
            get { return InputParam.AppTemplate.WorkingDirectory; }
        }

        /// <summary>
        /// <para type="description">
        /// The PreLaunch parameter specifies whether the external executable  will launch at the time a user logs on to the XenApp farm (that is, when a logon request is entered and validated).
        /// </para>
        /// </summary>
        [AppProperty(AppPage.Location)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? PreLaunch
        {
            set { InputParam.AppTemplate.PreLaunch = value; }
            get { return InputParam.AppTemplate.PreLaunch; }
        }

        /// <summary>
        /// <para type="description">
        /// The ServerNames parameter specifies a set of XenApp servers to associate with the application. This list of servers replaces any server information currently in the XenApp data store for the application.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.Servers)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("ServerName", "Servers")]
        public string[] ServerNames
        {
            // ServerNames is kept on InputParam, not AppTemplate; per the help text it replaces
            // the whole server list rather than adding to it.
            set { InputParam.ServerNames = value; }
            get { return InputParam.ServerNames; }
        }

        /// <summary>
        /// <para type="description">
        /// The WorkerGroupNames parameter specifies a collection of XenApp worker groups to associate with the application. This list of worker groups replaces any worker group information currently in the XenApp data store for the application.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.Servers)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("WorkerGroupName")]
        public string[] WorkerGroupNames
        {
            // Like ServerNames, this sits on InputParam and per the help text replaces the
            // existing worker group list.
            set { InputParam.WorkerGroupNames = value; }
            get { return InputParam.WorkerGroupNames; }
        }

        /// <summary>
        /// <para type="description">
        /// The AnonymousConnectionsAllowed parameter specifies whether to allow anonymous connections to this application.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.Accounts)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AnonymousConnectionsAllowed
        {
            set { InputParam.AppTemplate.AnonymousConnectionsAllowed = value; }
            get { return InputParam.AppTemplate.AnonymousConnectionsAllowed; }
        }

        /// <summary>
        /// <para type="description">
        /// The Accounts parameter specifies a collection of names of the Active Directory users or user groups you want to associate with the application. This list of users and user groups replaces any user name and user group information currently in the XenApp data store for the application.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.Accounts)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] Accounts
        {
            // Account strings are converted into account objects here, so a malformed name can
            // fail while binding. The getter converts back, so the value read may not match the
            // input text exactly.
            set { InputParam.Accounts = DataConverter.GetXAAccountsFromInputStrings(value); }
            // Each read builds a new string array from InputParam.Accounts, so changing that
            // array's elements does not change the stored accounts.
            get { return DataConverter.GetInputStringsFromXAAccounts(InputParam.Accounts); }
        }

        /// <summary>
        /// <para type="description">
        /// The IconData parameter specifies the byte array of the icon data for the application.
        /// One way to obtain this value is to obtain the <code>IconData</code> from another XAApplication object.
        /// </para>
        /// <maml:para>
        /// The byte[] of icon must be generated by Obrotro.XenApp.Commands.XAApplicationIcon.ToMultiResIconStream()
        /// and Obrotro.XenApp.Commands.XAApplicationIcon.ToSingleResIconStream(), which depends on the type of icon.
        /// </maml:para>
        /// <para type="description">
        /// The EncodedIconData parameter specifies the Base64 encoded string of the icon data for the application.
        /// One way to obtain this value is to obtain the <code>EncodedIconData</code> from another XAApplication object.
        /// </para>
        /// <maml:para>
        /// The Base64 encoded string of icon must be generated by
        /// <code>XAApplicationStreamedPublishedName.ConvertByteArrayToEncodedString(XAApplicationIcon.ToMultiResIconStream())</code>
        /// and <code>XAApplicationStreamedPublishedName.ConvertByteArrayToEncodedString(XAApplicationIcon.ToSingleResIconStream())</code>,
        /// which depends on the type of icon.
        /// </maml:para>
        /// </summary>
        [AppProperty(AppPage.ShortcutPresentation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public byte[] IconData
        {
            set
            {
                // A null array is ignored, so any icon already held in IconStream stays in place
                // instead of being cleared.
                if (value != null)
                {
                    // IconData and EncodedIconData both write the same IconStream, so when both
                    // are bound, whichever setter runs last decides the icon.
                    InputParam.IconStream = new XAApplicationIcon(value);
                }
            }
            get
            {
                // With no icon set, this returns null rather than an empty array, so callers can
                // tell "not supplied" from "supplied".
                if (InputParam.IconStream != null)
                {
                    return InputParam.IconStream.IconData;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// <para type="link">ConvertTo-XAApplicationIcon</para>
        /// </summary>
        [AppProperty(AppPage.ShortcutPresentation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("IconStream")]
        [ValidateNotNullOrEmpty()]
        public string EncodedIconData
        {
            set
            {
                // ValidateNotNullOrEmpty already rejects null and empty strings at binding, so
                // this check only matters when the setter is called from code.
                if (value != null)
                {
                    // Convert.FromBase64String throws FormatException when the text is not valid
                    // Base64, so a malformed value fails during parameter binding, before any
                    // application is touched.
                    InputParam.IconStream = new XAApplicationIcon(Convert.FromBase64String(value));
                }
            }
            get
            {
                // Mirrors the IconData getter: null means no icon has been set through either
                // parameter.
                if (InputParam.IconStream != null)
                {
                    return InputParam.IconStream.EncodedIconData;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// <para type="description">
        /// The ClientFolder parameter specifies the folder in which to group application shortcuts in the client.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.ShortcutPresentation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string ClientFolder
        {
            set { InputParam.AppTemplate.ClientFolder = value; }
            get { return InputParam.AppTemplate.ClientFolder; }
        }

        /// <summary>
        /// <para type="description">
        /// The AddToClientStartMenu parameter specifies whether an application shortcut appears in the Start menu in the client's
        /// user interface.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.ShortcutPresentation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AddToClientStartMenu
        {
            set { InputParam.AppTemplate.AddToClientStartMenu = value; }
            get { return InputParam.AppTemplate.AddToClientStartMenu; }
        }

        /// <summary>
        /// <para type="description">
        /// The StartMenuFolder parameter specifies the path and name of the client start menu folder in which to place the
        /// application shortcut.
        /// </para>
        /// <para type="link">
        /// StartMenuFolder, in item 1 of "Notes."
        /// </para>
        /// </summary>
        [AppProperty(AppPage.ShortcutPresentation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string StartMenuFolder
        {
            set { InputParam.AppTemplate.StartMenuFolder = value; }
            get { return InputParam.AppTemplate.StartMenuFolder; }
        }

        /// <summary>
        /// <para type="description">
        /// The AddToClientDesktop parameter specifies whether the application shortcut appears on the client's desktop.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.ShortcutPresentation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AddToClientDesktop
        {
            set { InputParam.AppTemplate.AddToClientDesktop = value; }
            get { return InputParam.AppTemplate.AddToClientDesktop; }
        }

        /// <summary>
        /// <para type="description">
        /// The ConnectionsThroughAccessGatewayAllowed parameter specifies whether to allow a client connection through XenApp Access Gateway to this application.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.AccessControl)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ConnectionsThroughAccessGatewayAllowed
        {
            set { InputParam.AppTemplate.ConnectionsThroughAccessGatewayAllowed = value; }
            get { return InputParam.AppTemplate.ConnectionsThroughAccessGatewayAllowed; }
        }

        /// <summary>
        /// <para type="description">
        /// The AccessSessionConditionsEnabled parameter specifies whether to restricts access to the application based on the connection setting in the access policy.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.AccessControl)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AccessSessionConditionsEnabled
        {
            set { InputParam.AppTemplate.AccessSessionConditionsEnabled = value; }
            get { return InputParam.AppTemplate.AccessSessionConditionsEnabled; }
        }

        /// <summary>
        /// <para type="description">
        /// The OtherConnectionsAllowed parameter specifies whether to allow other client connections to this application.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.AccessControl)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? OtherConnectionsAllowed
        {
            set { InputParam.AppTemplate.OtherConnectionsAllowed = value; }
            get { return InputParam.AppTemplate.OtherConnectionsAllowed; }
        }

        /// <summary>
        /// <para type="description">
        /// The AccessSessionConditions parameter specifies a list of the client connections allowed to this application (external, internal, or pass-through).
        /// </para>
        /// </summary>
        [AppProperty(AppPage.AccessControl)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] AccessSessionConditions
        {
            // ValidateAccessSessionConditions runs at binding time, so an invalid condition stops
            // the command before any application is changed.
            set { InputParam.AppTemplate.AccessSessionConditions = ValidateAccessSessionConditions(value); }
            get { return InputParam.AppTemplate.AccessSessionConditions; }
        }

        /// <summary>
        /// <para type="description">
        /// The FileTypeNames parameter specifies a collection of file types that the Obrotro online plugin instance running inside the session can open locally. When a client opens a file of this type, the file will be sent to the application and opened on the server.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.ContentRedirection)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("FileTypes")]
        public string[] FileTypeNames
        {
            // File type names are converted here, and the getter rebuilds strings from the stored
            // objects, the same round trip as Accounts.
            set { InputParam.FileTypes = DataConverter.GetFileTypesFromInputStrings(value); }
            get { return DataConverter.GetInputStringsFromFileTypes(InputParam.FileTypes); }
        }

        /// <summary>
        /// <para type="description">
        /// The InstanceLimit parameter specifies the limit on simultaneous instances of the application running in the farm concurrently.
        /// </para>
        /// <maml:para>
        /// An instance limit of "-1" means there is no limit.
        /// </maml:para>
        /// </summary>
        [AppProperty(AppPage.Limits)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public int? InstanceLimit
        {
            // The value is stored without a range check here; per the help text, -1 means no
            // limit.
            set { InputParam.AppTemplate.InstanceLimit = value; }
            get { return InputParam.AppTemplate.InstanceLimit; }
        }

        /// <summary>
        /// <para type="description">
        /// The MultipleInstancesPerUserAllowed parameter specifies whether to allow more than one instance per user of this application.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.Limits)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? MultipleInstancesPerUserAllowed
        {
            set { InputParam.AppTemplate.MultipleInstancesPerUserAllowed = value; }
            get { return InputParam.AppTemplate.MultipleInstancesPerUserAllowed; }
        }

        /// <summary>
        /// <para type="description">
        /// The CpuPriorityLevel parameter specifies the CPU priority level to assign to the application.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.Limits)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public CpuPriorityLevel? CpuPriorityLevel
        {
            set { InputParam.AppTemplate.CpuPriorityLevel = value; }
            get { return InputParam.AppTemplate.CpuPriorityLevel; }
        }

        /// <summary>
        /// <para type="description">
        /// The AudioType parameter specifies the quality of the audio sent by the client to this application.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.ClientOptions)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public AudioType? AudioType
        {
            set { InputParam.AppTemplate.AudioType = value; }
            get { return InputParam.AppTemplate.AudioType; }
        }

        /// <summary>
        /// <para type="description">
        /// The AudioRequired parameter specifies whether a client connects to the application only if audio transmission is initialized on the client.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.ClientOptions)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AudioRequired
        {
            set { InputParam.AppTemplate.AudioRequired = value; }
            get { return InputParam.AppTemplate.AudioRequired; }
        }

        /// <summary>
        /// <para type="description">
        /// The SslConnectionEnabled parameter specifies whether data exchanged between the client and the XenApp server is secured with Secure Socket Layers (SSL) or Transport Layer Security (TLS).
        /// </para>
        /// </summary>
        [AppProperty(AppPage.ClientOptions)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? SslConnectionEnabled
        {
            set { InputParam.AppTemplate.SslConnectionEnabled = value; }
            get { return InputParam.AppTemplate.SslConnectionEnabled; }
        }

        /// <summary>
        /// <para type="description">
        /// The EncryptionLevel parameter specifies the required encryption level for communication with clients.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.ClientOptions)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public EncryptionLevel? EncryptionLevel
        {
            set { InputParam.AppTemplate.EncryptionLevel = value; }
            get { return InputParam.AppTemplate.EncryptionLevel; }
        }

        /// <summary>
        /// <para type="description">
        /// The EncryptionRequired parameter specifies whether data exchanged between the client device and the XenApp server is encrypted.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.ClientOptions)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? EncryptionRequired
        {
            set { InputParam.AppTemplate.EncryptionRequired = value; }
            get { return InputParam.AppTemplate.EncryptionRequired; }
        }

        /// <summary>
        /// <para type="description">
        /// The WaitOnPrinterCreation parameter specifies whether XenApp waits until the printers configured in the client device are reconnected to the session (virtual channel communication between the client device and the session is established) before starting an application in the session.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.ClientOptions)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? WaitOnPrinterCreation
        {
            set { InputParam.AppTemplate.WaitOnPrinterCreation = value; }
            get { return InputParam.AppTemplate.WaitOnPrinterCreation; }
        }

        /// <summary>
        /// <para type="description">
        /// The WindowType parameter specifies the window size of the application. If this property is set to
        /// "Other", specify the window size in the WindowSize parameter.
        /// </para>
        /// <maml:para>
        /// Setting this parameter to "Other" requires setting WindowSize.
        /// </maml:para>
        /// </summary>
        [AppProperty(AppPage.Appearance)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string WindowType
        {
            // The window type is checked through ValidateWindowType as it is bound. Per the help
            // text, "Other" also needs WindowSize, which this setter does not enforce.
            set { InputParam.AppTemplate.WindowType = ValidateWindowType(value); }
            get { return InputParam.AppTemplate.WindowType; }
        }

        /// <summary>
        /// <para type="description">
        /// The ColorDepth parameter specifies the color depth of the application.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.Appearance)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public ColorDepth? ColorDepth
        {
            set { InputParam.AppTemplate.ColorDepth = value; }
            get { return InputParam.AppTemplate.ColorDepth; }
        }

        /// <summary>
        /// <para type="description">
        /// The TitleBarHidden parameter specifies whether to show or hide the title bar and border in the application's window.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.Appearance)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? TitleBarHidden
        {
            set { InputParam.AppTemplate.TitleBarHidden = value; }
            get { return InputParam.AppTemplate.TitleBarHidden; }
        }

        /// <summary>
        /// <para type="description">
        /// The MaximizedOnStartup parameter specifies whether to start with the application window maximized.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.Appearance)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? MaximizedOnStartup
        {
            set { InputParam.AppTemplate.MaximizedOnStartup = value; }
            get { return InputParam.AppTemplate.MaximizedOnStartup; }
        }

        /// <summary>
        /// <para type="description">
        /// The ProfileLocation parameter specifies the location of an AppV virtual application configuration profile if your applications are streamed to clients.
        /// This parameter is required for AppV application.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.StreamingLocation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string ProfileLocation
        {
            set { InputParam.AppTemplate.ProfileLocation = value; }
            get { return InputParam.AppTemplate.ProfileLocation; }
        }

        /// <summary>
        /// <para type="description">
        /// The ProfileProgramName parameter specifies the profile program to be launched for AppV application.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.StreamingLocation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string ProfileProgramName
        {
            set { InputParam.AppTemplate.ProfileProgramName = value; }
            get { return InputParam.AppTemplate.ProfileProgramName; }
        }

        /// <summary>
        /// <para type="description">
        /// The ProfileProgramArguments parameter specifies the arguments of profile program for AppV application.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.StreamingLocation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string ProfileProgramArguments
        {
            set { InputParam.AppTemplate.ProfileProgramArguments = value; }
            get { return InputParam.AppTemplate.ProfileProgramArguments; }
        }

        /// <summary>
        /// <para type="description">
        /// The AlternateProfiles parameter specifies a collection of different AppV virtual app profiles that the streamed application can use.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.AlternateProfiles)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] AlternateProfiles
        {
            // Alternate profiles go through the same string-to-object round trip as Accounts, but
            // are stored on AppTemplate rather than directly on InputParam.
            set { InputParam.AppTemplate.AlternateProfiles = DataConverter.GetAlternateProfilesFromInputStrings(value); }
            get { return DataConverter.GetInputStringsFromAlternateProfiles(InputParam.AppTemplate.AlternateProfiles); }
        }

        /// <summary>
        /// <para type="description">
        /// The OfflineAccessAllowed parameter specifies whether users are permitted to stream applications to their client devices so they can run offline applications.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.OfflineAccess)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? OfflineAccessAllowed
        {
            set { InputParam.AppTemplate.OfflineAccessAllowed = value; }
            get { return InputParam.AppTemplate.OfflineAccessAllowed; }
        }

        /// <summary>
        /// <para type="description">
        /// The CachingOption parameter specifies whether to permit caching of offline applications on the client device.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.OfflineAccess)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public StreamedAppCachingOption? CachingOption
        {
            set { InputParam.AppTemplate.CachingOption = value; }
            get { return InputParam.AppTemplate.CachingOption; }
        }

        /// <summary>
        /// <para type="description">
        /// The RunAsLeastPrivilegedUser parameter specifies whether to have the offline application run as a standard-level user on the client.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.UserPrivilege)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? RunAsLeastPrivilegedUser
        {
            set { InputParam.AppTemplate.RunAsLeastPrivilegedUser = value; }
            get { return InputParam.AppTemplate.RunAsLeastPrivilegedUser; }
        }

        /// <summary>
        /// <para type="description">
        /// The ContentAddress parameter specifies the URL or file path for the application.
        /// </para>
        /// </summary>
        [AppProperty(AppPage.ContentLocation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string ContentAddress
        {
            set { InputParam.AppTemplate.ContentAddress = value; }
            get { return InputParam.AppTemplate.ContentAddress; }
        }

        /// <summary>
        /// <para type="description">
        /// The Force switch specifies that all validity checks be bypassed and the object be modified as specified on the command line.
        /// </para>
        /// </summary>
        [Alias("SkipLogOnCheck")]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public SwitchParameter Force
        {
            // Force and its alias SkipLogOnCheck bind to the same InputParam.Force flag, and it
            // can also arrive by pipeline property name.
            set { InputParam.Force = value; }
            get { return InputParam.Force; }
        }

        #endregion

    }
}
