namespace Obrotro.XenApp.Commands {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3372.12367")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class LocalizedStrings {
        
        private static global::System.Resources.ResourceManager _resourceManager;
        
        private static global::System.Globalization.CultureInfo _culture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private LocalizedStrings() {
        }
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(_resourceManager, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Obrotro.XenApp.Commands.LocalizedStrings", typeof(LocalizedStrings).Assembly);
                    _resourceManager = temp;
                }
                return _resourceManager;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            set {
                _culture = value;
            }
            get { return _culture; }
        }

/// <summary>Formats the localized resource referenced with the given name and format arguments using <see cref="Culture"/></summary>
public static string Format(string format, params object[] args)
 { return string.Format(Culture, format, args); } 

        /// <summary>
        ///   Looks up a localized string similar to Applying app template '{0}'.
        /// </summary>
        public static string ApplyingTemplateApp {
            get{return Raw.ApplyingTemplateApp;}
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Cannot process built-in load evaluator &apos;{0}&apos;.
        /// </summary>
        public static string CannotProcessBuiltInLoadEvaluator(string loadEvaluatorName) {
            return Format(Raw.CannotProcessBuiltInLoadEvaluator, loadEvaluatorName);
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Cannot update built-in load evaluator &apos;{0}&apos;.
        /// </summary>
        public static string CannotWriteBuiltInLoadEvaluator(string loadEvaluatorName) {
            return Format(Raw.CannotWriteBuiltInLoadEvaluator, loadEvaluatorName);
        }

        /// <summary>
        ///   Looks up a localized string similar to Configuration Log.
        /// </summary>
        public static string ConfigurationLog {
            get{return Raw.ConfigurationLog;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Reading app file &apos;{0}&apos; for account configuration.
        /// </summary>
        public static string DebugReadingAppAccounts {
            get{return Raw.DebugReadingAppAccounts;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Reading app file &apos;{0}&apos; for server configuration.
        /// </summary>
        public static string DebugReadingAppServers {
            get{return Raw.DebugReadingAppServers;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Reading app file &apos;{0}&apos; for application settings.
        /// </summary>
        public static string DebugReadingAppSettings {
            get{return Raw.DebugReadingAppSettings;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Message from the XenApp administrator.
        /// </summary>
        public static string DefaultSendMessageTitle {
            get{return Raw.DefaultSendMessageTitle;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Either display name parameter or browser name parameter must be specified..
        /// </summary>
        public static string DisplayNameOrBrowserNameMustBeSpecified {
            get{return Raw.DisplayNameOrBrowserNameMustBeSpecified;}
        }

        /// <summary>
        ///   Looks up a localized string similar to There was a problem while processing the IP ranges.  Check  the settings for the IP Range load evaluator.
        /// </summary>
        public static string ErrorInvalidIPRange {
            get{return Raw.ErrorInvalidIPRange;}
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to The value for {0} must be between {1} and {2}.
        /// </summary>
        public static string ErrorInvalidRangeForRule(string paramName, int min, int max) {
            return Format(Raw.ErrorInvalidRangeForRule, paramName, min, max);
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to {0} parameter ranges must be in ascending order..
        /// </summary>
        public static string ErrorInvalidRangeOrderForRule(string paramName) {
            return Format(Raw.ErrorInvalidRangeOrderForRule, paramName);
        }

        /// <summary>
        ///   Looks up a localized string similar to Must specify at least one IP range or Adjustment parameters for the AppUserLoad rule..
        /// </summary>
        public static string ErrorInvalidSettingForAppUserLoad {
            get{return Raw.ErrorInvalidSettingForAppUserLoad;}
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to There was a problem while processing the settings for rule  &apos;{0}&apos;.  Check the settings for the rule..
        /// </summary>
        public static string ErrorInvalidSettingsForRule(string loadEvaluatorRule) {
            return Format(Raw.ErrorInvalidSettingsForRule, loadEvaluatorRule);
        }

        /// <summary>
        ///   Looks up a localized string similar to Load evaluator name is not unique.
        /// </summary>
        public static string ErrorLoadEvaluatorNameIsNotUnique {
            get{return Raw.ErrorLoadEvaluatorNameIsNotUnique;}
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to The value for this rule must be between {0} and {1}. The value you specified was outside the range {0} to {1}..
        /// </summary>
        public static string ErrorOutOfRange(string paramName, int min, int max) {
            return Format(Raw.ErrorOutOfRange, min, max);
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Parameter &apos;{0}&apos; is invalid.
        /// </summary>
        public static string ErrorParameterIsInvalid(string parameterName) {
            return Format(Raw.ErrorParameterIsInvalid, parameterName);
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Parameter &apos;{0}&apos; is mandatory.
        /// </summary>
        public static string ErrorParameterIsMandatory(string parameterName) {
            return Format(Raw.ErrorParameterIsMandatory, parameterName);
        }

        /// <summary>
        ///   Looks up a localized string similar to Policy name is not unique.
        /// </summary>
        public static string ErrorPolicyNameIsNotUnique {
            get{return Raw.ErrorPolicyNameIsNotUnique;}
        }

        /// <summary>
        ///   Looks up a localized string similar to There was an error while reading your import file.
        /// </summary>
        public static string ErrorReadingImportFile {
            get{return Raw.ErrorReadingImportFile;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Farm.
        /// </summary>
        public static string Farm {
            get{return Raw.Farm;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Importing new apps.
        /// </summary>
        public static string ImportingNewApps {
            get{return Raw.ImportingNewApps;}
        }

        /// <summary>
        ///   Looks up a localized string similar to The time range you&apos;ve specified is invalid. Check Get-Help &lt;commandlet&gt; for more information..
        /// </summary>
        public static string InvalidTimeRange {
            get{return Raw.InvalidTimeRange;}
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Processing administrator &apos;{0}&apos;.
        /// </summary>
        public static string ProcessingAdministratorName(string friendlyName) {
            return Format(Raw.ProcessingAdministratorName, friendlyName);
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Processing app &apos;{0}&apos;.
        /// </summary>
        public static string ProcessingAppName(string appName) {
            return Format(Raw.ProcessingAppName, appName);
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Processing driver &apos;{0}&apos;.
        /// </summary>
        public static string ProcessingDriver(string driverName) {
            return Format(Raw.ProcessingDriver, driverName);
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Processing load evaluator &apos;{0}&apos;.
        /// </summary>
        public static string ProcessingLoadEvaluatorName(string loadEvaluatorName) {
            return Format(Raw.ProcessingLoadEvaluatorName, loadEvaluatorName);
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Processing policy &apos;{0}&apos;.
        /// </summary>
        public static string ProcessingPolicyName(string policyName) {
            return Format(Raw.ProcessingPolicyName, policyName);
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Processing driver &apos;{0}&apos; on server &apos;{1}&apos;.
        /// </summary>
        public static string ProcessingServerDriver(string driverName, string serverName) {
            return Format(Raw.ProcessingServerDriver, driverName, serverName);
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Processing server &apos;{0}&apos;.
        /// </summary>
        public static string ProcessingServerName(string serverName) {
            return Format(Raw.ProcessingServerName, serverName);
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Processing sessions {0}/{1}:{2}.
        /// </summary>
        public static string ProcessingSession(int sessionId, string serverName, string sessionName) {
            return Format(Raw.ProcessingSession, sessionId, serverName, sessionName);
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Processing zone &apos;{0}&apos;.
        /// </summary>
        public static string ProcessingZoneName(string zoneName) {
            return Format(Raw.ProcessingZoneName, zoneName);
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Renaming to {0}.
        /// </summary>
        public static string RenamingTo(string newName) {
            return Format(Raw.RenamingTo, newName);
        }

        /// <summary>
        ///   Looks up a localized string similar to Application User Load.
        /// </summary>
        public static string RuleApplicationUserLoad {
            get{return Raw.RuleApplicationUserLoad;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Context Switches.
        /// </summary>
        public static string RuleContextSwitches {
            get{return Raw.RuleContextSwitches;}
        }

        /// <summary>
        ///   Looks up a localized string similar to CPU Utilization.
        /// </summary>
        public static string RuleCpuUtilization {
            get{return Raw.RuleCpuUtilization;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Disk Data I/O.
        /// </summary>
        public static string RuleDiskDataIO {
            get{return Raw.RuleDiskDataIO;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Disk Operations.
        /// </summary>
        public static string RuleDiskOperations {
            get{return Raw.RuleDiskOperations;}
        }

        /// <summary>
        ///   Looks up a localized string similar to IP Range.
        /// </summary>
        public static string RuleIPRange {
            get{return Raw.RuleIPRange;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Load Throttling.
        /// </summary>
        public static string RuleLoadThrottling {
            get{return Raw.RuleLoadThrottling;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Memory Usage.
        /// </summary>
        public static string RuleMemoryUsage {
            get{return Raw.RuleMemoryUsage;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Page Faults.
        /// </summary>
        public static string RulePageFaults {
            get{return Raw.RulePageFaults;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Page Swaps.
        /// </summary>
        public static string RulePageSwaps {
            get{return Raw.RulePageSwaps;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Scheduling.
        /// </summary>
        public static string RuleScheduling {
            get{return Raw.RuleScheduling;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Server User Load.
        /// </summary>
        public static string RuleServerUserLoad {
            get{return Raw.RuleServerUserLoad;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Server name must be specified in non-ICA connections.
        /// </summary>
        public static string ServerNameMustBeSpecified {
            get{return Raw.ServerNameMustBeSpecified;}
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Should process sessions {0}/{1}:{2}.
        /// </summary>
        public static string ShouldProcessSession(int sessionId, string serverName, string sessionName) {
            return Format(Raw.ShouldProcessSession, sessionId, serverName, sessionName);
        }

        /// <summary>
        ///   Looks up a localized string similar to Either target zone or election preference parameter must be specified.
        /// </summary>
        public static string TargetZoneOrElectionPreferenceMustBeSpecified {
            get{return Raw.TargetZoneOrElectionPreferenceMustBeSpecified;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Unknown.
        /// </summary>
        public static string Unknown {
            get{return Raw.Unknown;}
        }

        /// <summary>
        ///   Looks up a localized string similar to The same item is listed in both Allowed and Denied lists.
        /// </summary>
        public static string ErrorItemInBothAllowedAndDenied {
            get{return Raw.ErrorItemInBothAllowedAndDenied;}
        }

        /// <summary>
        ///   Looks up a localized string similar to The folder path must be specified when the type of access control is set to Folder.
        /// </summary>
        public static string ErrorFolderPathNotSpecified {
            get{return Raw.ErrorFolderPathNotSpecified;}
        }

        /// <summary>
        ///   Looks up a localized string similar to The folder privileges must be specified when the type of access control is set to Folder.
        /// </summary>
        public static string ErrorFolderPrivilegesNotSpecified {
            get{return Raw.ErrorFolderPrivilegesNotSpecified;}
        }

        /// <summary>
        ///   Looks up a localized string similar to The access privileges must be specified when the type of access control is set to Administrator.
        /// </summary>
        public static string ErrorPrivilegesNotSpecified {
            get{return Raw.ErrorPrivilegesNotSpecified;}
        }

        /// <summary>
        ///   Looks up a localized string similar to The cmdlets must be executed at a XenApp server..
        /// </summary>
        public static string CmdletsMustRunAtServer {
            get{return Raw.CmdletsMustRunAtServer;}
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Executing &quot;{0}&quot;, Parameter Set: {1}.
        /// </summary>
        public static string DebugParameterSet(string commandName, string parameterSetName) {
            return Format(Raw.DebugParameterSet, commandName, parameterSetName);
        }

        /// <summary>
        ///   Looks up a localized string similar to The cmdlets require the ImaSrv.exe running..
        /// </summary>
        public static string ImaServiceMustBeRunning {
            get{return Raw.ImaServiceMustBeRunning;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Window-type ICA connections are only allowed  with the New-XASession cmdlet. The server is using the MetaFrame Presentation Server technology..
        /// </summary>
        public static string ErrorInvalidWindowType {
            get{return Raw.ErrorInvalidWindowType;}
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Processing worker group &apos;{0}&apos;.
        /// </summary>
        public static string ProcessingWorkerGroupName(string workerGroupName) {
            return Format(Raw.ProcessingWorkerGroupName, workerGroupName);
        }

        /// <summary>
        ///   Looks up a localized string similar to Worker group name is not unique.
        /// </summary>
        public static string ErrorWorkerGroupNameIsNotUnique {
            get{return Raw.ErrorWorkerGroupNameIsNotUnique;}
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Preference entry &apos;{0}&apos; is invalid.
        /// </summary>
        public static string ErrorInvalidPreferenceEntry(string entry) {
            return Format(Raw.ErrorInvalidPreferenceEntry, entry);
        }

        /// <summary>
        ///   Looks up a localized string similar to A general exception has been raised..
        /// </summary>
        public static string Error0x800D0002 {
            get{return Raw.Error0x800D0002;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Incorrect port..
        /// </summary>
        public static string Error0x800D0003 {
            get{return Raw.Error0x800D0003;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot find the server..
        /// </summary>
        public static string Error0x801d1104 {
            get{return Raw.Error0x801d1104;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Security catalog error..
        /// </summary>
        public static string Error0x801d1106 {
            get{return Raw.Error0x801d1106;}
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Invalid access condition. {0}.
        /// </summary>
        public static string ErrorInvalidAccessCondition(string condition) {
            return Format(Raw.ErrorInvalidAccessCondition, condition);
        }

        /// <summary>
        ///   Looks up a localized string similar to General error.
        /// </summary>
        public static string Error0x80000001 {
            get{return Raw.Error0x80000001;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid user. The specified user must be a member of the administrators group on the server the commandlet is executing against..
        /// </summary>
        public static string Error0x80000003 {
            get{return Raw.Error0x80000003;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Administrator&apos;s credentials have expired on one or more farm servers..
        /// </summary>
        public static string Error0x80000004 {
            get{return Raw.Error0x80000004;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Access denied. User does not have administration privileges..
        /// </summary>
        public static string Error0x80000005 {
            get{return Raw.Error0x80000005;}
        }

        /// <summary>
        ///   Looks up a localized string similar to There is no data matching the specified filtered criteria..
        /// </summary>
        public static string Error0x80000007 {
            get{return Raw.Error0x80000007;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Out of memory..
        /// </summary>
        public static string Error0x80000008 {
            get{return Raw.Error0x80000008;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid global account info or file..
        /// </summary>
        public static string Error0x80000009 {
            get{return Raw.Error0x80000009;}
        }

        /// <summary>
        ///   Looks up a localized string similar to License or SA failure..
        /// </summary>
        public static string Error0x80000022 {
            get{return Raw.Error0x80000022;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid handle or unsupported callback..
        /// </summary>
        public static string Error0x80000037 {
            get{return Raw.Error0x80000037;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid parameter..
        /// </summary>
        public static string Error0x80000072 {
            get{return Raw.Error0x80000072;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Session not found..
        /// </summary>
        public static string Error0x80000073 {
            get{return Raw.Error0x80000073;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Session not found..
        /// </summary>
        public static string Error0x80000077 {
            get{return Raw.Error0x80000077;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid application..
        /// </summary>
        public static string Error0x80000080 {
            get{return Raw.Error0x80000080;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Application not found..
        /// </summary>
        public static string Error0x80000081 {
            get{return Raw.Error0x80000081;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Application already exists..
        /// </summary>
        public static string Error0x80000082 {
            get{return Raw.Error0x80000082;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid application type..
        /// </summary>
        public static string Error0x80000083 {
            get{return Raw.Error0x80000083;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid switch..
        /// </summary>
        public static string Error0x801C000F {
            get{return Raw.Error0x801C000F;}
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Cannot enable rule &quot;{0}&quot;.
        /// </summary>
        public static string ErrorEnablingRule(string loadEvaluatorRule) {
            return Format(Raw.ErrorEnablingRule, loadEvaluatorRule);
        }

        /// <summary>
        ///   Looks up a localized string similar to You must specify either IP ranges or addresses when creating a new IP range rule..
        /// </summary>
        public static string ErrorInvalidSettingForIPRanges {
            get{return Raw.ErrorInvalidSettingForIPRanges;}
        }

        /// <summary>
        ///   Looks up a localized string similar to An alternate profile exists but is not yet set..
        /// </summary>
        public static string InvalidAlternateProfile {
            get{return Raw.InvalidAlternateProfile;}
        }

        /// <summary>
        ///   Looks up a localized string similar to The specified string is not in a recognized format..
        /// </summary>
        public static string InvalidStringRepresentation {
            get{return Raw.InvalidStringRepresentation;}
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Using computer &apos;{0}&apos;.
        /// </summary>
        public static string UsingComputerName(string computerName) {
            return Format(Raw.UsingComputerName, computerName);
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to App &apos;{0}&apos; is not marked for pre-launch..
        /// </summary>
        public static string ErrorAppNotPreLaunchable(string browserName) {
            return Format(Raw.ErrorAppNotPreLaunchable, browserName);
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Processing folder &apos;{0}&apos;.
        /// </summary>
        public static string ProcessingFolder(string folderPath) {
            return Format(Raw.ProcessingFolder, folderPath);
        }

        /// <summary>
        ///   Looks up a localized string similar to User category not found..
        /// </summary>
        public static string Error0x80160003 {
            get{return Raw.Error0x80160003;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid user or group name..
        /// </summary>
        public static string Error0x80160005 {
            get{return Raw.Error0x80160005;}
        }

        /// <summary>
        ///   Looks up a localized string similar to Server and Localhost cannot both be specified.
        /// </summary>
        public static string ErrorServerAndLocalhostSpecified {
            get{return Raw.ErrorServerAndLocalhostSpecified;}
        }

        /// <summary>
        ///   Looks up a localized string similar to No servers match the name given..
        /// </summary>
        public static string Error0x80160010 {
            get{return Raw.Error0x80160010;}
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to The application browser name must not contain characters &apos;{0}&apos;..
        /// </summary>
        public static string BadAppBrowserName(string badChars) {
            return Format(Raw.BadAppBrowserName, badChars);
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to The application display name must not contain characters &apos;{0}&apos;..
        /// </summary>
        public static string BadAppDisplayName(string badChars) {
            return Format(Raw.BadAppDisplayName, badChars);
        }

        /// <summary>
        ///   Looks up a localized formatted string using <see cref="global::System.String.Format"/>
        ///   similar to Cannot remove built-in load evaluator &apos;{0}&apos;.
        /// </summary>
        public static string CannotRemoveBuiltInLoadEvaluator(string loadEvaluatorName) {
            return Format(Raw.CannotRemoveBuiltInLoadEvaluator, loadEvaluatorName);
        }

        [System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorEx", "1.0.3372.12367")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public class Raw {
            
            private Raw() {
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Applying app template &apos;{0}&apos;.
            /// </summary>
            public static string ApplyingTemplateApp {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ApplyingTemplateApp", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Cannot process built-in load evaluator &apos;{0}&apos;.
            /// </summary>
            public static string CannotProcessBuiltInLoadEvaluator {
                get {
                    return LocalizedStrings.ResourceManager.GetString("CannotProcessBuiltInLoadEvaluator", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Cannot update built-in load evaluator &apos;{0}&apos;.
            /// </summary>
            public static string CannotWriteBuiltInLoadEvaluator {
                get {
                    return LocalizedStrings.ResourceManager.GetString("CannotWriteBuiltInLoadEvaluator", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Configuration Log.
            /// </summary>
            public static string ConfigurationLog {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ConfigurationLog", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Reading app file &apos;{0}&apos; for account configuration.
            /// </summary>
            public static string DebugReadingAppAccounts {
                get {
                    return LocalizedStrings.ResourceManager.GetString("DebugReadingAppAccounts", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Reading app file &apos;{0}&apos; for server configuration.
            /// </summary>
            public static string DebugReadingAppServers {
                get {
                    return LocalizedStrings.ResourceManager.GetString("DebugReadingAppServers", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Reading app file &apos;{0}&apos; for application settings.
            /// </summary>
            public static string DebugReadingAppSettings {
                get {
                    return LocalizedStrings.ResourceManager.GetString("DebugReadingAppSettings", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Message from the XenApp administrator.
            /// </summary>
            public static string DefaultSendMessageTitle {
                get {
                    return LocalizedStrings.ResourceManager.GetString("DefaultSendMessageTitle", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Either display name parameter or browser name parameter must be specified..
            /// </summary>
            public static string DisplayNameOrBrowserNameMustBeSpecified {
                get {
                    return LocalizedStrings.ResourceManager.GetString("DisplayNameOrBrowserNameMustBeSpecified", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to There was a problem while processing the IP ranges.  Check  the settings for the IP Range load evaluator.
            /// </summary>
            public static string ErrorInvalidIPRange {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidIPRange", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The value for {0} must be between {1} and {2}.
            /// </summary>
            public static string ErrorInvalidRangeForRule {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidRangeForRule", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to {0} parameter ranges must be in ascending order..
            /// </summary>
            public static string ErrorInvalidRangeOrderForRule {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidRangeOrderForRule", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Must specify at least one IP range or Adjustment parameters for the AppUserLoad rule..
            /// </summary>
            public static string ErrorInvalidSettingForAppUserLoad {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidSettingForAppUserLoad", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to There was a problem while processing the settings for rule  &apos;{0}&apos;.  Check the settings for the rule..
            /// </summary>
            public static string ErrorInvalidSettingsForRule {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidSettingsForRule", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Load evaluator name is not unique.
            /// </summary>
            public static string ErrorLoadEvaluatorNameIsNotUnique {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorLoadEvaluatorNameIsNotUnique", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The value for this rule must be between {0} and {1}. The value you specified was outside the range {0} to {1}..
            /// </summary>
            public static string ErrorOutOfRange {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorOutOfRange", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Parameter &apos;{0}&apos; is invalid.
            /// </summary>
            public static string ErrorParameterIsInvalid {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorParameterIsInvalid", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Parameter &apos;{0}&apos; is mandatory.
            /// </summary>
            public static string ErrorParameterIsMandatory {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorParameterIsMandatory", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Policy name is not unique.
            /// </summary>
            public static string ErrorPolicyNameIsNotUnique {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorPolicyNameIsNotUnique", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to There was an error while reading your import file.
            /// </summary>
            public static string ErrorReadingImportFile {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorReadingImportFile", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Farm.
            /// </summary>
            public static string Farm {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Farm", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Importing new apps.
            /// </summary>
            public static string ImportingNewApps {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ImportingNewApps", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The time range you&apos;ve specified is invalid. Check Get-Help &lt;commandlet&gt; for more information..
            /// </summary>
            public static string InvalidTimeRange {
                get {
                    return LocalizedStrings.ResourceManager.GetString("InvalidTimeRange", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Processing administrator &apos;{0}&apos;.
            /// </summary>
            public static string ProcessingAdministratorName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingAdministratorName", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Processing app &apos;{0}&apos;.
            /// </summary>
            public static string ProcessingAppName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingAppName", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Processing driver &apos;{0}&apos;.
            /// </summary>
            public static string ProcessingDriver {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingDriver", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Processing load evaluator &apos;{0}&apos;.
            /// </summary>
            public static string ProcessingLoadEvaluatorName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingLoadEvaluatorName", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Processing policy &apos;{0}&apos;.
            /// </summary>
            public static string ProcessingPolicyName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingPolicyName", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Processing driver &apos;{0}&apos; on server &apos;{1}&apos;.
            /// </summary>
            public static string ProcessingServerDriver {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingServerDriver", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Processing server &apos;{0}&apos;.
            /// </summary>
            public static string ProcessingServerName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingServerName", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Processing sessions {0}/{1}:{2}.
            /// </summary>
            public static string ProcessingSession {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingSession", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Processing zone &apos;{0}&apos;.
            /// </summary>
            public static string ProcessingZoneName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingZoneName", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Renaming to {0}.
            /// </summary>
            public static string RenamingTo {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RenamingTo", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Application User Load.
            /// </summary>
            public static string RuleApplicationUserLoad {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleApplicationUserLoad", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Context Switches.
            /// </summary>
            public static string RuleContextSwitches {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleContextSwitches", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to CPU Utilization.
            /// </summary>
            public static string RuleCpuUtilization {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleCpuUtilization", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Disk Data I/O.
            /// </summary>
            public static string RuleDiskDataIO {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleDiskDataIO", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Disk Operations.
            /// </summary>
            public static string RuleDiskOperations {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleDiskOperations", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to IP Range.
            /// </summary>
            public static string RuleIPRange {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleIPRange", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Load Throttling.
            /// </summary>
            public static string RuleLoadThrottling {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleLoadThrottling", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Memory Usage.
            /// </summary>
            public static string RuleMemoryUsage {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleMemoryUsage", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Page Faults.
            /// </summary>
            public static string RulePageFaults {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RulePageFaults", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Page Swaps.
            /// </summary>
            public static string RulePageSwaps {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RulePageSwaps", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Scheduling.
            /// </summary>
            public static string RuleScheduling {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleScheduling", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Server User Load.
            /// </summary>
            public static string RuleServerUserLoad {
                get {
                    return LocalizedStrings.ResourceManager.GetString("RuleServerUserLoad", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Server name must be specified in non-ICA connections.
            /// </summary>
            public static string ServerNameMustBeSpecified {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ServerNameMustBeSpecified", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Should process sessions {0}/{1}:{2}.
            /// </summary>
            public static string ShouldProcessSession {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ShouldProcessSession", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Either target zone or election preference parameter must be specified.
            /// </summary>
            public static string TargetZoneOrElectionPreferenceMustBeSpecified {
                get {
                    return LocalizedStrings.ResourceManager.GetString("TargetZoneOrElectionPreferenceMustBeSpecified", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Unknown.
            /// </summary>
            public static string Unknown {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Unknown", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The same item is listed in both Allowed and Denied lists.
            /// </summary>
            public static string ErrorItemInBothAllowedAndDenied {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorItemInBothAllowedAndDenied", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The folder path must be specified when the type of access control is set to Folder.
            /// </summary>
            public static string ErrorFolderPathNotSpecified {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorFolderPathNotSpecified", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The folder privileges must be specified when the type of access control is set to Folder.
            /// </summary>
            public static string ErrorFolderPrivilegesNotSpecified {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorFolderPrivilegesNotSpecified", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The access privileges must be specified when the type of access control is set to Administrator.
            /// </summary>
            public static string ErrorPrivilegesNotSpecified {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorPrivilegesNotSpecified", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The cmdlets must be executed at a XenApp server..
            /// </summary>
            public static string CmdletsMustRunAtServer {
                get {
                    return LocalizedStrings.ResourceManager.GetString("CmdletsMustRunAtServer", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Executing &quot;{0}&quot;, Parameter Set: {1}.
            /// </summary>
            public static string DebugParameterSet {
                get {
                    return LocalizedStrings.ResourceManager.GetString("DebugParameterSet", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The cmdlets require the ImaSrv.exe running..
            /// </summary>
            public static string ImaServiceMustBeRunning {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ImaServiceMustBeRunning", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Window-type ICA connections are only allowed  with the New-XASession cmdlet. The server is using the MetaFrame Presentation Server technology..
            /// </summary>
            public static string ErrorInvalidWindowType {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidWindowType", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Processing worker group &apos;{0}&apos;.
            /// </summary>
            public static string ProcessingWorkerGroupName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingWorkerGroupName", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Worker group name is not unique.
            /// </summary>
            public static string ErrorWorkerGroupNameIsNotUnique {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorWorkerGroupNameIsNotUnique", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Preference entry &apos;{0}&apos; is invalid.
            /// </summary>
            public static string ErrorInvalidPreferenceEntry {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidPreferenceEntry", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to A general exception has been raised..
            /// </summary>
            public static string Error0x800D0002 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x800D0002", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Incorrect port..
            /// </summary>
            public static string Error0x800D0003 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x800D0003", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Cannot find the server..
            /// </summary>
            public static string Error0x801d1104 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x801d1104", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Security catalog error..
            /// </summary>
            public static string Error0x801d1106 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x801d1106", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Invalid access condition. {0}.
            /// </summary>
            public static string ErrorInvalidAccessCondition {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidAccessCondition", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to General error.
            /// </summary>
            public static string Error0x80000001 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80000001", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Invalid user. The specified user must be a member of the administrators group on the server the commandlet is executing against..
            /// </summary>
            public static string Error0x80000003 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80000003", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Administrator&apos;s credentials have expired on one or more farm servers..
            /// </summary>
            public static string Error0x80000004 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80000004", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Access denied. User does not have administration privileges..
            /// </summary>
            public static string Error0x80000005 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80000005", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to There is no data matching the specified filtered criteria..
            /// </summary>
            public static string Error0x80000007 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80000007", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Out of memory..
            /// </summary>
            public static string Error0x80000008 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80000008", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Invalid global account info or file..
            /// </summary>
            public static string Error0x80000009 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80000009", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to License or SA failure..
            /// </summary>
            public static string Error0x80000022 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80000022", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Invalid handle or unsupported callback..
            /// </summary>
            public static string Error0x80000037 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80000037", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Invalid parameter..
            /// </summary>
            public static string Error0x80000072 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80000072", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Session not found..
            /// </summary>
            public static string Error0x80000073 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80000073", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Session not found..
            /// </summary>
            public static string Error0x80000077 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80000077", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Invalid application..
            /// </summary>
            public static string Error0x80000080 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80000080", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Application not found..
            /// </summary>
            public static string Error0x80000081 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80000081", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Application already exists..
            /// </summary>
            public static string Error0x80000082 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80000082", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Invalid application type..
            /// </summary>
            public static string Error0x80000083 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80000083", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Invalid switch..
            /// </summary>
            public static string Error0x801C000F {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x801C000F", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Cannot enable rule &quot;{0}&quot;.
            /// </summary>
            public static string ErrorEnablingRule {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorEnablingRule", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to You must specify either IP ranges or addresses when creating a new IP range rule..
            /// </summary>
            public static string ErrorInvalidSettingForIPRanges {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorInvalidSettingForIPRanges", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to An alternate profile exists but is not yet set..
            /// </summary>
            public static string InvalidAlternateProfile {
                get {
                    return LocalizedStrings.ResourceManager.GetString("InvalidAlternateProfile", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The specified string is not in a recognized format..
            /// </summary>
            public static string InvalidStringRepresentation {
                get {
                    return LocalizedStrings.ResourceManager.GetString("InvalidStringRepresentation", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Using computer &apos;{0}&apos;.
            /// </summary>
            public static string UsingComputerName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("UsingComputerName", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to App &apos;{0}&apos; is not marked for pre-launch..
            /// </summary>
            public static string ErrorAppNotPreLaunchable {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorAppNotPreLaunchable", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Processing folder &apos;{0}&apos;.
            /// </summary>
            public static string ProcessingFolder {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ProcessingFolder", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to User category not found..
            /// </summary>
            public static string Error0x80160003 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80160003", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Invalid user or group name..
            /// </summary>
            public static string Error0x80160005 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80160005", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Server and Localhost cannot both be specified.
            /// </summary>
            public static string ErrorServerAndLocalhostSpecified {
                get {
                    return LocalizedStrings.ResourceManager.GetString("ErrorServerAndLocalhostSpecified", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to No servers match the name given..
            /// </summary>
            public static string Error0x80160010 {
                get {
                    return LocalizedStrings.ResourceManager.GetString("Error0x80160010", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The application browser name must not contain characters &apos;{0}&apos;..
            /// </summary>
            public static string BadAppBrowserName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("BadAppBrowserName", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to The application display name must not contain characters &apos;{0}&apos;..
            /// </summary>
            public static string BadAppDisplayName {
                get {
                    return LocalizedStrings.ResourceManager.GetString("BadAppDisplayName", LocalizedStrings.Culture);
                }
            }
            
            /// <summary>
            ///   Looks up a localized string similar to Cannot remove built-in load evaluator &apos;{0}&apos;.
            /// </summary>
            public static string CannotRemoveBuiltInLoadEvaluator {
                get {
                    return LocalizedStrings.ResourceManager.GetString("CannotRemoveBuiltInLoadEvaluator", LocalizedStrings.Culture);
                }
            }
        }
    }
}
