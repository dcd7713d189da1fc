namespace Obrotro.XenApp.Commands {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal partial class LocalizedStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        protected LocalizedStrings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.XenApp.Commands.LocalizedStrings", typeof(LocalizedStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Format(string format, params object[] args) {
            return string.Format(Culture, format, args);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Applying XenApp applications from template...
        /// </summary>
        internal static string ApplyingTemplateApp {
            get {
                return Raw.ApplyingTemplateApp;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot process &apos;&apos;{0}&apos;&apos; built-in load evaluator..
        /// </summary>
        internal static string CannotProcessBuiltInLoadEvaluator(string loadEvaluatorName) {
            return Format(Raw.CannotProcessBuiltInLoadEvaluator, loadEvaluatorName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot write &apos;&apos;{0}&apos;&apos; built-in load evaluator. It will be skipped..
        /// </summary>
        internal static string CannotWriteBuiltInLoadEvaluator(string loadEvaluatorName) {
            return Format(Raw.CannotWriteBuiltInLoadEvaluator, loadEvaluatorName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Configuration Log.
        /// </summary>
        internal static string ConfigurationLog {
            get {
                return Raw.ConfigurationLog;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exporting application...
        /// </summary>
        internal static string DebugExportingApp {
            get {
                return Raw.DebugExportingApp;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exporting application accounts...
        /// </summary>
        internal static string DebugExportingAppAccounts {
            get {
                return Raw.DebugExportingAppAccounts;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Exporting application servers...
        /// </summary>
        internal static string DebugExportingAppServers {
            get {
                return Raw.DebugExportingAppServers;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reading application accounts...
        /// </summary>
        internal static string DebugReadingAppAccounts {
            get {
                return Raw.DebugReadingAppAccounts;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reading application servers...
        /// </summary>
        internal static string DebugReadingAppServers {
            get {
                return Raw.DebugReadingAppServers;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reading application settings...
        /// </summary>
        internal static string DebugReadingAppSettings {
            get {
                return Raw.DebugReadingAppSettings;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The administrator has added a new session.\nIn order to keep the environment healthy, the administrator may need to terminate this session..
        /// </summary>
        internal static string DefaultSendMessageTitle {
            get {
                return Raw.DefaultSendMessageTitle;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Either -DisplayName or -BrowserName parameter must be specified..
        /// </summary>
        internal static string DisplayNameOrBrowserNameMustBeSpecified {
            get {
                return Raw.DisplayNameOrBrowserNameMustBeSpecified;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must enter a version in the form &lt;major&gt;.&lt;minor&gt; for the installed edition.\n    If you have just version numbers you must use the XenApp 5 prefix e.g. 5.5.
        /// </summary>
        internal static string EditionMustBeEntered {
            get {
                return Raw.EditionMustBeEntered;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Server parameter is null or empty..
        /// </summary>
        internal static string ErrorBlankRemoteServer {
            get {
                return Raw.ErrorBlankRemoteServer;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot specify both -StartAddress and -EnableListedAddress or -DenyListedAddress.
        /// </summary>
        internal static string ErrorCannotSpecifyBothIPRanges {
            get {
                return Raw.ErrorCannotSpecifyBothIPRanges;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid IP range..
        /// </summary>
        internal static string ErrorInvalidIPRange {
            get {
                return Raw.ErrorInvalidIPRange;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} value must be within {1} to {2}(inclusive) range..
        /// </summary>
        internal static string ErrorInvalidRangeForRule(string paramName, int min, int max) {
            return Format(Raw.ErrorInvalidRangeForRule, paramName, min, max);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The second {0} value must be greater than or equal to the first.
        /// </summary>
        internal static string ErrorInvalidRangeOrderForRule(string paramName) {
            return Format(Raw.ErrorInvalidRangeOrderForRule, paramName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid setting to be used for setting Microsoft.Runtime.LoadManagement:AppUserLoadEvaluatorSettings..
        /// </summary>
        internal static string ErrorInvalidSettingForAppUserLoad {
            get {
                return Raw.ErrorInvalidSettingForAppUserLoad;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid settings for rule &apos;&apos;{0}&apos;&apos;..
        /// </summary>
        internal static string ErrorInvalidSettingsForRule(string loadEvaluatorRule) {
            return Format(Raw.ErrorInvalidSettingsForRule, loadEvaluatorRule);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid settings for schedule rule, only &apos;&apos;WorkingHoursLoadEvaluatorSchedule&apos;&apos; and &apos;&apos;BeforeHoursLoadEvaluatorSchedule&apos;&apos; are valid..
        /// </summary>
        internal static string ErrorInvalidSettingsForSchedule {
            get {
                return Raw.ErrorInvalidSettingsForSchedule;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LoadEvaluatorName is not unique..
        /// </summary>
        internal static string ErrorLoadEvaluatorNameIsNotUnique {
            get {
                return Raw.ErrorLoadEvaluatorNameIsNotUnique;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to {0} value must be within {1} to {2} (inclusively)..
        /// </summary>
        internal static string ErrorOutOfRange(string paramName, int min, int max) {
            return Format(Raw.ErrorOutOfRange, paramName, min, max);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parameter {0} is invalid for this parameter set.
        /// </summary>
        internal static string ErrorParameterIsInvalid(string parameterName) {
            return Format(Raw.ErrorParameterIsInvalid, parameterName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parameter {0} is mandatory for this parameter set.
        /// </summary>
        internal static string ErrorParameterIsMandatory(string parameterName) {
            return Format(Raw.ErrorParameterIsMandatory, parameterName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PolicyName is not unique..
        /// </summary>
        internal static string ErrorPolicyNameIsNotUnique {
            get {
                return Raw.ErrorPolicyNameIsNotUnique;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file name is incorrect or the file is corrupted..
        /// </summary>
        internal static string ErrorReadingImportFile {
            get {
                return Raw.ErrorReadingImportFile;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ERROR: The application configuration file &quot;{0}&quot; could not be accessed.\n         Please check the permissions on the file..
        /// </summary>
        internal static string ErrorWritingExportFile {
            get {
                return Raw.ErrorWritingExportFile;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XenApp farm.
        /// </summary>
        internal static string Farm {
            get {
                return Raw.Farm;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Importing applications...
        /// </summary>
        internal static string ImportingNewApps {
            get {
                return Raw.ImportingNewApps;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must enter Other (-a5 or -ace).
        /// </summary>
        internal static string InvalidOtherEdition {
            get {
                return Raw.InvalidOtherEdition;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Root is not valid at this point..
        /// </summary>
        internal static string InvalidRoot {
            get {
                return Raw.InvalidRoot;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Time range specified in the file is not in correct order..
        /// </summary>
        internal static string InvalidTimeRange {
            get {
                return Raw.InvalidTimeRange;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Path is relative (does not start with a backslash).  Please specify a path beginning with a backslash..
        /// </summary>
        internal static string PathNotRootedError {
            get {
                return Raw.PathNotRootedError;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing XenApp administrator &apos;{0}&apos;....
        /// </summary>
        internal static string ProcessingAdministratorName(string friendlyName) {
            return Format(Raw.ProcessingAdministratorName, friendlyName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing XenApp application &apos;{0}&apos;....
        /// </summary>
        internal static string ProcessingAppName(string appName) {
            return Format(Raw.ProcessingAppName, appName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing XenApp driver &apos;{0}&apos;....
        /// </summary>
        internal static string ProcessingDriver(string driverName) {
            return Format(Raw.ProcessingDriver, driverName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing HMR test &apos;{0}&apos;....
        /// </summary>
        internal static string ProcessingHmrTestName(string testName) {
            return Format(Raw.ProcessingHmrTestName, testName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing load evaluator &apos;{0}&apos;....
        /// </summary>
        internal static string ProcessingLoadEvaluatorName(string loadEvaluatorName) {
            return Format(Raw.ProcessingLoadEvaluatorName, loadEvaluatorName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processed new XenApp administrator &apos;{0}&apos;.
        /// </summary>
        internal static string ProcessingNewAdministratorName(string friendlyName) {
            return Format(Raw.ProcessingNewAdministratorName, friendlyName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing new XenApp application &apos;{0}&apos;....
        /// </summary>
        internal static string ProcessingNewAppName(string appName) {
            return Format(Raw.ProcessingNewAppName, appName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing new HMR test &apos;{0}&apos;....
        /// </summary>
        internal static string ProcessingNewHmrTest(string testName) {
            return Format(Raw.ProcessingNewHmrTest, testName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing new load evaluator &apos;{0}&apos;....
        /// </summary>
        internal static string ProcessingNewLoadEvaluatorName(string loadEvaluatorName) {
            return Format(Raw.ProcessingNewLoadEvaluatorName, loadEvaluatorName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing new XenApp policy &apos;{0}&apos;....
        /// </summary>
        internal static string ProcessingNewPolicyName(string policyName) {
            return Format(Raw.ProcessingNewPolicyName, policyName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing XenApp policy &apos;{0}&apos;....
        /// </summary>
        internal static string ProcessingPolicyName(string policyName) {
            return Format(Raw.ProcessingPolicyName, policyName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing printer &quot;{0}&quot;..
        /// </summary>
        internal static string ProcessingPrinter(string printerName) {
            return Format(Raw.ProcessingPrinter, printerName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing printer path &quot;{0}&quot;..
        /// </summary>
        internal static string ProcessingPrinterPath(string printerPath) {
            return Format(Raw.ProcessingPrinterPath, printerPath);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing XenApp driver &apos;{0}&apos; of {1}....
        /// </summary>
        internal static string ProcessingServerDriver(string driverName, string serverName) {
            return Format(Raw.ProcessingServerDriver, driverName, serverName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing XenApp server &apos;{0}&apos;....
        /// </summary>
        internal static string ProcessingServerName(string serverName) {
            return Format(Raw.ProcessingServerName, serverName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing session {0} on server &apos;{1}&apos; ({2})....
        /// </summary>
        internal static string ProcessingSession(int sessionId, string serverName, string sessionName) {
            return Format(Raw.ProcessingSession, sessionId, serverName, sessionName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing virtual IP &apos;{0}&apos;....
        /// </summary>
        internal static string ProcessingVirtualIP(string vipRange) {
            return Format(Raw.ProcessingVirtualIP, vipRange);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Processing XenApp zone &apos;{0}&apos;....
        /// </summary>
        internal static string ProcessingZoneName(string zoneName) {
            return Format(Raw.ProcessingZoneName, zoneName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Renaming to &apos;{0}&apos;.
        /// </summary>
        internal static string RenamingTo(string newName) {
            return Format(Raw.RenamingTo, newName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft.Runtime.LoadManagement:AppUserLoadEvaluatorSettings.
        /// </summary>
        internal static string RuleApplicationUserLoad {
            get {
                return Raw.RuleApplicationUserLoad;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Obrotro.IcaMetaframe.LoadManagement:ContextSwitchesEvaluatorName.
        /// </summary>
        internal static string RuleContextSwitches {
            get {
                return Raw.RuleContextSwitches;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft.Runtime.LoadManagement:CpuUtilizationLoadEvaluatorSettings.
        /// </summary>
        internal static string RuleCpuUtilization {
            get {
                return Raw.RuleCpuUtilization;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft.Runtime.LoadManagement:DiskDataIOLoadEvaluatorSettings.
        /// </summary>
        internal static string RuleDiskDataIO {
            get {
                return Raw.RuleDiskDataIO;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft.Runtime.LoadManagement:DiskOperationsLoadEvaluatorSettings.
        /// </summary>
        internal static string RuleDiskOperations {
            get {
                return Raw.RuleDiskOperations;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Obrotro.IcaMetaFrame.LoadManagement:IPRangeLoadEvaluator.
        /// </summary>
        internal static string RuleIPRange {
            get {
                return Raw.RuleIPRange;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Obrotro.IcaMetaframe.LoadManagement:LoadThrottlingLoadEvaluator.
        /// </summary>
        internal static string RuleLoadThrottling {
            get {
                return Raw.RuleLoadThrottling;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft.Runtime.LoadManagement:MemoryUsageLoadEvaluatorSettings.
        /// </summary>
        internal static string RuleMemoryUsage {
            get {
                return Raw.RuleMemoryUsage;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft.Runtime.LoadManagement:MemoryPageFaultsLoadEvaluatorSettings.
        /// </summary>
        internal static string RulePageFaults {
            get {
                return Raw.RulePageFaults;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft.Runtime.LoadManagement:MemoryPageSwapsLoadEvaluatorSettings.
        /// </summary>
        internal static string RulePageSwaps {
            get {
                return Raw.RulePageSwaps;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Obrotro.IcaMetaFrame.LoadManagement:ScheduleLoadEvaluator.
        /// </summary>
        internal static string RuleScheduling {
            get {
                return Raw.RuleScheduling;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Microsoft.Runtime.LoadManagement:ServerUserLoadEvaluatorSettings.
        /// </summary>
        internal static string RuleServerUserLoad {
            get {
                return Raw.RuleServerUserLoad;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must specify at least one valid server name..
        /// </summary>
        internal static string ServerNameMustBeSpecified {
            get {
                return Raw.ServerNameMustBeSpecified;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sending message to session {0} on server &apos;{1}&apos; ({2})....
        /// </summary>
        internal static string ShouldProcessSession(int sessionId, string serverName, string sessionName) {
            return Format(Raw.ShouldProcessSession, sessionId, serverName, sessionName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parameters TargetZoneObject or -TargetZoneName and, or -ElectionPreference must be specified..
        /// </summary>
        internal static string TargetZoneOrElectionPreferenceMustBeSpecified {
            get {
                return Raw.TargetZoneOrElectionPreferenceMustBeSpecified;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        internal static string Unknown {
            get {
                return Raw.Unknown;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to HmrTest name is not unique..
        /// </summary>
        internal static string ErrorHmrTestNameIsNotUnique {
            get {
                return Raw.ErrorHmrTestNameIsNotUnique;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You cannot specify an item in both the allowed and denied lists..
        /// </summary>
        internal static string ErrorItemInBothAllowedAndDenied {
            get {
                return Raw.ErrorItemInBothAllowedAndDenied;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must specify a display folder to which to add this application..
        /// </summary>
        internal static string ErrorFolderPathNotSpecified {
            get {
                return Raw.ErrorFolderPathNotSpecified;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must specify the administration privileges associated with this display folder..
        /// </summary>
        internal static string ErrorFolderPrivilegesNotSpecified {
            get {
                return Raw.ErrorFolderPrivilegesNotSpecified;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must specify the administration privileges for this console account..
        /// </summary>
        internal static string ErrorPrivilegesNotSpecified {
            get {
                return Raw.ErrorPrivilegesNotSpecified;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Could not complete the operation (%s) because the specified app was not of the correct type..
        /// </summary>
        internal static string ErrorOperationNotSupportedByAppType {
            get {
                return Raw.ErrorOperationNotSupportedByAppType;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cmdlet cannot be run locally.
        /// </summary>
        internal static string CmdletsMustRunAtServer {
            get {
                return Raw.CmdletsMustRunAtServer;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Parameter set &apos;&apos;{0}&apos;&apos;.
        /// </summary>
        internal static string DebugParameterSet(string parameterSetName) {
            return Format(Raw.DebugParameterSet, parameterSetName);
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Independent Management Architecture (IMA) service must be running.
        /// </summary>
        internal static string ImaServiceMustBeRunning {
            get {
                return Raw.ImaServiceMustBeRunning;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to -WindowType must be either INACTIVE, ACTIVE, or BOTH..
        /// </summary>
        internal static string ErrorInvalidWindowType {
            get {
                return Raw.ErrorInvalidWindowType;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot find any bindings for the server..
        /// </summary>
        internal static string CannotFindServerBinding {
            get {
                return Raw.CannotFindServerBinding;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Raw Strings.
        /// </summary>
        internal partial class Raw {
            private Raw() {
            }
            
            internal static string ApplyingTemplateApp {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ApplyingTemplateApp", LocalizedStrings.Culture);
                }
            }
            
            internal static string CannotProcessBuiltInLoadEvaluator {
                get {
                    return LocalizedStrings.ResourceManager.GetString("CannotProcessBuiltInLoadEvaluator", LocalizedStrings.Culture);
                }
            }
            
            internal static string CannotWriteBuiltInLoadEvaluator {
                get {
                    return LocalizedStrings.ResourceManager.GetString("CannotWriteBuiltInLoadEvaluator", LocalizedStrings.Culture);
                }
            }
            
            internal static string ConfigurationLog {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ConfigurationLog", LocalizedStrings.Culture);
                }
            }
            
            internal static string DebugExportingApp {
                get {
                    return LocalizedStrings.ResourceManager.GetString("DebugExportingApp", LocalizedStrings.Culture);
                }
            }
            
            internal static string DebugExportingAppAccounts {
                get {
                    return LocalizedStrings.ResourceManager.GetString("DebugExportingAppAccounts", LocalizedStrings.Culture);
                }
            }
            
            internal static string DebugExportingAppServers {
                get {
                    return LocalizedStrings.ResourceManager.GetString("DebugExportingAppServers", LocalizedStrings.Culture);
                }
            }
            
            internal static string DebugReadingAppAccounts {
                get {
                    return LocalizedStrings.ResourceManager.GetString("DebugReadingAppAccounts", LocalizedStrings.Culture);
                }
            }
            
            internal static string DebugReadingAppServers {
                get {
                    return LocalizedStrings.ResourceManager.GetString("DebugReadingAppServers", LocalizedStrings.Culture);
                }
            }
            
            internal static string DebugReadingAppSettings {
                get {
                    return LocalizedStrings.ResourceManager.GetString("DebugReadingAppSettings", LocalizedStrings.Culture);
                }
            }
            
            internal static string DefaultSendMessageTitle {
                get {
                    return LocalizedStrings.ResourceManager.GetString("DefaultSendMessageTitle", LocalizedStrings.Culture);
                }
            }
            
            internal static string DisplayNameOrBrowserNameMustBeSpecified {
                get {
                    return LocalizedStrings.ResourceManager.GetString("DisplayNameOrBrowserNameMustBeSpecified", LocalizedStrings.Culture);
                }
            }
            
            internal static string EditionMustBeEntered {
                get {
                    return LocalizedStrings.ResourceManager.GetString("EditionMustBeEntered", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorBlankRemoteServer {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorBlankRemoteServer", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorCannotSpecifyBothIPRanges {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorCannotSpecifyBothIPRanges", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorInvalidIPRange {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidIPRange", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorInvalidRangeForRule {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidRangeForRule", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorInvalidRangeOrderForRule {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidRangeOrderForRule", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorInvalidSettingForAppUserLoad {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidSettingForAppUserLoad", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorInvalidSettingsForRule {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidSettingsForRule", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorInvalidSettingsForSchedule {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidSettingsForSchedule", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorLoadEvaluatorNameIsNotUnique {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorLoadEvaluatorNameIsNotUnique", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorOutOfRange {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorOutOfRange", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorParameterIsInvalid {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorParameterIsInvalid", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorParameterIsMandatory {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorParameterIsMandatory", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorPolicyNameIsNotUnique {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorPolicyNameIsNotUnique", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorReadingImportFile {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorReadingImportFile", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorWritingExportFile {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorWritingExportFile", LocalizedStrings.Culture);
                }
            }
            
            internal static string Farm {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Farm", LocalizedStrings.Culture);
                }
            }
            
            internal static string ImportingNewApps {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ImportingNewApps", LocalizedStrings.Culture);
                }
            }
            
            internal static string InvalidOtherEdition {
                get {
                    return LocalizedStrings.ResourceManager.GetString("InvalidOtherEdition", LocalizedStrings.Culture);
                }
            }
            
            internal static string InvalidRoot {
                get {
                    return LocalizedStrings.ResourceManager.GetString("InvalidRoot", LocalizedStrings.Culture);
                }
            }
            
            internal static string InvalidTimeRange {
                get {
                    return LocalizedStrings.ResourceManager.GetString("InvalidTimeRange", LocalizedStrings.Culture);
                }
            }
            
            internal static string PathNotRootedError {
                get {
                    return LocalizedStrings.ResourceManager.GetString("PathNotRootedError", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingAdministratorName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingAdministratorName", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingAppName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingAppName", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingDriver {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingDriver", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingHmrTestName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingHmrTestName", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingLoadEvaluatorName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingLoadEvaluatorName", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingNewAdministratorName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingNewAdministratorName", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingNewAppName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingNewAppName", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingNewHmrTest {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingNewHmrTest", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingNewLoadEvaluatorName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingNewLoadEvaluatorName", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingNewPolicyName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingNewPolicyName", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingPolicyName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingPolicyName", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingPrinter {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingPrinter", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingPrinterPath {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingPrinterPath", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingServerDriver {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingServerDriver", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingServerName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingServerName", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingSession {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingSession", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingVirtualIP {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingVirtualIP", LocalizedStrings.Culture);
                }
            }
            
            internal static string ProcessingZoneName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingZoneName", LocalizedStrings.Culture);
                }
            }
            
            internal static string RenamingTo {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RenamingTo", LocalizedStrings.Culture);
                }
            }
            
            internal static string RuleApplicationUserLoad {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleApplicationUserLoad", LocalizedStrings.Culture);
                }
            }
            
            internal static string RuleContextSwitches {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleContextSwitches", LocalizedStrings.Culture);
                }
            }
            
            internal static string RuleCpuUtilization {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleCpuUtilization", LocalizedStrings.Culture);
                }
            }
            
            internal static string RuleDiskDataIO {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleDiskDataIO", LocalizedStrings.Culture);
                }
            }
            
            internal static string RuleDiskOperations {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleDiskOperations", LocalizedStrings.Culture);
                }
            }
            
            internal static string RuleIPRange {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleIPRange", LocalizedStrings.Culture);
                }
            }
            
            internal static string RuleLoadThrottling {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleLoadThrottling", LocalizedStrings.Culture);
                }
            }
            
            internal static string RuleMemoryUsage {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleMemoryUsage", LocalizedStrings.Culture);
                }
            }
            
            internal static string RulePageFaults {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RulePageFaults", LocalizedStrings.Culture);
                }
            }
            
            internal static string RulePageSwaps {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RulePageSwaps", LocalizedStrings.Culture);
                }
            }
            
            internal static string RuleScheduling {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleScheduling", LocalizedStrings.Culture);
                }
            }
            
            internal static string RuleServerUserLoad {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleServerUserLoad", LocalizedStrings.Culture);
                }
            }
            
            internal static string ServerNameMustBeSpecified {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ServerNameMustBeSpecified", LocalizedStrings.Culture);
                }
            }
            
            internal static string ShouldProcessSession {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ShouldProcessSession", LocalizedStrings.Culture);
                }
            }
            
            internal static string TargetZoneOrElectionPreferenceMustBeSpecified {
                get {
                    return LocalizedStrings.ResourceManager.GetString("TargetZoneOrElectionPreferenceMustBeSpecified", LocalizedStrings.Culture);
                }
            }
            
            internal static string Unknown {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Unknown", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorHmrTestNameIsNotUnique {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorHmrTestNameIsNotUnique", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorItemInBothAllowedAndDenied {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorItemInBothAllowedAndDenied", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorFolderPathNotSpecified {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorFolderPathNotSpecified", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorFolderPrivilegesNotSpecified {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorFolderPrivilegesNotSpecified", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorPrivilegesNotSpecified {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorPrivilegesNotSpecified", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorOperationNotSupportedByAppType {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorOperationNotSupportedByAppType", LocalizedStrings.Culture);
                }
            }
            
            internal static string CmdletsMustRunAtServer {
                get {
                    return LocalizedStrings.ResourceManager.GetString("CmdletsMustRunAtServer", LocalizedStrings.Culture);
                }
            }
            
            internal static string DebugParameterSet {
                get {
                    return LocalizedStrings.ResourceManager.GetString("DebugParameterSet", LocalizedStrings.Culture);
                }
            }
            
            internal static string ImaServiceMustBeRunning {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ImaServiceMustBeRunning", LocalizedStrings.Culture);
                }
            }
            
            internal static string ErrorInvalidWindowType {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidWindowType", LocalizedStrings.Culture);
                }
            }
            
            internal static string CannotFindServerBinding {
                get {
                    return LocalizedStrings.ResourceManager.GetString("CannotFindServerBinding", LocalizedStrings.Culture);
                }
            }
        }
    }
}
