/*
 * Implements New-XAApplication as a set of parameters that write each bound value straight into
 * the inherited InputParam object. Most values go onto InputParam.AppTemplate. Server names,
 * worker groups, accounts, the icon, file types and Force go onto InputParam itself. The cmdlet
 * has no fields of its own: every getter reads back from that same object, so reading a parameter
 * returns what is currently stored there. Several setters transform their input on the way in,
 * through DataConverter, base64 decoding or the inherited validators for access session conditions
 * and window type, so the stored value can differ from the one supplied. Pass-thru starts on and
 * only SkipPassThru turns it off.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Cmdlet class to create a new GarbeVio application.
    /// </summary>
    [XAOutputTypeAttribute(typeof(XAApplication))]
    [Cmdlet(VerbsCommon.New, "XAApplication", SupportsShouldProcess = true)]
    public class NewAppCmdlet : SetAppCmdletBase
    {
        /// <summary>
        /// Create a new NewAppCmdlet.
        /// </summary>
        public NewAppCmdlet()
        {
            // Set input pass thru flag to true in parameter set.
            InputPassThru = true;
        }

        /// <summary>
        /// Always true in this class.
        /// </summary>
        protected override bool IsAddCmdlet
        {
            // A constant rather than stored state, so any code that consults IsAddCmdlet on an
            // instance of this cmdlet gets true.
            get
            {
                return true;
            }
        }

        #region Parameters

        /// <summary>
        /// Application type.
        /// </summary>
        [AppProperty(true, AppPage.Name)]
        [Parameter(Mandatory = true, Position = 0,
            ParameterSetName = "ByName", ValueFromPipelineByPropertyName = true)]
        [ValidateNotNull]
        [Alias("Type", "AppType")]
        public ApplicationType? ApplicationType
        {
            // Reads the nullable value from the template; it stays at the template's own value
            // until PowerShell binds this parameter.
            get
            {
                return this.InputParam.AppTemplate.ApplicationType;
            }

            set
            {
                // In the ByName set this parameter is mandatory at position 0, and ValidateNotNull
                // rejects an explicit $null before this setter runs, so a bound value is never
                // null here.
                this.InputParam.AppTemplate.ApplicationType = value;
            }
        }

        /// <summary>
        /// Application display name.
        /// </summary>
        [AppProperty(true, AppPage.Name)]
        [Alias("Name")]
        [ValidateNotNullOrEmpty]
        [Parameter(Mandatory = true, Position = 1, ValueFromPipelineByPropertyName = true)]
        public string DisplayName
        {
            // Mandatory at position 1 in every parameter set, so when it is omitted in an
            // interactive session PowerShell prompts for it instead of leaving it unset.
            get
            {
                return this.InputParam.AppTemplate.DisplayName;
            }

            set
            {
                // ValidateNotNullOrEmpty makes binding reject both $null and an empty string
                // before this assignment happens.
                this.InputParam.AppTemplate.DisplayName = value;
            }
        }

        /// <summary>
        /// Application folder path.
        /// </summary>
        [AppProperty(AppPage.Name)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateNotNull]
        public string FolderPath
        {
            get
            {
                // Optional, so the template keeps whatever folder it already holds unless this
                // parameter is bound.
                return this.InputParam.AppTemplate.FolderPath;
            }

            set
            {
                // ValidateNotNull blocks $null, but unlike DisplayName an empty string is allowed
                // through and stored as is.
                this.InputParam.AppTemplate.FolderPath = value;
            }
        }

        /// <summary>
        /// Application browser name.
        /// </summary>
        [AppProperty(AppPage.Name)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateNotNull]
        public string BrowserName
        {
            get
            {
                // Read back from the template field that the setter below writes, with no
                // conversion in either direction.
                return this.InputParam.AppTemplate.BrowserName;
            }

            set
            {
                // Same rule as FolderPath: $null is refused at binding, but an empty string
                // reaches the template.
                this.InputParam.AppTemplate.BrowserName = value;
            }
        }

        /// <summary>
        /// Application description.
        /// </summary>
        [AppProperty(AppPage.Name)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string Description
        {
            get
            {
                return this.InputParam.AppTemplate.Description;
            }

            set
            {
                // No validation attribute is applied, so an explicit $null is written to the
                // template unchanged.
                this.InputParam.AppTemplate.Description = value;
            }
        }

        /// <summary>
        /// Flag whether application is enabled.
        /// </summary>
        [AppProperty(AppPage.Name)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? Enabled
        {
            // Nullable so that "not supplied" stays distinct from false. PowerShell calls a setter
            // only for parameters that are actually bound, so omitted flags leave the template
            // untouched.
            get
            {
                return this.InputParam.AppTemplate.Enabled;
            }

            set
            {
                // Binding -Enabled $false stores false, while omitting the parameter stores
                // nothing.
                this.InputParam.AppTemplate.Enabled = value;
            }
        }

        /// <summary>
        /// Flag whether application disappears upon disabled.
        /// </summary>
        [AppProperty(AppPage.Name)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? HideWhenDisabled
        {
            get
            {
                return this.InputParam.AppTemplate.HideWhenDisabled;
            }

            set
            {
                // Stored independently of Enabled; this property does not check or change the
                // Enabled flag.
                this.InputParam.AppTemplate.HideWhenDisabled = value;
            }
        }

        /// <summary>
        /// Flag whether load balancing application check is enabled on this application.
        /// </summary>
        [AppProperty(AppPage.Name)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? LoadBalancingApplicationCheckEnabled
        {
            get
            {
                return this.InputParam.AppTemplate.LoadBalancingApplicationCheckEnabled;
            }

            set
            {
                // Another tri-state flag: true, false, or left unset when not bound.
                this.InputParam.AppTemplate.LoadBalancingApplicationCheckEnabled = value;
            }
        }

        /// <summary>
        /// Application command line.
        /// </summary>
        [AppProperty(true, AppPage.Location)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("CommandLine")]
        public string CommandLineExecutable
        {
            get
            {
                // The CommandLine alias lets a piped object whose property is named CommandLine
                // bind here by property name.
                return this.InputParam.AppTemplate.CommandLineExecutable;
            }

            set
            {
                // Stored verbatim; no path or quoting checks are made at this point.
                this.InputParam.AppTemplate.CommandLineExecutable = value;
            }
        }

        /// <summary>
        /// Application working directory.
        /// </summary>
        [AppProperty(AppPage.Location)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string WorkingDirectory
        {
            get
            {
                return this.InputParam.AppTemplate.WorkingDirectory;
            }

            set
            {
                // Kept separate from CommandLineExecutable on the template; setting one does not
                // derive or change the other.
                this.InputParam.AppTemplate.WorkingDirectory = value;
            }
        }

        /// <summary>
        /// Flag whether prelaunch application.
        /// </summary>
        [AppProperty(AppPage.Location)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? PreLaunch
        {
            get
            {
                return this.InputParam.AppTemplate.PreLaunch;
            }

            set
            {
                // Written only when bound, like the other nullable flags.
                this.InputParam.AppTemplate.PreLaunch = value;
            }
        }

        /// <summary>
        /// For installed application only.
        /// List of server names to publish to.
        /// </summary>
        [AppProperty(AppPage.Servers)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("ServerName", "Servers")]
        public string[] ServerNames
        {
            get
            {
                // Unlike most parameters, this list lives on InputParam itself rather than on
                // AppTemplate, next to WorkerGroupNames, Accounts, the icon and the file types.
                return this.InputParam.ServerNames;
            }

            set
            {
                // The array reference is stored as given, so a null or empty array replaces any
                // earlier list.
                this.InputParam.ServerNames = value;
            }
        }

        /// <summary>
        /// For installed application only.
        /// List of worker group names to publish to.
        /// </summary>
        [AppProperty(AppPage.Servers)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("WorkerGroupName")]
        public string[] WorkerGroupNames
        {
            get
            {
                // Also stored on InputParam rather than on the template.
                return this.InputParam.WorkerGroupNames;
            }

            set
            {
                this.InputParam.WorkerGroupNames = value;
            }
        }

        /// <summary>
        /// Flag whether anonymous connections are allowed.
        /// </summary>
        [AppProperty(AppPage.Accounts)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AnonymousConnectionsAllowed
        {
            get
            {
                // A nullable flag on the template; it stays unset if not bound.
                return this.InputParam.AppTemplate.AnonymousConnectionsAllowed;
            }

            set
            {
                this.InputParam.AppTemplate.AnonymousConnectionsAllowed = value;
            }
        }

        /// <summary>
        /// List of published application accounts.
        /// </summary>
        [AppProperty(AppPage.Accounts)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] Accounts
        {
            get
            {
                // Converts the stored account objects back to strings on every read. The strings
                // returned are therefore DataConverter's rendering of InputParam.Accounts, not
                // necessarily the exact strings that were passed in.
                return DataConverter.GetInputStringsFromXAAccounts(this.InputParam.Accounts);
            }

            set
            {
                // The conversion happens at bind time, so any exception DataConverter throws
                // arises while this parameter is being bound, before any processing.
                this.InputParam.Accounts = DataConverter.GetXAAccountsFromInputStrings(value);
            }
        }

        /// <summary>
        /// Icon bitmap stream.
        /// </summary>
        [AppProperty(AppPage.ShortcutPresentation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public byte[] IconData
        {
            get
            {
                // IconData and EncodedIconData share the single InputParam.IconStream object, so
                // no icon means both getters return null.
                if (this.InputParam.IconStream == null)
                {
                    return null;
                }

                // Returns raw bytes even when the icon came in through EncodedIconData, because
                // both setters build the same icon object.
                return this.InputParam.IconStream.IconData;
            }

            set
            {
                // A null value is ignored rather than clearing the icon, so binding $null leaves
                // any icon already set through the other icon parameter in place.
                if (value == null)
                {
                    return;
                }

                // Replaces the whole icon object. If both icon parameters are bound, whichever
                // setter runs last decides the icon.
                this.InputParam.IconStream = new XAApplicationIcon(value);
            }
        }

        /// <summary>
        /// Base64 encoded icon bitmap stream.
        /// </summary>
        [AppProperty(AppPage.ShortcutPresentation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("IconStream")]
        public string EncodedIconData
        {
            get
            {
                if (this.InputParam.IconStream == null)
                {
                    return null;
                }

                // Read from the shared icon object, so bytes supplied through IconData can be read
                // back here as text.
                return this.InputParam.IconStream.EncodedIconData;
            }

            set
            {
                // The null check has to come first, because Convert.FromBase64String throws
                // ArgumentNullException on null; this way null leaves the icon unchanged.
                if (value == null)
                {
                    return;
                }

                // Text that is not valid base64 makes Convert.FromBase64String throw
                // FormatException before IconStream is assigned. For example, a 4-character string
                // with no padding decodes to 3 bytes.
                this.InputParam.IconStream =
                    new XAApplicationIcon(Convert.FromBase64String(value));
            }
        }

        /// <summary>
        /// Client folder in client start menu.
        /// </summary>
        [AppProperty(AppPage.ShortcutPresentation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string ClientFolder
        {
            get
            {
                // A plain pass-through to the template field with no conversion.
                return this.InputParam.AppTemplate.ClientFolder;
            }

            set
            {
                this.InputParam.AppTemplate.ClientFolder = value;
            }
        }

        /// <summary>
        /// Flag whether add shortcut to client start menu.
        /// </summary>
        [AppProperty(AppPage.ShortcutPresentation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AddToClientStartMenu
        {
            get
            {
                return this.InputParam.AppTemplate.AddToClientStartMenu;
            }

            set
            {
                // A nullable flag, stored only when bound.
                this.InputParam.AppTemplate.AddToClientStartMenu = value;
            }
        }  

        /// <summary>
        /// Client folder in client start menu.
        /// </summary>
        [AppProperty(AppPage.ShortcutPresentation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string StartMenuFolder
        {
            get
            {
                return this.InputParam.AppTemplate.StartMenuFolder;
            }

            set
            {
                // Written to its own template field, separate from ClientFolder; setting one does
                // not change the other.
                this.InputParam.AppTemplate.StartMenuFolder = value;
            }
        }

        /// <summary>
        /// Flag whether add shortcut to client desktop.
        /// </summary>
        [AppProperty(AppPage.ShortcutPresentation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AddToClientDesktop
        {
            get
            {
                return this.InputParam.AppTemplate.AddToClientDesktop;
            }

            set
            {
                // Stored independently of AddToClientStartMenu, so either shortcut can be
                // requested without the other.
                this.InputParam.AppTemplate.AddToClientDesktop = value;
            }
        }  

        /// <summary>
        /// Flag whether connection through Access Gateway is allowed.
        /// </summary>
        [AppProperty(AppPage.AccessControl)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ConnectionsThroughAccessGatewayAllowed
        {
            get
            {
                return this.InputParam.AppTemplate.ConnectionsThroughAccessGatewayAllowed;
            }

            set
            {
                // A tri-state flag on the template; omitted means unset.
                this.InputParam.AppTemplate.ConnectionsThroughAccessGatewayAllowed = value;
            }
        }

        /// <summary>
        /// Flag whether access session conditions are enabled.
        /// </summary>
        [AppProperty(AppPage.AccessControl)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AccessSessionConditionsEnabled
        {
            get
            {
                return this.InputParam.AppTemplate.AccessSessionConditionsEnabled;
            }

            set
            {
                // This flag and the AccessSessionConditions list are separate template fields, and
                // neither setter touches the other.
                this.InputParam.AppTemplate.AccessSessionConditionsEnabled = value;
            }
        }  

        /// <summary>
        /// Flag whether connection for other applications are allowed.
        /// </summary>
        [AppProperty(AppPage.AccessControl)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? OtherConnectionsAllowed
        {
            get
            {
                return this.InputParam.AppTemplate.OtherConnectionsAllowed;
            }

            set
            {
                // Stored only when bound.
                this.InputParam.AppTemplate.OtherConnectionsAllowed = value;
            }
        }  

        /// <summary>
        /// List of access session conditions attached to this application.
        /// </summary>
        [AppProperty(AppPage.AccessControl)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] AccessSessionConditions
        {
            get
            {
                // Returns the array as it was stored after validation, which may differ from what
                // the caller supplied.
                return this.InputParam.AppTemplate.AccessSessionConditions;
            }

            set
            {
                // Stores whatever the inherited ValidateAccessSessionConditions returns, not the
                // raw input, and an exception from it stops binding of this parameter.
                this.InputParam.AppTemplate.AccessSessionConditions =
                    ValidateAccessSessionConditions(value);
            }
        }

        /// <summary>
        ///  List of file types attached to this application.
        /// </summary>
        [AppProperty(AppPage.ContentRedirection)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("FileTypes")]
        public string[] FileTypeNames
        {
            get
            {
                // Like Accounts, the list lives on InputParam rather than on the template and is
                // converted back to strings on every read.
                return DataConverter.GetInputStringsFromFileTypes(
                    this.InputParam.FileTypes);
            }

            set
            {
                // The strings are turned into file type objects at bind time, so any conversion
                // failure surfaces during parameter binding.
                this.InputParam.FileTypes =
                    DataConverter.GetFileTypesFromInputStrings(value);
            }
        }

        /// <summary>
        /// Application instance limit.
        /// </summary>
        [AppProperty(AppPage.Limits)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public int? InstanceLimit
        {
            get
            {
                // No range attribute is applied here, so any int value, including zero or a
                // negative one, is passed to the template unchanged.
                return this.InputParam.AppTemplate.InstanceLimit;
            }

            set
            {
                this.InputParam.AppTemplate.InstanceLimit = value;
            }
        }

        /// <summary>
        /// Flag whether multiple instances of this application are allowed per user.
        /// </summary>
        [AppProperty(AppPage.Limits)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? MultipleInstancesPerUserAllowed
        {
            get
            {
                return this.InputParam.AppTemplate.MultipleInstancesPerUserAllowed;
            }

            set
            {
                // Stored separately from InstanceLimit; no cross-check between the two is made
                // here.
                this.InputParam.AppTemplate.MultipleInstancesPerUserAllowed = value;
            }
        }

        /// <summary>
        /// CPU priority level.
        /// </summary>
        [AppProperty(AppPage.Limits)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public CpuPriorityLevel? CpuPriorityLevel
        {
            get
            {
                return this.InputParam.AppTemplate.CpuPriorityLevel;
            }

            set
            {
                // For this and the other enum parameters, PowerShell converts a name string to the
                // enum during binding and rejects names that are not members before the setter
                // runs.
                this.InputParam.AppTemplate.CpuPriorityLevel = value;
            }
        }

        /// <summary>
        /// Audio type.
        /// </summary>
        [AppProperty(AppPage.ClientOptions)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public AudioType? AudioType
        {
            get
            {
                return this.InputParam.AppTemplate.AudioType;
            }

            set
            {
                // Stored only when bound; the conversion from a name string follows the enum rule
                // given at CpuPriorityLevel.
                this.InputParam.AppTemplate.AudioType = value;
            }
        }

        /// <summary>
        /// Flag whether audio is required.
        /// </summary>
        [AppProperty(AppPage.ClientOptions)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AudioRequired
        {
            get
            {
                return this.InputParam.AppTemplate.AudioRequired;
            }

            set
            {
                // Kept separate from AudioType, so this flag can be set without choosing a type.
                this.InputParam.AppTemplate.AudioRequired = value;
            }
        }

        /// <summary>
        /// Flag whether SSL connection is enabled.
        /// </summary>
        [AppProperty(AppPage.ClientOptions)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? SslConnectionEnabled
        {
            get
            {
                return this.InputParam.AppTemplate.SslConnectionEnabled;
            }

            set
            {
                // Stored independently of EncryptionLevel and EncryptionRequired.
                this.InputParam.AppTemplate.SslConnectionEnabled = value;
            }
        }

        /// <summary>
        /// Client/server communication security level for non-SSL connections.
        /// </summary>
        [AppProperty(AppPage.ClientOptions)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public EncryptionLevel? EncryptionLevel
        {
            get
            {
                return this.InputParam.AppTemplate.EncryptionLevel;
            }

            set
            {
                // Only takes a value when bound; the name string is converted to the enum during
                // binding.
                this.InputParam.AppTemplate.EncryptionLevel = value;
            }
        }

        /// <summary>
        /// Flag whether encryption is required.
        /// </summary>
        [AppProperty(AppPage.ClientOptions)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? EncryptionRequired
        {
            get
            {
                return this.InputParam.AppTemplate.EncryptionRequired;
            }

            set
            {
                // Stored separately from EncryptionLevel; setting one does not set the other.
                this.InputParam.AppTemplate.EncryptionRequired = value;
            }
        }

        /// <summary>
        /// Flag whether waiting network printer creation.
        /// </summary>
        [AppProperty(AppPage.ClientOptions)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? WaitOnPrinterCreation
        {
            get
            {
                return this.InputParam.AppTemplate.WaitOnPrinterCreation;
            }

            set
            {
                // A nullable flag; omitted means the template keeps its own value.
                this.InputParam.AppTemplate.WaitOnPrinterCreation = value;
            }
        }

        /// <summary>
        /// Window type.
        /// </summary>
        [AppProperty(AppPage.Appearance)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string WindowType
        {
            get
            {
                // Returns the stored value, which is the validator's output rather than
                // necessarily the caller's original string.
                return this.InputParam.AppTemplate.WindowType;
            }

            set
            {
                // Passed through the inherited ValidateWindowType, and its return value is what
                // gets stored; an exception from it stops binding.
                this.InputParam.AppTemplate.WindowType =
                    ValidateWindowType(value);
            }
        }

        /// <summary>
        /// Color depth.
        /// </summary>
        [AppProperty(AppPage.Appearance)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public ColorDepth? ColorDepth
        {
            get
            {
                return this.InputParam.AppTemplate.ColorDepth;
            }

            set
            {
                // Only takes a value when bound; the name string is converted to the enum during
                // binding.
                this.InputParam.AppTemplate.ColorDepth = value;
            }
        }

        /// <summary>
        /// Flag whether title bar is hidden.
        /// </summary>
        [AppProperty(AppPage.Appearance)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? TitleBarHidden
        {
            get
            {
                return this.InputParam.AppTemplate.TitleBarHidden;
            }

            set
            {
                // Stored separately from MaximizedOnStartup; each flag stands alone.
                this.InputParam.AppTemplate.TitleBarHidden = value;
            }
        }

        /// <summary>
        /// Flag whether window is maximized at startup.
        /// </summary>
        [AppProperty(AppPage.Appearance)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? MaximizedOnStartup
        {
            get
            {
                return this.InputParam.AppTemplate.MaximizedOnStartup;
            }

            set
            {
                // A nullable flag, stored only when bound.
                this.InputParam.AppTemplate.MaximizedOnStartup = value;
            }
        }  

        /// <summary>
        /// File path of the application's profile.
        /// </summary>
        [AppProperty(true, AppPage.StreamingLocation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string ProfileLocation
        {
            get
            {
                return this.InputParam.AppTemplate.ProfileLocation;
            }

            set
            {
                // Stored verbatim on the template with no path checks here.
                this.InputParam.AppTemplate.ProfileLocation = value;
            }
        }

        /// <summary>
        /// File name of the entry point.
        /// </summary>
        [AppProperty(AppPage.StreamingLocation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string ProfileProgramName
        {
            get
            {
                return this.InputParam.AppTemplate.ProfileProgramName;
            }

            set
            {
                // Kept separate from ProfileLocation and ProfileProgramArguments.
                this.InputParam.AppTemplate.ProfileProgramName = value;
            }
        }  

        /// <summary>
        /// Arguments to the entry point.
        /// </summary>
        [AppProperty(AppPage.StreamingLocation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string ProfileProgramArguments
        {
            get
            {
                return this.InputParam.AppTemplate.ProfileProgramArguments;
            }

            set
            {
                // Stored as a single string; no splitting or quoting is done here.
                this.InputParam.AppTemplate.ProfileProgramArguments = value;
            }
        }  

        /// <summary>
        /// List of alternate profiles.
        /// </summary>
        [AppProperty(AppPage.AlternateProfiles)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] AlternateProfiles
        {
            get
            {
                // Unlike Accounts and FileTypeNames, this list lives on AppTemplate. It is still
                // converted back to strings on every read.
                return DataConverter.GetInputStringsFromAlternateProfiles(
                    this.InputParam.AppTemplate.AlternateProfiles);
            }

            set
            {
                // Converted through DataConverter at bind time, so conversion failures surface
                // during binding.
                this.InputParam.AppTemplate.AlternateProfiles =
                    DataConverter.GetAlternateProfilesFromInputStrings(value);
            }
        }  

        /// <summary>
        /// Flag whether allow files to be transferred locally.
        /// </summary>
        [AppProperty(AppPage.OfflineAccess)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? OfflineAccessAllowed
        {
            get
            {
                return this.InputParam.AppTemplate.OfflineAccessAllowed;
            }

            set
            {
                // Stored separately from CachingOption.
                this.InputParam.AppTemplate.OfflineAccessAllowed = value;
            }
        }

        /// <summary>
        /// Caching option.
        /// </summary>
        [AppProperty(AppPage.OfflineAccess)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public StreamedAppCachingOption? CachingOption
        {
            get
            {
                return this.InputParam.AppTemplate.CachingOption;
            }

            set
            {
                // Only takes a value when bound; the name string is converted to the enum during
                // binding.
                this.InputParam.AppTemplate.CachingOption = value;
            }
        }

        /// <summary>
        /// Flag whether to run as a least privileged user.
        /// </summary>
        [AppProperty(AppPage.UserPrivilege)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? RunAsLeastPrivilegedUser
        {
            get
            {
                return this.InputParam.AppTemplate.RunAsLeastPrivilegedUser;
            }

            set
            {
                // A nullable flag, stored only when bound.
                this.InputParam.AppTemplate.RunAsLeastPrivilegedUser = value;
            }
        }  

        /// <summary>
        /// File path for the application's content.
        /// </summary>
        [AppProperty(true, AppPage.ContentLocation)]
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string ContentAddress
        {
            get
            {
                return this.InputParam.AppTemplate.ContentAddress;
            }

            set
            {
                // Stored verbatim on the template.
                this.InputParam.AppTemplate.ContentAddress = value;
            }
        }

        /// <summary>
        /// Suppress pass thru, return no XAApplication.
        /// </summary>
        [Parameter]
        public SwitchParameter SkipPassThru
        {
            get
            {
                // Derived, not stored: it is the negation of the inherited InputPassThru, which
                // the constructor sets to true.
                return !this.InputPassThru;
            }

            set
            {
                // Passing -SkipPassThru binds true and stores InputPassThru = false, and
                // -SkipPassThru:$false stores true. If the parameter is omitted this setter never
                // runs, so the constructor's true remains.
                this.InputPassThru = !value;
            }
        }

        /// <summary>
        /// Skip log on check flag.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [Alias("SkipLogOnCheck")]
        public SwitchParameter Force
        {
            get
            {
                // The SkipLogOnCheck alias binds to this same value, which is kept on InputParam
                // rather than on the template.
                return this.InputParam.Force;
            }

            set
            {
                // Overwritten each time the parameter is bound, whichever of its names was used.
                this.InputParam.Force = value;
            }
        }  
        #endregion
    }
}
