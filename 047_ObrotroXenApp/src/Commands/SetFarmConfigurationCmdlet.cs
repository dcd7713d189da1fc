/*
 * Implements a PowerShell command that changes farm-wide settings. Every parameter except the two
 * credentials, the loopback server names and PassThru stores its value in one XAFarmConfiguration
 * template held by the cmdlet, and reads it back from there. When a record is processed, the farm
 * is fetched only for its name, which is shown in the ShouldProcess prompt. The template, the
 * loopback names and any credentials are then packed into FarmConfigurationTaskParams and sent
 * through IFarmTasks.SetFarmConfiguration. Errors from that call go to CheckImaError, and only
 * after that does PassThru write the configuration obtained through GetFarmConfigurationCmdlet.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Management.Automation;
using Obrotro.Commands.HelpGenerator.Attributes;
using Obrotro.XenApp.Core;  
using Obrotro.XenApp.Service;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// SupportsShouldProcess gives the command the common -WhatIf and -Confirm parameters, and the
    /// ShouldProcess call in ProcessRecordInternal is what makes them take effect.
    /// </summary>
    [Cmdlet(VerbsCommon.Set, "XAFarmConfiguration", SupportsShouldProcess = true)]
    [Example(@"C:\PS>{0} -AcrEnabled $true", 1)]
    [RelatedLink(typeof(GetFarmCmdlet))]
    [RelatedLink(typeof(GetFarmConfigurationCmdlet))]
    public class SetFarmConfigurationCmdlet : ObrotroCmdletBase
    {
        /// <summary>
        /// Holds the value of every forwarded parameter; those properties have no backing fields of
        /// their own, so this object is the only place their values live. It is created with the
        /// cmdlet and nothing in this class replaces or clears it, so it keeps whatever was set on
        /// it for as long as the cmdlet object exists. It goes to the service as a whole through
        /// FarmConfigurationTaskParams.FarmTemplate.
        /// </summary>
        private XAFarmConfiguration TemplateFarm = new XAFarmConfiguration();

        /// <summary>
        /// Parameters are nullable so that one PowerShell never binds keeps whatever the new
        /// template holds, rather than being forced to a type default such as false or 0. With
        /// ValueFromPipelineByPropertyName, an input object with a property of this same name can
        /// supply the value.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public ConnectionAccessControls? ConnectionAccessControls
        {
            // The getter reads the template, so reading the parameter shows the value that will be
            // sent to the service.
            get { return TemplateFarm.ConnectionAccessControls; }

            // The setter runs only when PowerShell binds the parameter, so an omitted parameter
            // never touches the template.
            set { TemplateFarm.ConnectionAccessControls = value; }
        }

        /// <summary>
        /// PowerShell checks the range before the setter runs, so -1 and 8192 (0x2000) are
        /// accepted. A value of 8193 fails binding and leaves the template unchanged.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(-1, 0x00002000)]
        public int? ConnectionLimitsMaximumPerUser
        {
            get { return TemplateFarm.ConnectionLimitsMaximumPerUser; }

            set { TemplateFarm.ConnectionLimitsMaximumPerUser = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ConnectionLimitsEnforceAdministrators
        {
            get { return TemplateFarm.ConnectionLimitsEnforceAdministrators; }

            set { TemplateFarm.ConnectionLimitsEnforceAdministrators = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ConnectionLimitsLogOverLimits
        {
            get { return TemplateFarm.ConnectionLimitsLogOverLimits; }

            set { TemplateFarm.ConnectionLimitsLogOverLimits = value; }
        }

        /// <summary>
        /// HmrEnabled and HmrMaximumServerPercent are forwarded independently, and this class does
        /// not check one against the other, so either can be set alone.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? HmrEnabled
        {
            get { return TemplateFarm.HmrEnabled; }

            set { TemplateFarm.HmrEnabled = value; }
        }

        /// <summary>
        /// Values run from 1 to 100 inclusive; 0 fails binding, so this parameter cannot put 0 into
        /// the template.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(1, 100)]
        public int? HmrMaximumServerPercent
        {
            get { return TemplateFarm.HmrMaximumServerPercent; }

            set { TemplateFarm.HmrMaximumServerPercent = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ConfigLogEnabled
        {
            get { return TemplateFarm.ConfigLogEnabled; }

            set { TemplateFarm.ConfigLogEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ConfigLogChangesWhileDisconnectedAllowed
        {
            get { return TemplateFarm.ConfigLogChangesWhileDisconnectedAllowed; }

            set { TemplateFarm.ConfigLogChangesWhileDisconnectedAllowed = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ConfigLogCredentialsOnClearLogRequired
        {
            get { return TemplateFarm.ConfigLogCredentialsOnClearLogRequired; }

            set { TemplateFarm.ConfigLogCredentialsOnClearLogRequired = value; }
        }

        /// <summary>
        /// Enum-typed parameters accept the enum's names as strings, which PowerShell converts; an
        /// unknown name fails binding before the setter runs.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public DatabaseType? ConfigLogDatabaseType
        {
            get { return TemplateFarm.ConfigLogDatabaseType; }
            set { TemplateFarm.ConfigLogDatabaseType = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public AuthenticationMode? ConfigLogDatabaseAuthenticationMode
        {
            get { return TemplateFarm.ConfigLogDatabaseAuthenticationMode; }
            set { TemplateFarm.ConfigLogDatabaseAuthenticationMode = value; }
        }

        /// <summary>
        /// Not forwarded to the template: the credential is kept on the cmdlet and split into user
        /// name and password only when ProcessRecordInternal builds the task parameters.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public PSCredential ConfigLogDatabaseUser { get; set; }

        /// <summary>
        /// The parameter name differs from the template property it writes,
        /// ConfigLogDatabaseConnectionString. Pipeline binding by property name therefore matches
        /// an input property called DatabaseConnectionString, not the template's name.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string DatabaseConnectionString
        {
            get { return TemplateFarm.ConfigLogDatabaseConnectionString; }

            set { TemplateFarm.ConfigLogDatabaseConnectionString = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? MemoryOptimizationEnabled
        {
            get { return TemplateFarm.MemoryOptimizationEnabled; }

            set { TemplateFarm.MemoryOptimizationEnabled = value; }
        }

        /// <summary>
        /// The schedule parts are separate parameters, each forwarded on its own. Nothing here
        /// requires the day-of-week or day-of-month value to match the chosen schedule type.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public OptimizationScheduleType? MemoryOptimizationScheduleType
        {
            get { return TemplateFarm.MemoryOptimizationScheduleType; }
            set { TemplateFarm.MemoryOptimizationScheduleType = value; }
        }

        /// <summary>
        /// Uses System.DayOfWeek, so the accepted names are Sunday through Saturday.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public DayOfWeek? MemoryOptimizationScheduleDayOfWeek
        {
            get { return TemplateFarm.MemoryOptimizationScheduleDayOfWeek; }
            set { TemplateFarm.MemoryOptimizationScheduleDayOfWeek = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public int? MemoryOptimizationScheduleDayOfMonth
        {
            get { return TemplateFarm.MemoryOptimizationScheduleDayOfMonth; }
            set { TemplateFarm.MemoryOptimizationScheduleDayOfMonth = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string MemoryOptimizationScheduleTime
        {
            get { return TemplateFarm.MemoryOptimizationScheduleTime; }

            set { TemplateFarm.MemoryOptimizationScheduleTime = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? MemoryOptimizationLocalSystemAccountUsed
        {
            get { return TemplateFarm.MemoryOptimizationLocalSystemAccountUsed; }

            set { TemplateFarm.MemoryOptimizationLocalSystemAccountUsed = value; }
        }

        /// <summary>
        /// Kept outside the template like ConfigLogDatabaseUser. It is converted with
        /// DataConverter.ToObrotroCredential only when non-null, in ProcessRecordInternal.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public PSCredential MemoryOptimizationUser { get; set; }

        /// <summary>
        /// PowerShell wraps a single string given for an array parameter into a one-element array,
        /// so one excluded application can be passed without array syntax.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] MemoryOptimizationExcludedApplications
        {
            get { return TemplateFarm.MemoryOptimizationExcludedApplications; }

            set { TemplateFarm.MemoryOptimizationExcludedApplications = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public CpuManagementLevel? CpuManagementLevel
        {
            get { return TemplateFarm.CpuManagementLevel; }
            set { TemplateFarm.CpuManagementLevel = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? RespondDataCollectors
        {
            get { return TemplateFarm.RespondDataCollectors; }

            set { TemplateFarm.RespondDataCollectors = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? RespondRasServers
        {
            get { return TemplateFarm.RespondRasServers; }

            set { TemplateFarm.RespondRasServers = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ClientLocalTimeEnabled
        {
            get { return TemplateFarm.ClientLocalTimeEnabled; }

            set { TemplateFarm.ClientLocalTimeEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ClientLocalTimeEstimationEnabled
        {
            get { return TemplateFarm.ClientLocalTimeEstimationEnabled; }

            set { TemplateFarm.ClientLocalTimeEstimationEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? DnsAddressResolution
        {
            get { return TemplateFarm.DnsAddressResolution; }

            set { TemplateFarm.DnsAddressResolution = value; }
        }

        /// <summary>
        /// ValidateLength(0, 255) allows an empty string, so '' can be set, while a 256-character
        /// name fails binding.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateLength(0, 255)]
        public string NdsPreferredTree
        {
            get { return TemplateFarm.NdsPreferredTree; }

            set { TemplateFarm.NdsPreferredTree = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? EnhancedIconEnabled
        {
            get { return TemplateFarm.EnhancedIconEnabled; }

            set { TemplateFarm.EnhancedIconEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ShadowPoliciesMerge
        {
            get { return TemplateFarm.ShadowPoliciesMerge; }

            set { TemplateFarm.ShadowPoliciesMerge = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? SessionReliabilityEnabled
        {
            get { return TemplateFarm.SessionReliabilityEnabled; }

            set { TemplateFarm.SessionReliabilityEnabled = value; }
        }

        /// <summary>
        /// Accepts every nonzero 16-bit port number, from 1 to 65535; 0 fails binding.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(1, 65535)]
        public int? SessionReliabilityPort
        {
            get { return TemplateFarm.SessionReliabilityPort; }

            set { TemplateFarm.SessionReliabilityPort = value; }
        }

        /// <summary>
        /// Only a lower bound applies in practice: any positive int up to Int32.MaxValue passes,
        /// and 0 or a negative value fails.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(1, Int32.MaxValue)]
        public int? SessionReliabilityTimeout
        {
            get { return TemplateFarm.SessionReliabilityTimeout; }

            set { TemplateFarm.SessionReliabilityTimeout = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? StreamingLogEvents
        {
            get { return TemplateFarm.StreamingLogEvents; }

            set { TemplateFarm.StreamingLogEvents = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? StreamingTrustClient
        {
            get { return TemplateFarm.StreamingTrustClient; }

            set { TemplateFarm.StreamingTrustClient = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? RestartSendMessage
        {
            get { return TemplateFarm.RestartSendMessage; }

            set { TemplateFarm.RestartSendMessage = value; }
        }

        /// <summary>
        /// RestartMessageWait and RestartDisabledLogOnsInterval accept 0 to 60 and
        /// RestartMessageInterval accepts 0 to 15. All three take 0, unlike KeepAliveTimeout, whose
        /// range starts at 1.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(0, 60)]
        public int? RestartMessageWait
        {
            get { return TemplateFarm.RestartMessageWait; }

            set { TemplateFarm.RestartMessageWait = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(0, 15)]
        public int? RestartMessageInterval
        {
            get { return TemplateFarm.RestartMessageInterval; }

            set { TemplateFarm.RestartMessageInterval = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? RestartCustomMessageEnabled
        {
            get { return TemplateFarm.RestartCustomMessageEnabled; }

            set { TemplateFarm.RestartCustomMessageEnabled = value; }
        }

        /// <summary>
        /// Up to 1000 characters, with the empty string allowed; a 1001-character message fails
        /// binding.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateLength(0, 1000)]
        public string RestartCustomMessage
        {
            get { return TemplateFarm.RestartCustomMessage; }

            set { TemplateFarm.RestartCustomMessage = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(0, 60)]
        public int? RestartDisabledLogOnsInterval
        {
            get { return TemplateFarm.RestartDisabledLogOnsInterval; }

            set { TemplateFarm.RestartDisabledLogOnsInterval = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? VirtualIPLoggingEnabled
        {
            get { return TemplateFarm.VirtualIPLoggingEnabled; }

            set { TemplateFarm.VirtualIPLoggingEnabled = value; }
        }

        /// <summary>
        /// Both process lists are forwarded to the template, whereas VirtualIPLoopbackServerNames
        /// travels in FarmConfigurationTaskParams instead.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] VirtualIPProcesses
        {
            get { return TemplateFarm.VirtualIPProcesses; }

            set { TemplateFarm.VirtualIPProcesses = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] VirtualIPLoopbackProcesses
        {
            get { return TemplateFarm.VirtualIPLoopbackProcesses; }

            set { TemplateFarm.VirtualIPLoopbackProcesses = value; }
        }

        /// <summary>
        /// Not part of the template: ProcessRecordInternal assigns it to
        /// FarmConfigurationTaskParams.LoopbackServerNames unconditionally, so it is passed even
        /// when null.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] VirtualIPLoopbackServerNames { get; set; }

        /// <summary>
        /// This is the parameter used in the class's help example, -AcrEnabled $true. Being a bool?
        /// rather than a switch, it takes an explicit value and can equally be set to $false.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AcrEnabled
        {
            get { return TemplateFarm.AcrEnabled; }

            set { TemplateFarm.AcrEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? AcrLogReconnections
        {
            get { return TemplateFarm.AcrLogReconnections; }

            set { TemplateFarm.AcrLogReconnections = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? DisplayDiscardQueuedImages
        {
            get { return TemplateFarm.DisplayDiscardQueuedImages; }

            set { TemplateFarm.DisplayDiscardQueuedImages = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? DisplayCacheImageForSmoothScrolling
        {
            get { return TemplateFarm.DisplayCacheImageForSmoothScrolling; }

            set { TemplateFarm.DisplayCacheImageForSmoothScrolling = value; }
        }

        /// <summary>
        /// The lower bound is 150, not 0 or 1, so 100 fails binding while both 150 and 65536 pass.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(150, 65536)]
        public int? DisplayMaximumGraphicsMemory
        {
            get { return TemplateFarm.DisplayMaximumGraphicsMemory; }

            set { TemplateFarm.DisplayMaximumGraphicsMemory = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public DegradationBias? DisplayDegradationBias
        {
            get { return TemplateFarm.DisplayDegradationBias; }
            set { TemplateFarm.DisplayDegradationBias = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? DisplayNotifyUser
        {
            get { return TemplateFarm.DisplayNotifyUser; }

            set { TemplateFarm.DisplayNotifyUser = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? KeepAliveEnabled
        {
            get { return TemplateFarm.KeepAliveEnabled; }

            set { TemplateFarm.KeepAliveEnabled = value; }
        }

        /// <summary>
        /// Accepts 1 to 3600 inclusive; 0 fails binding.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(1, 3600)]
        public int? KeepAliveTimeout
        {
            get { return TemplateFarm.KeepAliveTimeout; }

            set { TemplateFarm.KeepAliveTimeout = value; }
        }

        /// <summary>
        /// The same 0 to 255 length check as NdsPreferredTree, so an empty server name is accepted.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateLength(0, 255)]
        public string LicenseServerName
        {
            get { return TemplateFarm.LicenseServerName; }
            set { TemplateFarm.LicenseServerName = value; }
        }

        /// <summary>
        /// The upper bound is 65505, so 65506 and above fail binding, including 65535; 0 is
        /// accepted.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(0, 65505)]
        public int? LicenseServerPortNumber
        {
            get { return TemplateFarm.LicenseServerPortNumber; }

            set { TemplateFarm.LicenseServerPortNumber = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? ContentRedirectionEnabled
        {
            get { return TemplateFarm.ContentRedirectionEnabled; }

            set { TemplateFarm.ContentRedirectionEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? RemoteConsoleEnabled
        {
            get { return TemplateFarm.RemoteConsoleEnabled; }
            set { TemplateFarm.RemoteConsoleEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? SnmpEnabled
        {
            get { return TemplateFarm.SnmpEnabled; }

            set { TemplateFarm.SnmpEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? SnmpLogOnEnabled
        {
            get { return TemplateFarm.SnmpLogOnEnabled; }
            set { TemplateFarm.SnmpLogOnEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? SnmpLogOffEnabled
        {
            get { return TemplateFarm.SnmpLogOffEnabled; }

            set { TemplateFarm.SnmpLogOffEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? SnmpDisconnectEnabled
        {
            get { return TemplateFarm.SnmpDisconnectEnabled; }

            set { TemplateFarm.SnmpDisconnectEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? SnmpLimitEnabled
        {
            get { return TemplateFarm.SnmpLimitEnabled; }

            set { TemplateFarm.SnmpLimitEnabled = value; }
        }

        /// <summary>
        /// 0x0000FFFF is 65535, so values from 1 to 65535 pass.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(1, 0x0000FFFF)]
        public int? SnmpLimitPerServer
        {
            get { return TemplateFarm.SnmpLimitPerServer; }

            set { TemplateFarm.SnmpLimitPerServer = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? BrowserAccelerationEnabled
        {
            get { return TemplateFarm.BrowserAccelerationEnabled; }

            set { TemplateFarm.BrowserAccelerationEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? BrowserAccelerationCompressionEnabled
        {
            get { return TemplateFarm.BrowserAccelerationCompressionEnabled; }

            set { TemplateFarm.BrowserAccelerationCompressionEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public CompressionLevel? BrowserAccelerationCompressionLevel
        {
            get { return TemplateFarm.BrowserAccelerationCompressionLevel; }
            set { TemplateFarm.BrowserAccelerationCompressionLevel = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? BrowserAccelerationVariableImageCompression
        {
            get { return TemplateFarm.BrowserAccelerationVariableImageCompression; }

            set { TemplateFarm.BrowserAccelerationVariableImageCompression = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? FlashAccelerationEnabled
        {
            get { return TemplateFarm.FlashAccelerationEnabled; }
            set { TemplateFarm.FlashAccelerationEnabled = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public FlashAccelerationOption? FlashAccelerationOption
        {
            get { return TemplateFarm.FlashAccelerationOption; }
            set { TemplateFarm.FlashAccelerationOption = value; }
        }

        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? MultimediaAccelerationEnabled
        {
            get { return TemplateFarm.MultimediaAccelerationEnabled; }

            set { TemplateFarm.MultimediaAccelerationEnabled = value; }
        }

        /// <summary>
        /// The default-buffer flag and the custom buffer size are forwarded independently, so a
        /// custom size is stored even when the default-buffer flag is also set.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public bool? MultimediaAccelerationDefaultBuffer
        {
            get { return TemplateFarm.MultimediaAccelerationDefaultBuffer; }

            set { TemplateFarm.MultimediaAccelerationDefaultBuffer = value; }
        }

        /// <summary>
        /// Accepts 1 to 10 inclusive.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        [ValidateRange(1, 10)]
        public int? MultimediaAccelerationCustomBuffer
        {
            get { return TemplateFarm.MultimediaAccelerationCustomBuffer; }

            set { TemplateFarm.MultimediaAccelerationCustomBuffer = value; }
        }

        /// <summary>
        /// Stored on the template as account objects, not strings. The setter converts the input
        /// with DataConverter.GetXAAccountsFromInputStrings, and the getter converts back with
        /// GetInputStringsFromXAAccounts. Reading the parameter therefore returns the conversion's
        /// output rather than the exact array given.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public string[] OfflineAccounts
        {
            get { return DataConverter.GetInputStringsFromXAAccounts(TemplateFarm.OfflineAccounts); }

            set { TemplateFarm.OfflineAccounts = DataConverter.GetXAAccountsFromInputStrings(value); }
        }

        /// <summary>
        /// Carries no range attribute, so any int a caller binds reaches the template as given.
        /// </summary>
        [Parameter(ValueFromPipelineByPropertyName = true)]
        public int? OfflineLicensePeriod
        {
            get { return TemplateFarm.OfflineLicensePeriod; }

            set { TemplateFarm.OfflineLicensePeriod = value; }
        }

        /// <summary>
        /// Kept on the cmdlet rather than the template; it only decides whether
        /// ProcessRecordInternal writes output once CheckImaError has returned.
        /// </summary>
        [Parameter]
        public SwitchParameter PassThru { get; set; }

        /// <summary>
        /// Write values from parameters into the template configuration and write it back to the farm.
        /// </summary>
        protected override void ProcessRecordInternal()
        {
            // The same service instance is used for the name lookup, the write and the PassThru
            // read.
            IFarmTasks tasksService = GetService<IFarmTasks>();
            // The farm is read before ShouldProcess, so this call runs even under -WhatIf. Only
            // Farm.FarmName is used, as the target text of the prompt.
            GetFarmResults getFarmResults = tasksService.GetFarm(new GetFarmParams());

            // Under -WhatIf, or when -Confirm is declined, ShouldProcess returns false. The method
            // then returns before any task parameters are built, so nothing is sent and PassThru
            // writes nothing.
            if (!ShouldProcess(getFarmResults.Farm.FarmName))
                return;
            
            FarmConfigurationTaskParams taskParams = new FarmConfigurationTaskParams();
            // The whole template is sent, including properties no parameter set, which stay at
            // whatever value the new XAFarmConfiguration gave them.
            taskParams.FarmTemplate = TemplateFarm;
            taskParams.LoopbackServerNames = VirtualIPLoopbackServerNames;

            // The credential field is set only when MemoryOptimizationUser was supplied; otherwise
            // it keeps the value FarmConfigurationTaskParams starts with.
            if (MemoryOptimizationUser != null)
            {
                taskParams.MemoryOptimizationCredential = DataConverter.ToObrotroCredential(MemoryOptimizationUser);
            }

            if (ConfigLogDatabaseUser != null)
            {
                // This PSCredential is taken apart here rather than converted like
                // MemoryOptimizationUser. The user name is passed as given and the password as the
                // credential's SecureString.
                taskParams.ConfigLogUser = ConfigLogDatabaseUser.UserName;
                taskParams.ConfigLogPassword = ConfigLogDatabaseUser.Password;
            }

            // One write is made per processed record, carrying everything accumulated in the
            // template.
            TaskResults results = tasksService.SetFarmConfiguration(taskParams);
            // Errors reported in results.ErrorItems go to CheckImaError before any PassThru
            // output, so output is written only after that check has returned.
            CheckImaError(results.ErrorItems);

            if (PassThru)
            {
                // The output comes from GetFarmConfigurationCmdlet.GetFarmConfiguration, given the
                // same service and this cmdlet, not from TemplateFarm. What PassThru emits is
                // therefore that helper's result after the write, not the values just sent.
                WriteObject(GetFarmConfigurationCmdlet.GetFarmConfiguration(tasksService, this));
            }
        }
    }
}
