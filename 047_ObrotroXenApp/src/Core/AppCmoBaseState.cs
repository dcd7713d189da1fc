/*
 * Holds an application's settings as plain settable properties and turns them into an
 * AppTaskParams through ToXAApplication. Most values go onto an XAApplication template, often
 * through small helpers that translate enums, invert flags or format strings. Server and worker
 * group names, accounts, file types and the icon go on the AppTaskParams itself. The smaller
 * classes at the end are settable data holders, each converting to the matching service type
 * during that mapping. Nothing is validated when properties are set, so missing or unmapped values
 * show up only as nulls, defaults or Unknown results.
 */
using System;
using System.Management.Automation;
using Obrotro.XenApp.Service;
using Obrotro.XenApp.Commands;

using System.Linq;
using System.Net;
using System.Collections.Generic;
using System.Globalization;
using Obrotro.XenApp;

namespace Obrotro.XenApp.Core
{
    public class AppCmoBaseState
    {
        public string FarmName { get; set; }
        public string AppName { get; set; }
        public string BrowserName { get; set; }
        /// <summary>
        /// When non-null, this takes precedence over AppType; GetAppType returns AppType only when
        /// this array is null.
        /// </summary>
        public AppProtocolTypes[] AppTypes { get; set; }
        public ApplicationType AppType { get; set; }
        public AppStatus Status { get; set; }
        public AppConnection AppConnectionVal { get; set; }
        public string Description { get; set; }
        public string StreamedPackageAddress { get; set; }
        public string StreamedPackageArguments { get; set; }
        public string CommandLine { get; set; }
        public string WorkingDirectory { get; set; }
        public AppServerBinding[] ServerBindings { get; set; }
        public SimpleUser[] Users { get; set; }
        public string PnFolder { get; set; }
        public bool AddToStartMenu { get; set; }
        public bool PlaceUnderProgramsFolder { get; set; }
        public string StartMenuFolder { get; set; }
        public bool AddToClientDesktop { get; set; }
        public bool AllowMSAMConnections { get; set; }
        public bool FilterMSAMConnections { get; set; }
        public string[] MSAMFilters { get; set; }
        public bool AllowNonMSAMConnections { get; set; }
        public FtaData[] ConfiguredFTA { get; set; }
        public AlternatePackage[] AlternatePackages { get; set; }
        public bool LegacyAudioMinimumRequirement { get; set; }
        public bool EnableSSLandTLS { get; set; }
        public EncryptionLevel EncryptionLevelVal { get; set; }
        public bool EncryptionMinimumRequirement { get; set; }
        public bool LimitMaxInstances { get; set; }
        /// <summary>
        /// Read only when LimitMaxInstances is true; otherwise the instance limit is sent as -1.
        /// </summary>
        public int MaxInstances { get; set; }
        public bool OneInstancePerUser { get; set; }
        public CpuPriority CpuPriorityVal { get; set; }
        public WindowSize WindowSizeVal { get; set; }
        /// <summary>
        /// The custom width and height are read only for WindowSize.Custom, and PercentWindowSize
        /// only for WindowSize.Percent.
        /// </summary>
        public int CustomWindowWidth { get; set; }
        public int CustomWindowHeight { get; set; }
        public int PercentWindowSize { get; set; }
        public ColorDepths ColorDepthsVal { get; set; }
        public bool EnableLegacyAudio { get; set; }
        public bool StartWithoutPrinters { get; set; }
        public bool HideTitleBar { get; set; }
        public bool MaximizeAtStartup { get; set; }
        public string ContentLocation { get; set; }
        public bool IsOffline { get; set; }
        public bool PreCacheStreamedApp { get; set; }
        public bool LUA { get; set; }
        public CtxIcon CtxIcon { get; set; }
        /// <summary>
        /// Takes priority over IconData when both are set.
        /// </summary>
        public byte[] LargeIconBytes { get; set; }
        public string IconData { get; set; }

        public AppCmoBaseState() { }

        public AppTaskParams ToXAApplication()
        {
            // Application-wide fields go on baseTask, while names, accounts, file types and the
            // icon go on atp; baseTask is attached to atp at the end.
            AppTaskParams atp = new AppTaskParams();

            //Convert to XAApplication
            XAApplication baseTask = new XAApplication();

            //Simple Properties
            baseTask.DisplayName = AppName;
            baseTask.BrowserName = BrowserName;
            baseTask.ApplicationType = GetAppType(AppType, AppTypes);
            baseTask.Enabled = GetIsEnabled(Status);
            baseTask.AnonymousConnectionsAllowed = GetIsAnonymous(AppConnectionVal);
            baseTask.Description = Description;
            baseTask.ProfileLocation = StreamedPackageAddress;
            baseTask.ProfileProgramArguments = StreamedPackageArguments;
            baseTask.CommandLineExecutable = CommandLine;
            baseTask.WorkingDirectory = WorkingDirectory;

            // Each binding is sorted by its UID into either a server name or a worker group name,
            // keeping input order within each list. With no bindings, neither name array is
            // assigned.
            if (ServerBindings != null)
            {
                List<string> servers = new List<string>();
                List<string> workerGroups = new List<string>();
                foreach (AppServerBinding binding in ServerBindings)
                {
                    if(IsWorkerGroupUid(binding.ServerUid))
                    {
                        workerGroups.Add(binding.ServerName);
                        continue;
                    }
                    else
                    {
                        servers.Add(binding.ServerName);
                    }
                }
                atp.ServerNames = servers.ToArray();
                atp.WorkerGroupNames = workerGroups.ToArray();
            }
            //Convert Users
            atp.Accounts = (Users == null) ? null : Users.Select(user => user.ToXAAccount()).ToArray();

            baseTask.ClientFolder = PnFolder;
            baseTask.AddToClientStartMenu = AddToStartMenu;
            baseTask.StartMenuFolder = StartMenuFolder;
            baseTask.AddToClientDesktop = AddToClientDesktop;
            baseTask.ConnectionsThroughAccessGatewayAllowed = AllowMSAMConnections;
            baseTask.AccessSessionConditions = MSAMFilters;
            baseTask.OtherConnectionsAllowed = AllowNonMSAMConnections;
            baseTask.AccessSessionConditionsEnabled = FilterMSAMConnections;
            //Convert ConfiguredFTA
            atp.FileTypes = (ConfiguredFTA == null) ? null : ConfiguredFTA.Select(ft => ft.ToXAFileType()).ToArray();
            //Convert AlternatePackages
            baseTask.AlternateProfiles = (AlternatePackages == null) ? null : AlternatePackages.Select(alt => alt.ToAlternateProfile()).ToArray();
            baseTask.AudioRequired = LegacyAudioMinimumRequirement;
            baseTask.SslConnectionEnabled = EnableSSLandTLS;
            baseTask.EncryptionLevel = GetEncryptionLevel(EncryptionLevelVal);
            baseTask.EncryptionRequired = EncryptionMinimumRequirement;
            // Example: LimitMaxInstances false with MaxInstances 5 sends -1; with
            // LimitMaxInstances true it sends 5.
            baseTask.InstanceLimit = LimitMaxInstances ? MaxInstances : -1;
            // The service flag is the inverse of the setting: OneInstancePerUser true means
            // multiple instances are not allowed.
            baseTask.MultipleInstancesPerUserAllowed = !OneInstancePerUser;
            baseTask.CpuPriorityLevel = GetCpuPriority(CpuPriorityVal);
            baseTask.WindowType = GetWindowType(WindowSizeVal, CustomWindowWidth, CustomWindowHeight, PercentWindowSize);
            baseTask.ColorDepth = GetColorDepth(ColorDepthsVal);
            baseTask.AudioType = GetAudio(EnableLegacyAudio);

            // Also inverted: StartWithoutPrinters true means the launch does not wait for printer
            // creation.
            baseTask.WaitOnPrinterCreation = !StartWithoutPrinters;
            baseTask.TitleBarHidden = HideTitleBar;
            baseTask.MaximizedOnStartup = MaximizeAtStartup;
            baseTask.ContentAddress = ContentLocation;
            baseTask.OfflineAccessAllowed = IsOffline;
            baseTask.CachingOption = GetCachingOption(PreCacheStreamedApp);
            baseTask.RunAsLeastPrivilegedUser = LUA;

            //Use the large icon bytes if present, otherwise the icon data
            atp.IconStream = ToXAIcon(IconData, CtxIcon, LargeIconBytes);

            atp.AppTemplate = baseTask;
            return atp;
        }

        /// <summary>
        /// Example: 0x0000035000000012 masks to 0x035000000000 and shifts to 0x350, so it is a
        /// worker group. Bits above 47 are ignored, so 0x0001035000000012 matches as well.
        /// </summary>
        internal static bool IsWorkerGroupUid(Int64 uid)
        {
            //Worker group UIDs in the worker group query don't have the full tree path and the CWI API needs the tree path.
            //Bits 32-47 of the UID are 0x350 for a worker group.
            return (((uid & 0xffff00000000) >> 32) == 0x350);
        }

        /// <summary>
        /// With no large icon the string icon data is used, and with neither no icon is given (the
        /// application then gets its icon as a new one does). Otherwise the large icon bytes are
        /// used, and icon.IconStream is never reached because largeIcon is already known to be
        /// non-null there.
        /// </summary>
        private static XAApplicationIcon ToXAIcon(string iconData, CtxIcon icon, byte[] largeIcon)
        {
            if(largeIcon == null)
                return String.IsNullOrEmpty(iconData) ? null : new XAApplicationIcon(iconData);
            return new XAApplicationIcon(largeIcon == null ? icon.IconStream : largeIcon);
        }

        private static StreamedAppCachingOption GetCachingOption(bool opt)
        {
            return opt ? StreamedAppCachingOption.PreLaunch : StreamedAppCachingOption.AtLaunch;
        }

        private static AudioType GetAudio(bool audio)
        {
            return audio ? AudioType.Basic : AudioType.None;
        }

        /// <summary>
        /// The two lowest depths both map to 8-bit, and true color and 32-bit both map to 32-bit;
        /// unlisted values give Unknown.
        /// </summary>
        private static ColorDepth GetColorDepth(ColorDepths val)
        {
            switch (val)
            {
                case ColorDepths.Colors16:
                case ColorDepths.Colors256:
                    return ColorDepth.Colors8Bit;
                case ColorDepths.HighColor:
                    return ColorDepth.Colors16Bit;
                case ColorDepths.TrueColor:
                case ColorDepths.Colors32Bit:
                    return ColorDepth.Colors32Bit;
                default:
                    return ColorDepth.Unknown;
            }
        }

        /// <summary>
        /// Example: Custom with 800 and 600 gives "800x600", Percent with 75 gives "75%", and
        /// FullScreen gives "100%". Invariant culture keeps the digits free of locale formatting,
        /// and unlisted sizes give an empty string. ToWindowSizes splits the "x" form back into its
        /// two parts.
        /// </summary>
        private static string GetWindowType(WindowSize size, int width, int height, int percent)
        {
            switch (size)
            {
                case WindowSize.Custom:
                    return width.ToString(CultureInfo.InvariantCulture) + "x" + height.ToString(CultureInfo.InvariantCulture);
                case WindowSize.Percent:
                    return percent.ToString(CultureInfo.InvariantCulture) + "%";
                case WindowSize.FullScreen:
                    return "100%";
                case WindowSize.Std1024x768:
                    return "1024x768";
                case WindowSize.Std1280x1024:
                    return "1280x1024";
                case WindowSize.Std1600x1200:
                    return "1600x1200";
                case WindowSize.Std640x480:
                    return "640x480";
                case WindowSize.Std800x600:
                    return "800x600";
                default:
                    return "";
            }
        }

        /// <summary>
        /// BelowNormal and Low both become Low; unlisted values fall back to Normal.
        /// </summary>
        private static CpuPriorityLevel GetCpuPriority(CpuPriority cpu)
        {
            switch (cpu)
            {
                case CpuPriority.AboveNormal:
                    return CpuPriorityLevel.AboveNormal;
                case CpuPriority.BelowNormal:
                    return CpuPriorityLevel.Low;
                case CpuPriority.High:
                    return CpuPriorityLevel.High;
                case CpuPriority.Low:
                    return CpuPriorityLevel.Low;
                default:
                    return CpuPriorityLevel.Normal;
            }
        }

        /// <summary>
        /// Shifts the underlying number up by one, so a level whose value is 0 becomes the target
        /// level with value 1. This depends on the two enums being numbered one apart.
        /// </summary>
        private static Obrotro.XenApp.Commands.EncryptionLevel GetEncryptionLevel(EncryptionLevel enc)
        {
            return (Obrotro.XenApp.Commands.EncryptionLevel)((int)(enc + 1));
        }

        private static bool GetIsAnonymous(AppConnection conn)
        {
            return conn == AppConnection.Anonymous;
        }

        private static bool GetIsEnabled(AppStatus stat)
        {
            return stat == AppStatus.Enabled;
        }

        /// <summary>
        /// The protocols are checked in priority order. Example: StreamedToDesktop with
        /// InstalledIca gives StreamedToClientOrInstalled, StreamedToDesktop alone falls through to
        /// StreamedToClient, and Content with DesktopIca gives Content. An empty array gives
        /// Unknown, not the AppType passed in.
        /// </summary>
        private static ApplicationType GetAppType(ApplicationType type, AppProtocolTypes[] prots)
        {
            if (prots == null)
                return type;
            List<AppProtocolTypes> types = new List<AppProtocolTypes>(prots);
            if (types.Contains(AppProtocolTypes.StreamedToDesktop))
            {
                if (types.Contains(AppProtocolTypes.InstalledIca))
                {
                    return ApplicationType.StreamedToClientOrInstalled;
                }
                else if (types.Contains(AppProtocolTypes.StreamedIca))
                {
                    return ApplicationType.StreamedToClientOrStreamedToServer;
                }
            }
            if (types.Contains(AppProtocolTypes.Content))
                return ApplicationType.Content;
            if (types.Contains(AppProtocolTypes.DesktopIca))
                return ApplicationType.ServerDesktop;
            if (types.Contains(AppProtocolTypes.InstalledIca))
                return ApplicationType.ServerInstalled;
            if (types.Contains(AppProtocolTypes.StreamedToDesktop))
                return ApplicationType.StreamedToClient;
            if (types.Contains(AppProtocolTypes.StreamedIca))
                return ApplicationType.StreamedToServer;
            return ApplicationType.Unknown;
        }

        /// <summary>
        /// Expects exactly one 'x': "800x600" gives {"800","600"}, while "75%", "100%", null or
        /// "1x2x3" give {"0","0"}. The parts are returned as strings without being parsed.
        /// </summary>
        internal static string[] ToWindowSizes(string windowType)
        {
            if (windowType != null)
            {
                string[] resultTypes = windowType.Split('x');
                if (resultTypes.Length == 2)
                {
                    return resultTypes;
                }
            }
            return new string[] { "0", "0" };

        }
    }

    /// <summary>
    /// Since XAApplicationServerBinding is not serializable, defining own type
    /// </summary>
    public class AppServerBinding
    {
        /// <summary>
        /// IsWorkerGroupUid uses this to decide whether ServerName is sent as a server name or a
        /// worker group name.
        /// </summary>
        public Int64 ServerUid { get; set; }
        public string ServerName { get; set; }

        public AppServerBinding() { }
    }

   
    public class SimpleUser
    {

        public MFAccountAuthorityType MfAAType { get; set; }
        public string AAName { get; set; }
        public MetaFrameAccountType MfAccountType { get; set; }
        public string AccountName { get; set; }
        public string UserId { get; set; }

        public SimpleUser() { }


        /// <summary>
        /// AAName fills both PrimaryName and AliasName of the authority.
        /// </summary>
        public XAAccount ToXAAccount()
        {
            return new XAAccount
            {
                AccountType = GetAccountType(MfAccountType),
                AccountName = AccountName,
                AccountAuthority = new XAAccountAuthority
                {
                    AccountAuthorityType = GetAccountAuthorityType(MfAAType),
                    PrimaryName = AAName,
                    AliasName = AAName
                }
            };
        }
        #region private members
        /// <summary>
        /// Any value other than NDS becomes NTDomain.
        /// </summary>
        private static AccountAuthorityType GetAccountAuthorityType(MFAccountAuthorityType aaType)
        {
            return (aaType == MFAccountAuthorityType.MFAccountAuthorityNDS) ? AccountAuthorityType.Nds : AccountAuthorityType.NTDomain;
        }

        /// <summary>
        /// Local and domain users map to User, local and domain-local groups map to Group, and
        /// anything else maps to None.
        /// </summary>
        private static AccountTypes GetAccountType(MetaFrameAccountType acctType)
        {
            switch (acctType)
            {
                case MetaFrameAccountType.MFAccountLocalUser:
                    return AccountTypes.User;
                case MetaFrameAccountType.MFAccountLocalGroup:
                    return AccountTypes.Group;
                case MetaFrameAccountType.MFAccountDomainUser:
                    return AccountTypes.User;
                case MetaFrameAccountType.MFAccountDomainLocalGroup:
                    return AccountTypes.Group;
                default:
                    return AccountTypes.None;
            }
        }
        #endregion
    }

    public class FtaData
    {
        public string Description { get; set; }
        public string[] Extensions { get; set; }
        public string Name { get; set; }

        public FtaData() { }

        /// <summary>
        /// Copies the name, description and extensions one to one.
        /// </summary>
        internal XAFileType ToXAFileType()
        {
            return new XAFileType()
            {
                FileTypeName = Name,
                Description = Description,
                Extensions = Extensions
            };
        }
    }

    public class IPRange
    {
        public byte[] StartBytes { get; set; }
        public byte[] EndBytes { get; set; }

        public IPRange() { }

        /// <summary>
        /// IPAddress accepts 4-byte (IPv4) or 16-byte (IPv6) arrays and throws for other lengths or
        /// for null. The output is "start-end", with each address in its standard text form.
        /// </summary>
        public override string ToString()
        {
            IPAddress start = new IPAddress(StartBytes);
            IPAddress end = new IPAddress(EndBytes);
            return start.ToString() + "-" + end.ToString();
        }
    }

    public class AlternatePackage
    {
        public IPRange IPRange { get; set; }
        public string AltPackage { get; set; }

        public AlternatePackage() { }

        /// <summary>
        /// Builds "&lt;start&gt;-&lt;end&gt;=&lt;package&gt;" from IPRange.ToString; IPRange must
        /// be set, or this throws.
        /// </summary>
        internal AlternateProfile ToAlternateProfile()
        {
            return new AlternateProfile(this.IPRange.ToString() + "=" + AltPackage);
        }
    }

    public class CtxIcon
    {
        public byte[] IconStream { get; set; }

        public CtxIcon() { }
    }
}
