namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Currently the Nouns are exposed in plural form, since this can be hard-coded
    /// most actual Nouns for any Object are in the XA{Object.Name} format, for
    /// example the Noun for an Administrator is 'XAAdministrator'.  This has
    /// been traded off for speed, since this means all the original Nouns are
    /// strings rather than using typeof().Name.
    /// </summary>
    public static class ObrotroNouns
    {
        /// <summary>
        /// Every public noun built from these parts starts with this prefix. Changing it changes
        /// every such command noun at once.
        /// </summary>
        private const string Prefix = "XA";
        /// <summary>
        /// The parts below are const and are combined at compile time, so each public noun is still
        /// a compile-time constant.
        /// </summary>
        private const string FarmNoun = "Farm";
        private const string AccountNoun = "Account";
        private const string AdministratorNoun = "Administrator";
        /// <summary>
        /// Application is combined with other parts: Prefix + ApplicationNoun + IconStreamNoun
        /// gives "XAApplicationIcon", and the same pattern gives "XAApplicationLoadEvaluator".
        /// </summary>
        private const string ApplicationNoun = "Application";
        /// <summary>
        /// Server is combined with other parts, for example "XAServerLoadEvaluator", "XAServerZone"
        /// and "XAServerHotfix".
        /// </summary>
        private const string ServerNoun = "Server";
        private const string FileTypeNoun = "FileType";
        /// <summary>
        /// The stored text is "Icon", not "IconStream", so IconStream resolves to "XAIcon".
        /// </summary>
        private const string IconStreamNoun = "Icon";
        private const string AccountAuthorityNoun = "AccountAuthority";
        /// <summary>
        /// Session + Process gives "XASessionProcess".
        /// </summary>
        private const string SessionNoun = "Session";
        private const string SessionProfileNoun = "SessionProfile";
        private const string SessionPrinterNoun = "SessionPrinter";
        private const string StreamingSessionNoun = "StreamingSession";
        /// <summary>
        /// Also used in ServerZone to give "XAServerZone".
        /// </summary>
        private const string ZoneNoun = "Zone";
        /// <summary>
        /// Also used in AdministratorFolder to give "XAAdministratorFolder".
        /// </summary>
        private const string FolderNoun = "Folder";
        private const string LoadEvaluatorNoun = "LoadEvaluator";
        /// <summary>
        /// Policy, PolicyFilter and PolicyConfiguration all share this part, for example
        /// "XALoadBalancingPolicyFilter".
        /// </summary>
        private const string PolicyNoun = "LoadBalancingPolicy";
        /// <summary>
        /// Also the start of "XAPrinterDriverReplication". AutoReplicatedPrinterDriver is written
        /// out in full and does not use this part.
        /// </summary>
        private const string PrinterDriverNoun = "PrinterDriver";
        private const string ClientModuleNoun = "ClientModule";
        private const string ProcessNoun = "Process";
        private const string ConfigurationLogNoun = "ConfigurationLog";
        /// <summary>
        /// Added to the literal "XAAdministrator" to give "XAAdministratorPrivilege".
        /// </summary>
        private const string PrivilegeNoun = "Privilege";
        /// <summary>
        /// WorkerGroup and ApplicationWorkerGroup are built from literals plus this part, not from
        /// Prefix.
        /// </summary>
        private const string WorkerGroupNoun = "WorkerGroup";
        private const string MemoryOptimizationNoun = "MemoryOptimization";
        private const string HotfixNoun = "Hotfix";
        private const string DefaultComputerNameNoun = "DefaultComputerName";
        /// <summary>
        /// The stored text is "PreLaunchApplication", so PreLaunchApp resolves to
        /// "XAPreLaunchApplication", not "XAPreLaunchApp".
        /// </summary>
        private const string PreLaunchAppNoun = "PreLaunchApplication";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAAccount Noun, the singular form of
        /// Get-XAAccount
        /// </summary>
        public const string Account = "XAAccount";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAApplication Noun, the singular form of
        /// Get-XAApplication
        /// </summary>
        public const string Application = "XAApplication";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAApplicationServer Noun, the singular form of
        /// Get-XAApplicationServer
        /// </summary>
        public const string ApplicationServer = "XAApplicationServer";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAApplicationAccount Noun, the singular form of
        /// Get-XAApplicationAccount
        /// </summary>
        public const string ApplicationAccount = "XAApplicationAccount";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAApplicationFileType Noun, the singular form of
        /// Get-XAApplicationFileType
        /// </summary>
        public const string ApplicationFileType = "XAApplicationFileType";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAApplicationIcon Noun, the singular form of
        /// Get-XAApplicationIcon
        /// </summary>
        public const string ApplicationIconStream = Prefix + ApplicationNoun + IconStreamNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAApplicationReport Noun, the singular form of
        /// Get-XAApplicationReport
        /// </summary>
        public const string ApplicationReport = Prefix + ApplicationNoun + "Report";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAApplicationParameter Noun, the singular form of
        /// Get-XAApplicationParameter
        /// </summary>
        public const string ApplicationParameter = Prefix + ApplicationNoun + "Parameter";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAAccountAuthority Noun, the singular form of
        /// Get-XAAccountAuthority
        /// </summary>
        public const string AccountAuthority = Prefix + AccountAuthorityNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAFileType Noun, the singular form of
        /// Get-XAFileType
        /// </summary>
        public const string FileType = Prefix + FileTypeNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAIcon Noun, the singular form of
        /// Get-XAIcon
        /// </summary>
        public const string IconStream = Prefix + IconStreamNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XASession Noun, the singular form of
        /// Get-XASession.
        /// </summary>
        public const string Session = Prefix + SessionNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XASessionProfile Noun, the singular form of
        /// Get-XASessionProfile.
        /// </summary>
        public const string SessionProfile = Prefix + SessionProfileNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XASessionPrinter Noun, the singular form of
        /// Get-XASessionPrinter.
        /// </summary>
        public const string SessionPrinter = Prefix + SessionPrinterNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XASessionMessage Noun, the singular form of
        /// Get-XASessionMessage.
        /// </summary>
        public const string SessionMessage = Prefix + "SessionMessage";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAServer Noun, the singular form of
        /// Get-XAServer
        /// </summary>
        public const string Server = Prefix + ServerNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAZone Noun, the singular form of
        /// Get-XAZone
        /// </summary>
        public const string Zone = Prefix + ZoneNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAFolder Noun, the singular form of
        /// Get-XAFolder
        /// </summary>
        public const string Folder = Prefix + FolderNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XALoadEvaluator Noun, the singular form of
        /// Get-XALoadEvaluator.
        /// </summary>
        public const string LoadEvaluator = Prefix + LoadEvaluatorNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAServerLoadEvaluator Noun, the singular form of
        /// Get-XaServerLoadEvaluator.
        /// </summary>
        public const string ServerLoadEvaluator = Prefix + ServerNoun + LoadEvaluatorNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAApplicationLoadEvaluator Noun, the singular form of
        /// Get-XaApplicationLoadEvaluator
        /// </summary>
        public const string ApplicationLoadEvaluator = Prefix + ApplicationNoun + LoadEvaluatorNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAFarm Noun, the singular form of
        /// Get-FarmConfiguration
        /// </summary>
        public const string Farm = Prefix + FarmNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAServerLogOn Noun, the singular form of
        /// Get-XAServerLogOn
        /// </summary>
        public const string ServerLogOn = Prefix + ServerNoun + "LogOn";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAServerLogOnMode Noun, the singular form of
        /// Get-XAServerLogOnMode.
        /// </summary>
        public const string ServerLogOnMode = Prefix + ServerNoun + "LogOnMode";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAServerLoad Noun, the singular form of
        /// Get-XAServerLoad.
        /// </summary>
        public const string ServerLoad = Prefix + ServerNoun + "Load";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAServerEdition Noun, the singular form of
        /// Get-XAServerEdition
        /// </summary>
        public const string ServerEdition = Prefix + ServerNoun + "Edition";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAServerZone Noun, the singular form of
        /// Get-XAServerZone
        /// </summary>
        public const string ServerZone = Prefix + ServerNoun + ZoneNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAProfileApplication Noun.
        /// </summary>
        public const string Profile = Prefix + "Profile" + ApplicationNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAAdministrator Noun, the singular form of
        /// Get-XAAdministrator.
        /// </summary>
        public const string Administrator = Prefix + AdministratorNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAAdministratorFolder Noun, the singular form of
        /// Get-XAAdministratorFolder
        /// </summary>
        public const string AdministratorFolder = Prefix + AdministratorNoun + FolderNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAStreamingSession Noun, the singular form of 
        /// Get-XAStreamingSession.
        /// </summary>
        public const string StreamingSession = Prefix + StreamingSessionNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XALoadBalancingPolicy Noun, the singular form of
        /// Get-XaLoadBalancingPolicy.
        /// </summary>
        public const string Policy = Prefix + PolicyNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XALoadBalancingPolicyFilter Noun, the singular form of
        /// Get-XaLoadBalancingPolicyFilter.
        /// </summary>
        public const string PolicyFilter = Prefix + PolicyNoun + "Filter";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XALoadBalancingPolicyConfiguration Noun, the singular form of
        /// Get-XaLoadBalancingPolicyConfiguration.
        /// </summary>
        public const string PolicyConfiguration = Prefix + PolicyNoun + "Configuration";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAPrinterDriver Noun, the singular form of
        /// Get-XAPrinterDriver.
        /// </summary>
        public const string PrinterDriver = Prefix + PrinterDriverNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAAutoReplicatedPrinterDriver Noun, the singular form of
        /// Get-XAPrinterDriverAutoReplicated.  This noun is the AutoReplicated version of XAPrinterDriver.
        /// </summary>
        public const string AutoReplicatedPrinterDriver = "XAAutoReplicatedPrinterDriver";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAPrinterDriverReplication Noun, the singular form of
        /// Get-XAPrinterDriverReplication.  This noun is the ReplicationGroup version of XAPrinterDriver.
        /// </summary>
        public const string PrinterDriverReplication = Prefix + PrinterDriverNoun + "Replication";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAClientModule Noun, the singular form of
        /// Get-XAClientModule.
        /// </summary>
        public const string ClientModule = Prefix + ClientModuleNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XASessionProcess Noun, the singular form of
        /// Get-XASessionProcess.
        /// </summary>
        public const string SessionProcess = Prefix + SessionNoun + ProcessNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAResultantLoadBalancingPolicy Noun, the singular form of
        /// Get-XaResultantLoadBalancingPolicy.
        /// </summary>
        public const string ResultantPolicy = "XAResultantLoadBalancingPolicy";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAAppliedLoadBalancingPolicy Noun, the singular form of
        /// Get-XaAppliedLoadBalancingPolicy.
        /// </summary>
        public const string AppliedPolicy = "XAAppliedLoadBalancingPolicy";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAConfigurationLog Noun, the singular form of
        /// Get-XAConfigurationLog.
        /// </summary>
        public const string ConfigurationLog = Prefix + ConfigurationLogNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XALegacyApplication Noun,
        /// noun used in Cmd-lets that are no longer applicable
        /// but shouldn't throw an exception.
        /// </summary>
        public const string LegacyApp = Prefix + "LegacyApplication";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAAdministratorPrivilege Noun, the singular form of
        /// Get-XAAdministratorPrivilege.
        /// </summary>
        public const string AdministratorPrivilege = "XAAdministrator" + PrivilegeNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XASessionCounter Noun, the singular form of
        /// Get-XASessionCounter.
        /// </summary>
        public const string SessionCounter = "XASessionCounter";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAServerCounter Noun, the singular form of
        /// Get-XAServerCounter.
        /// </summary>
        public const string ServerCounter = "XAServerCounter";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAWorkerGroup Noun, the singular form of
        /// Get-XAWorkerGroup.
        /// </summary>
        public const string WorkerGroup = "XA" + WorkerGroupNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAApplicationWorkerGroup Noun, the singular form of
        /// Get-XAApplicationWorkerGroup.
        /// </summary>
        public const string ApplicationWorkerGroup = "XAApplication" + WorkerGroupNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAWorkerGroupServer Noun, the singular form of
        /// Get-XAWorkerGroupServer.
        /// </summary>
        public const string WorkerGroupServer = "XAWorkerGroupServer";

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAMemoryOptimizationInfo Noun
        /// </summary>
        public const string MemoryOptimization = Prefix + MemoryOptimizationNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAServerHotfix Noun.
        /// </summary>
        public const string ServerHotfix = Prefix + ServerNoun + HotfixNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XADefaultComputerName Noun
        /// </summary>
        public const string DefaultComputerName = Prefix + DefaultComputerNameNoun;

        /// <summary>
        /// The Obrotro.XenApp.Commands.XAPreLaunchApp Noun
        /// </summary>
        public const string PreLaunchApp = Prefix + PreLaunchAppNoun;
    }
}
