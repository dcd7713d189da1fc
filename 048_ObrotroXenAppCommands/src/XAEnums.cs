namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// XenApp Account Authority Types.
    /// </summary>
    public enum AccountAuthorityType
    {
        /// <summary>
        /// Unknown Account Authority Type
        /// </summary>
        Unknown,
        /// <summary>
        /// Account Authority Type: NT Domain.
        /// </summary>
        NTDomain,
        /// <summary>
        /// Account Authority Type: NDS
        /// </summary>
        Nds
    }

    /// <summary>
    /// XenApp Account Types.
    /// </summary>
    [System.Flags]
    public enum AccountTypes
    {
        /// <summary>
        /// No Account Type.
        /// </summary>
        None = 0,
        /// <summary>
        /// Account Type: User.
        /// </summary>
        User = 0x00000001,
        /// <summary>
        /// Account Type: Group.
        /// </summary>
        Group = 0x00000004,
        /// <summary>
        /// Account Type: OU.
        /// </summary>
        OrganizationalUnit = 0x00000040,
        /// <summary>
        /// Account Type: Country.
        /// </summary>
        Country = 0x00000080,
        /// <summary>
        /// Account Type: Organization.
        /// </summary>
        Organization = 0x00000100,
        /// <summary>
        /// Account Type: Alias.
        /// </summary>
        Alias = 0x00000200,
        /// <summary>
        /// Account Type: Locality.
        /// </summary>
        Locality = 0x00000400,
        /// <summary>
        /// Account Type: Folder.
        /// </summary>
        Folder = 0x00000800
    }

    /// <summary>
    /// XenApp Administrator Types.
    /// </summary>
    public enum AdministratorType
    {
        /// <summary>
        /// Unknown Administrator
        /// </summary>
        Unknown,
        /// <summary>
        /// Full Administrator with all Privileges
        /// </summary>
        Full,
        /// <summary>
        /// Administrator with View-Only access to configuration and sessions
        /// </summary>
        ViewOnly,
        /// <summary>
        /// Custom Administrator, uses Language-dependent local group name, will
        /// throw an exception if this group is not present.
        /// </summary>
        Custom
    }

    /// <summary>
    /// XenApp Application Scopes.
    /// </summary>
    public enum AppScope
    {
        /// <summary>
        /// Scope: All Settings
        /// </summary>
        AllSettings = 0,
        /// <summary>
        /// Scope: User List Only
        /// </summary>
        UserListOnly = 1,
        /// <summary>
        /// Scope: Server List Only
        /// </summary>
        ServerListOnly = 2
    }

    /// <summary>
    /// XenApp Application Types.
    /// </summary>
    public enum ApplicationType
    {
        /// <summary>
        /// Unknown Application Type.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Application Type: Server Installed Application.
        /// </summary>
        ServerInstalled = 1,
        /// <summary>
        /// Application Type: Server Desktop.
        /// </summary>
        ServerDesktop = 2,
        /// <summary>
        /// Application Type: Content.
        /// </summary>
        Content = 3,
        /// <summary>
        /// Application Type: Streamed to Server.
        /// </summary>
        StreamedToServer = 4,
        /// <summary>
        /// Application Type: Streamed to Client.
        /// Uses IntelliStreaming, will attempt Locally installed
        /// version if available, and if not streams to client
        /// and caches.
        /// </summary>
        StreamedToClient = 5,
        /// <summary>
        /// Application Type: Streamed to Client or Installed or Cached.
        /// </summary>
        StreamedToClientOrInstalled = 6,
        /// <summary>
        /// Application Type: Streamed to Client or Server or Cached.
        /// </summary>
        StreamedToClientOrStreamedToServer = 7
    }

    /// <summary>
    /// XenApp Audio Types.
    /// </summary>
    public enum AudioType
    {
        /// <summary>
        /// Unknown Audio.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// No Audio.
        /// </summary>
        None = 1,
        /// <summary>
        /// Standard Audio.
        /// </summary>
        Basic = 2
    }

    /// <summary>
    /// XenApp Authentication Modes
    /// </summary>
    public enum AuthenticationMode
    {
        /// <summary>
        /// None
        /// </summary>
        None,
        /// <summary>
        /// Native
        /// </summary>
        Native,
        /// <summary>
        /// Integrated
        /// </summary>
        Integrated
    }

    /// <summary>
    /// XenApp BrushingDepths.
    /// </summary>
    public enum ColorDepth
    {
        /// <summary>
        /// Unknown Color Depth.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Color Depth: 8-bit.
        /// </summary>
        Colors8Bit = 1,
        /// <summary>
        /// Color Depth: 16-bit.
        /// </summary>
        Colors16Bit = 2,
        /// <summary>
        /// Color Depth: 32-bit.
        /// </summary>
        Colors32Bit = 3
    }

    /// <summary>
    /// XenApp CPU Priority Levels.
    /// </summary>
    public enum CpuPriorityLevel
    {
        /// <summary>
        /// Unknown CPU Priority Level.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// CPU Priority Level: Below Normal.
        /// </summary>
        BelowNormal = 1,
        /// <summary>
        /// CPU Priority Level: Low.
        /// </summary>
        Low = 2,
        /// <summary>
        /// CPU Priority Level: Normal.
        /// </summary>
        Normal = 3,
        /// <summary>
        /// CPU Priority Level: Above Normal.
        /// </summary>
        AboveNormal = 4,
        /// <summary>
        /// CPU Priority Level: High.
        /// </summary>
        High = 5
    }

    /// <summary>
    /// XenApp Data Connection Types.
    /// </summary>
    public enum DatabaseType
    {
        /// <summary>
        /// Unknown Database type.
        /// </summary>
        Unknown,
        /// <summary>
        /// Database Type: Microsoft SQL Server.
        /// </summary>
        SqlServer,
        /// <summary>
        /// Database Type: Oracle Server.
        /// </summary>
        Oracle
    }

    /// <summary>
    /// XenApp Default Computer Name Scopes.
    /// </summary>
    public enum DefaultComputerNameScope
    {
        /// <summary>
        /// Scope: Local Machine
        /// </summary>
        LocalMachine,
        /// <summary>
        /// Scope: Current User
        /// </summary>
        CurrentUser,
        /// <summary>
        /// Scope: Process
        /// </summary>
        Process
    }

    /// <summary>
    /// XenApp Encryption Levels.
    /// </summary>
    public enum EncryptionLevel
    {
        /// <summary>
        /// Unknown Encryption Level
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Encryption Level: Basic
        /// </summary>
        Basic = 1,
        /// <summary>
        /// Encryption Level: LogOn
        /// </summary>
        LogOn = 2,
        /// <summary>
        /// Encryption Level: 40-bit
        /// </summary>
        Bits40 = 3,
        /// <summary>
        /// Encryption Level: 56-bit
        /// </summary>
        Bits56 = 4,
        /// <summary>
        /// Encryption Level: 128-bit
        /// </summary>
        Bits128 = 5
    }

    /// <summary>
    /// XenApp Farm Privileges.
    /// </summary>
    public enum FarmPrivilege
    {
        /// <summary>
        /// Unknown Privileges.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Privilege: View Farm.
        /// </summary>
        ViewFarm = 1,
        /// <summary>
        /// Privilege: Edit Zone.
        /// </summary>
        EditZone = 2,
        /// <summary>
        /// Privilege: Edit Configuration Log.
        /// </summary>
        EditConfigurationLog = 3,
        /// <summary>
        /// Privilege: Edit Other Farm.
        /// </summary>
        EditFarmOther = 4,
        /// <summary>
        /// Privilege: View Administrator.
        /// </summary>
        ViewAdmins = 5,
        /// <summary>
        /// Privilege: Log-on to Console.
        /// </summary>
        LogOnConsole = 6,
        /// <summary>
        /// Privilege: Log-on to Wi Console.
        /// </summary>
        LogOnWIConsole = 7,
        /// <summary>
        /// Privilege: View load evaluators
        /// </summary>
        ViewLoadEvaluators = 8,
        /// <summary>
        /// Privilege: Assign load evaluators
        /// </summary>
        AssignLoadEvaluators = 9,
        /// <summary>
        /// Privilege: Edit load evaluators
        /// </summary>
        EditLoadEvaluators = 10,
        /// <summary>
        /// Privilege: View load balancing policies
        /// </summary>
        ViewLoadBalancingPolicies = 11,
        /// <summary>
        /// Privilege: Edit load balancing policies
        /// </summary>
        EditLoadBalancingPolicies = 12,
        /// <summary>
        /// Privilege: View printer drivers
        /// </summary>
        ViewPrinterDrivers = 13,
        /// <summary>
        /// Privilege: replicate printer drivers
        /// </summary>
        ReplicatePrinterDrivers = 14
    }

    /// <summary>
    /// XenApp Folder Privileges.
    /// </summary>
    public enum FolderPrivilege
    {
        /// <summary>
        /// Unknown Privileges.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Privilege: View Application.
        /// </summary>
        ViewApplications = 1,
        /// <summary>
        /// Privilege: Edit Application.
        /// </summary>
        EditApplications = 2,
        /// <summary>
        /// Privilege: Terminate Application.
        /// </summary>
        TerminateProcessApplication = 3,
        /// <summary>
        /// Privilege: Assign Application to Server.
        /// </summary>
        AssignApplicationsToServers = 4,
        /// <summary>
        /// Privilege: View Server.
        /// </summary>
        ViewServers = 5,
        /// <summary>
        /// Privilege: Edit Server Other Setting.
        /// </summary>
        EditOtherServerSettings = 6,
        /// <summary>
        /// Privilege: Remove Server.
        /// </summary>
        RemoveServer = 7,
        /// <summary>
        /// Privilege: Terminate Process.
        /// </summary>
        TerminateProcess = 8,
        /// <summary>
        /// Privilege: View Session.
        /// </summary>
        ViewSessions = 9,
        /// <summary>
        /// Privilege: Connect Sessions
        /// </summary>
        ConnectSessions = 10,
        /// <summary>
        /// Privilege: Disconnect Session.
        /// </summary>
        DisconnectSessions = 11,
        /// <summary>
        /// Privilege: Log-off Session.
        /// </summary>
        LogOffSessions = 12,
        /// <summary>
        /// Privilege: Reset Session.
        /// </summary>
        ResetSessions = 13,
        /// <summary>
        /// Privilege: Send Message.
        /// </summary>
        SendMessages = 14,
        /// <summary>
        /// Privilege: View workergroups
        /// </summary>
        ViewWorkerGroups = 15,
        /// <summary>
        /// Privilege: assign application to workergroup
        /// </summary>
        AssignApplicationsToWorkerGroups = 16,
    }

    /// <summary>
    /// XenApp Log-on Impact.
    /// </summary>
    public enum LogOnImpact
    {
        /// <summary>
        /// Unknown Log-on Impact.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Log-on Impact: Extreme.
        /// </summary>
        Extreme = 1,
        /// <summary>
        /// Log-on Impact: High.
        /// </summary>
        High = 2,
        /// <summary>
        /// Log-on Impact: Medium High.
        /// </summary>
        MediumHigh = 3,
        /// <summary>
        /// Log-on Impact: Medium.
        /// </summary>
        Medium = 4,
        /// <summary>
        /// Log-on Impact: Medium Low.
        /// </summary>
        MediumLow = 5
    }

    /// <summary>
    /// XenApp Log-on Modes.
    /// </summary>
    public enum LogOnMode
    {
        /// <summary>
        /// Unknown Log-on Mode.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Log-on Mode: Allow Log-ons
        /// </summary>
        AllowLogOns = 1,
        /// <summary>
        /// Log-on Mode: Prohibit New Log-ons Until Restart
        /// </summary>
        ProhibitNewLogOnsUntilRestart = 2,
        /// <summary>
        /// Log-on Mode: Prohibit New Log-ons
        /// </summary>
        ProhibitNewLogOns = 3,
        /// <summary>
        /// Log-on Mode: Prohibit Log-ons
        /// </summary>
        ProhibitLogOns = 4
    }

    /// <summary>
    /// Icons, copied from System.Windows.Forms.MessageBoxIcon
    /// </summary>
    public enum MessageBoxIcon
    {
        /// <summary>
        /// The message box contains no symbols. 
        /// </summary>
        None = 0,
        /// <summary>
        /// The message box contains a symbol consisting of white X in a circle with a 
        /// red background. 
        /// </summary>
        Error = 16,
        /// <summary>
        /// The message box contains a symbol consisting of a question mark in a circle. 
        /// </summary>
        Question = 32,
        /// <summary>
        /// The message box contains a symbol consisting of an exclamation point in a 
        /// triangle with a yellow background.
        /// </summary>
        Warning = 48,
        /// <summary>
        /// The message box contains a symbol consisting of a lowercase letter i in a circle. 
        /// </summary>
        Information = 64
    }

    /// <summary>
    /// XenApp Pcm Modes.
    /// </summary>
    public enum PcmMode
    {
        /// <summary>
        /// Unknown Pcm Mode.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Pcm Mode: Normal.
        /// </summary>
        Normal = 1,
        /// <summary>
        /// Pcm Mode: Drain Until Restart.
        /// </summary>
        DrainUntilRestart = 2,
        /// <summary>
        /// Pcm Mode: Drain.
        /// </summary>
        Drain = 3
    }

    /// <summary>
    /// Policy Configuration States
    /// </summary>
    public enum PolicyConfigurationState
    {
        /// <summary>
        /// The state of the Policy Configuration is not known.
        /// </summary>
        Unknown,
        /// <summary>
        /// The Policy Configuration has not been specified.
        /// </summary>
        NotConfigured,
        /// <summary>
        /// The Policy Configuration has been set as Enabled.
        /// </summary>
        Enabled,
        /// <summary>
        /// The Policy Configuration has been set as Disabled.
        /// </summary>
        Disabled
    }

    /// <summary>
    /// Process States
    /// </summary>
    public enum ProcessState
    {
        /// <summary>
        /// State is unknown
        /// </summary>
        Unknown,
        /// <summary>
        /// Initialized, match wtypes values: StateInitialized = 0
        /// </summary>
        Initialized,
        /// <summary>
        /// Ready, match wtypes values: StateReady = 1
        /// </summary>
        Ready,
        /// <summary>
        /// Running, match wtypes values: StateRunning = 2
        /// </summary>
        Running,
        /// <summary>
        /// Standby, match wtypes values: StateStandby = 3
        /// </summary>
        Standby,
        /// <summary>
        /// Terminated, match wtypes values: StateTerminated = 4
        /// </summary>
        Terminated,
        /// <summary>
        /// InTransit, match wtypes values: StateInTransit = 5
        /// </summary>
        InTransit,
        /// <summary>
        /// Executive, match wtypes values: StateExecutive = 6
        /// </summary>
        Executive,
        /// <summary>
        /// WaitingFreePage, match wtypes values: StateWaitingFreePage = 7
        /// </summary>
        WaitingFreePage,
        /// <summary>
        /// WaitingPagedIn, match wtypes values: StateWaitingPagedIn = 8
        /// </summary>
        WaitingPagedIn,
        /// <summary>
        /// WaitingPoolAlloc, match wtypes values: StateWaitingPoolAlloc = 9
        /// </summary>
        WaitingPoolAlloc,
        /// <summary>
        /// Delayed, match wtypes values: StateDelayed = 10
        /// </summary>
        Delayed,
        /// <summary>
        /// Suspended, match wtypes values: StateSuspended = 11
        /// </summary>
        Suspended,
        /// <summary>
        /// WaitingUserRequest, match wtypes values: StateWaitingUserRequest = 12
        /// </summary>
        WaitingUserRequest,
        /// <summary>
        /// EventHigh, match wtypes values: StateEventHigh = 13
        /// </summary>
        EventHigh,
        /// <summary>
        /// EventLow, match wtypes values: StateEventLow = 14
        /// </summary>
        EventLow,
        /// <summary>
        /// LpcReceive, match wtypes values: StateLpcReceive = 15
        /// </summary>
        LpcReceive,
        /// <summary>
        /// LpcReply, match wtypes values: StateLpcReply = 16
        /// </summary>
        LpcReply,
        /// <summary>
        /// WaitingMemory, match wtypes values: StateWaitingMemory = 17
        /// </summary>
        WaitingMemory,
        /// <summary>
        /// PageOut, match wtypes values: StatePageOut = 18
        /// </summary>
        PageOut,
        /// <summary>
        /// WaitOther, match wtypes values: StateWaitOther = 19
        /// </summary>
        WaitOther
    }

    /// <summary>
    /// XenApp Product Editions.
    /// </summary>
    public enum ProductEdition
    {
        /// <summary>
        /// Product Edition not designated as Standard, Advanced, Enterprise, or Platinum.
        /// </summary>
        Other = 0,
        /// <summary>
        /// Product Edition: Advanced.
        /// </summary>
        Advanced = 1,
        /// <summary>
        /// Product Edition: Enterprise.
        /// </summary>
        Enterprise = 2,
        /// <summary>
        /// Product Edition: Platinum.
        /// </summary>
        Platinum = 3,
        /// <summary>
        /// Product Edition: Standard.
        /// </summary>
        Standard = 4
    }

    /// <summary>
    /// Application Status on the Server in the Session
    /// </summary>
    public enum SessionApplicationState
    {
        /// <summary>
        /// Session is either a Desktop/Manager session.
        /// </summary>
        NotApplicable,
        /// <summary>
        /// Application is active
        /// </summary>
        Active,
        /// <summary>
        /// Application is in Pre-launch.
        /// </summary>
        PreLaunch,
        /// <summary>
        /// Application is Lingering.
        /// </summary>
        Lingering,
        /// <summary>
        /// Session no longer has an application running on the server.
        /// </summary>
        NoApplication
    }

    /// <summary>
    /// Connection State of a Session.
    /// </summary>
    public enum SessionConnectionState
    {
        /// <summary>
        /// Session is in an unknown State
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// WTS State: Active
        /// </summary>
        Active = 1,
        /// <summary>
        /// WTS State: Connected
        /// </summary>
        Connected = 2,
        /// <summary>
        /// WTS State: Connecting
        /// </summary>
        Connecting = 3,
        /// <summary>
        /// WTS State: Shadowing
        /// </summary>
        Shadowing = 4,
        /// <summary>
        /// WTS State: Disconnected
        /// </summary>
        Disconnected = 5,
        /// <summary>
        /// WTS State: Idle
        /// </summary>
        Idle = 6,
        /// <summary>
        /// WTS State: Listening
        /// </summary>
        Listening = 7,
        /// <summary>
        /// WTS State: Resetting
        /// </summary>
        Resetting = 8,
        /// <summary>
        /// WTS State: Down
        /// </summary>
        Down = 9,
        /// <summary>
        /// WTS State: Initializing
        /// </summary>
        Initializing = 10,
        /// <summary>
        /// WTS State: Stale
        /// </summary>
        Stale = 11,
        /// <summary>
        /// WTS State: Licensed
        /// </summary>
        Licensed = 12,
        /// <summary>
        /// WTS State: Unlicensed
        /// </summary>
        Unlicensed = 13,
        /// <summary>
        /// WTS State: Reconnected
        /// </summary>
        Reconnected = 14
    }

    /// <summary>
    /// XenApp Protocol Types.
    /// </summary>
    public enum SessionProtocolType
    {
        /// <summary>
        /// Unknown Protocol Type.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Protocol Type: Ica.
        /// </summary>
        Ica = 1,
        /// <summary>
        /// Protocol Type: Rdp.
        /// </summary>
        Rdp = 2,
        /// <summary>
        /// Protocol Type: Console.
        /// </summary>
        Console = 3
    }

    /// <summary>
    /// XenApp Streaming Application CachingOption.
    /// </summary>
    public enum StreamedAppCachingOption
    {
        /// <summary>
        /// Unknown CachingOption.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Streamed Application Caching: Pre Launch.
        /// </summary>
        PreLaunch = 1,
        /// <summary>
        /// Streamed Application Caching: At Launch.
        /// </summary>
        AtLaunch = 2
    }

    /// <summary>
    /// XenApp Streaming Application Delivery Options.
    /// </summary>
    public enum StreamingDeliveryOption
    {
        /// <summary>
        /// Unknown Options.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Streamed Application Delivery Option: Force Server Access.
        /// </summary>
        ForceServerAccess = 1,
        /// <summary>
        /// Streamed Application Delivery Option: Force Streamed Delivery.
        /// </summary>
        ForcedStreamedDelivery = 2
    }

    /// <summary>
    /// XenApp WorkerGroup Server Types.
    /// </summary>
    public enum WorkerGroupServerType
    {
        /// <summary>
        /// Unknown WorkerGroup Server Type.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// By Farm server.
        /// </summary>
        ByFarmServer = 1,
        /// <summary>
        /// By server group
        /// </summary>
        ByServerGroup = 2,
        /// <summary>
        /// By OU
        /// </summary>
        ByOU = 3,
    }

    /// <summary>
    /// Zone Election Preferences
    /// </summary>
    public enum ZoneElectionPreference
    {
        /// <summary>
        /// Unknown election preference
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// Preference value: "MostPreferred"
        /// </summary>
        MostPreferred = 1,
        /// <summary>
        /// Preference value: "Preferred"
        /// </summary>
        Preferred = 2,
        /// <summary>
        /// Preference value: "Default Preference"
        /// </summary>
        DefaultPreference = 3,
        /// <summary>
        /// Preference value: "Not Preferred"
        /// </summary>
        NotPreferred = 4,
        /// <summary>
        /// Preference value: "WorkerMode"
        /// </summary>
        WorkerMode = 5
    }
}
