namespace Obrotro.CloudServices.SetupTools.Setup.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorCore", "3.3.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCode()]
    internal sealed class Resources
    {
        
        private static global::System.Resources.ResourceManager _resourceManager;
        
        private static global::System.Globalization.CultureInfo _culture;
        
        static Resources()
        {
            _resourceManager = new global::System.Resources.ResourceManager("Obrotro.CloudServices.SetupTools.Setup.Properties.Resources", typeof(Resources).Assembly);
        }
        
        private Resources()
        {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                return _resourceManager;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return _culture;
            }
            set
            {
                _culture = value;
            }
        }
        
        public static string ArgumentsAbsent(string arguments) {
            return string.Format(Culture, RawResources.ArgumentsAbsent, arguments);
        }
        
        public static string AllComponentsAlreadyInstalled {
            get {
                return RawResources.AllComponentsAlreadyInstalled;
            }
        }
        
        public static string AlreadyRunning(string title) {
            return string.Format(Culture, RawResources.AlreadyRunning, title);
        }
        
        public static string RunningOnConnector {
            get {
                return RawResources.RunningOnConnector;
            }
        }
        
        public static string AuthenticationPage_AuthenticationError {
            get {
                return RawResources.AuthenticationPage_AuthenticationError;
            }
        }
        
        public static string CannotStartApplication(string title) {
            return string.Format(Culture, RawResources.CannotStartApplication, title);
        }
        
        public static string CloseButtonText {
            get {
                return RawResources.CloseButtonText;
            }
        }
        
        public static string ConfirmCancel {
            get {
                return RawResources.ConfirmCancel;
            }
        }
        
        public static string ConfirmRestart {
            get {
                return RawResources.ConfirmRestart;
            }
        }
        
        public static string ConfirmRestart_ServerConfigurationSupported {
            get {
                return RawResources.ConfirmRestart_ServerConfigurationSupported;
            }
        }
        
        public static string ConfirmUninstall(string productName) {
            return string.Format(Culture, RawResources.ConfirmUninstall, productName);
        }
        
        public static string ConflictingBundle {
            get {
                return RawResources.ConflictingBundle;
            }
        }
        
        public static string CustomerPage_CustomerNameLabel {
            get {
                return RawResources.CustomerPage_CustomerNameLabel;
            }
        }
        
        public static string CustomerPage_SelectCustomerLabel {
            get {
                return RawResources.CustomerPage_SelectCustomerLabel;
            }
        }
        
        public static string CustomerPage_EmptyCustomerNameError {
            get {
                return RawResources.CustomerPage_EmptyCustomerNameError;
            }
        }
        
        public static string CustomerPage_NoCustomersFound {
            get {
                return RawResources.CustomerPage_NoCustomersFound;
            }
        }
        
        public static string EulaPage_AcceptButtonText {
            get {
                return RawResources.EulaPage_AcceptButtonText;
            }
        }
        
        public static string EulaPage_InstructionText {
            get {
                return RawResources.EulaPage_InstructionText;
            }
        }
        
        public static string FailurePage_ComponentsInstalled(int installed, int total) {
            return string.Format(Culture, RawResources.FailurePage_ComponentsInstalled, installed, total);
        }
        
        public static string FailurePage_InstallationFailed(int status) {
            return string.Format(Culture, RawResources.FailurePage_InstallationFailed, status);
        }
        
        public static string FailurePage_InstructionText {
            get {
                return RawResources.FailurePage_InstructionText;
            }
        }
        
        public static string FailurePage_InstructionTextCanceled {
            get {
                return RawResources.FailurePage_InstructionTextCanceled;
            }
        }
        
        public static string FailurePage_RollbackFailed(int status) {
            return string.Format(Culture, RawResources.FailurePage_RollbackFailed, status);
        }
        
        public static string FailurePage_ShowInstallLogButtonText {
            get {
                return RawResources.FailurePage_ShowInstallLogButtonText;
            }
        }
        
        public static string FailurePage_ShowRollbackLogButtonText {
            get {
                return RawResources.FailurePage_ShowRollbackLogButtonText;
            }
        }
        
        public static string FinishButtonText {
            get {
                return RawResources.FinishButtonText;
            }
        }
        
        public static string LaunchActionNotSupported {
            get {
                return RawResources.LaunchActionNotSupported;
            }
        }
        
        public static string NewerVersionInstalled {
            get {
                return RawResources.NewerVersionInstalled;
            }
        }
        
        public static string ProgressPage_Acquiring {
            get {
                return RawResources.ProgressPage_Acquiring;
            }
        }
        
        public static string ProgressPage_Applying {
            get {
                return RawResources.ProgressPage_Applying;
            }
        }
        
        public static string ProgressPage_Installing {
            get {
                return RawResources.ProgressPage_Installing;
            }
        }
        
        public static string ProgressPage_InstructionText {
            get {
                return RawResources.ProgressPage_InstructionText;
            }
        }
        
        public static string RestartPending {
            get {
                return RawResources.RestartPending;
            }
        }
        
        public static string ServerConfigurationTitle {
            get {
                return RawResources.ServerConfigurationTitle;
            }
        }
        
        public static string StartPage_StartButtonText {
            get {
                return RawResources.StartPage_StartButtonText;
            }
        }
        
        public static string StartPage_WelcomeHeader(string title) {
            return string.Format(Culture, RawResources.StartPage_WelcomeHeader, title);
        }
        
        public static string SuccessPage_InstructionText {
            get {
                return RawResources.SuccessPage_InstructionText;
            }
        }
        
        public static string SuccessPage_RestartRequired {
            get {
                return RawResources.SuccessPage_RestartRequired;
            }
        }
        
        public static string SuccessPage_RestartRequired_ServerConfigurationSupported {
            get {
                return RawResources.SuccessPage_RestartRequired_ServerConfigurationSupported;
            }
        }
        
        public static string SuccessPage_RunServerConfiguration {
            get {
                return RawResources.SuccessPage_RunServerConfiguration;
            }
        }
        
        public static string SuccessPage_Succeeded {
            get {
                return RawResources.SuccessPage_Succeeded;
            }
        }
        
        public static string SummaryPage_InstructionText {
            get {
                return RawResources.SummaryPage_InstructionText;
            }
        }
        
        public static string Title {
            get {
                return RawResources.Title;
            }
        }
        
        public static string TitleFull(string productName) {
            return string.Format(Culture, RawResources.TitleFull, productName);
        }
        
        public static string Uninstall_HeaderSubtitle {
            get {
                return RawResources.Uninstall_HeaderSubtitle;
            }
        }
        
        public static string Uninstall_HeaderTitle(string productName) {
            return string.Format(Culture, RawResources.Uninstall_HeaderTitle, productName);
        }
        
        public static string UnsupportedUpgrade {
            get {
                return RawResources.UnsupportedUpgrade;
            }
        }
        
        public static string UpgradeMessage(string currentProductName, string currentProductVersion, string newProductName, string newProductVersion) {
            return string.Format(Culture, RawResources.UpgradeMessage, currentProductName, currentProductVersion, newProductName, newProductVersion);
        }
        
        public static string NoCustomerPage_InstructionText {
            get {
                return RawResources.NoCustomerPage_InstructionText;
            }
        }
        
        public static string NoCustomerPage_NoCustomer {
            get {
                return RawResources.NoCustomerPage_NoCustomer;
            }
        }
        
        public static string PrerequisitePage_ESCIsOn {
            get {
                return RawResources.PrerequisitePage_ESCIsOn;
            }
        }
        
        public static string PrerequisitePage_InstructionText {
            get {
                return RawResources.PrerequisitePage_InstructionText;
            }
        }
        
        public static string CheckEntitlements_FailureReason {
            get {
                return RawResources.CheckEntitlements_FailureReason;
            }
        }
        
        public static string UnsupportedInstall(string productName) {
            return string.Format(Culture, RawResources.UnsupportedInstall, productName);
        }
        
        public static string UnsupportedUninstallDuringUpgrade {
            get {
                return RawResources.UnsupportedUninstallDuringUpgrade;
            }
        }
        
        public static string CustomerPage_LocationLabel {
            get {
                return RawResources.CustomerPage_LocationLabel;
            }
        }
        
        public static string CustomerPage_SelectLocationLabel {
            get {
                return RawResources.CustomerPage_SelectLocationLabel;
            }
        }
        
        public static string CustomerPage_Select {
            get {
                return RawResources.CustomerPage_Select;
            }
        }
        
        public static string CancelButtonText {
            get {
                return RawResources.CancelButtonText;
            }
        }
        
        public static string InstallButtonText {
            get {
                return RawResources.InstallButtonText;
            }
        }
        
        public static string HealthMessage {
            get {
                return RawResources.HealthMessage;
            }
        }
        
        public static string NextStep {
            get {
                return RawResources.NextStep;
            }
        }
        
        public static string Next {
            get {
                return RawResources.Next;
            }
        }
        
        public static string NextStepMessage {
            get {
                return RawResources.NextStepMessage;
            }
        }
        
        public static string AcceptButtonText {
            get {
                return RawResources.AcceptButtonText;
            }
        }
        
        public static string RejectButtonText {
            get {
                return RawResources.RejectButtonText;
            }
        }
        
        public static string OkButtonText {
            get {
                return RawResources.OkButtonText;
            }
        }
        
        public static string UninstallFailed {
            get {
                return RawResources.UninstallFailed;
            }
        }
        
        public static string ViewReadMe {
            get {
                return RawResources.ViewReadMe;
            }
        }
        
        public static string ViewInstallLog {
            get {
                return RawResources.ViewInstallLog;
            }
        }
        
        public static string Powershell30NotInstalled {
            get {
                return RawResources.Powershell30NotInstalled;
            }
        }
        
        [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorCore", "3.3.0.0")]
        [global::System.Diagnostics.DebuggerNonUserCode()]
        public sealed class RawResources
        {
            private RawResources()
            {
            }
            
            public static string ArgumentsAbsent
            {
                get
                {
                    return Resources.ResourceManager.GetString("ArgumentsAbsent", Resources.Culture);
                }
            }
            
            public static string AllComponentsAlreadyInstalled
            {
                get
                {
                    return Resources.ResourceManager.GetString("AllComponentsAlreadyInstalled", Resources.Culture);
                }
            }
            
            public static string AlreadyRunning
            {
                get
                {
                    return Resources.ResourceManager.GetString("AlreadyRunning", Resources.Culture);
                }
            }
            
            public static string AuthenticationPage_AuthenticationError
            {
                get
                {
                    return Resources.ResourceManager.GetString("AuthenticationPage_AuthenticationError", Resources.Culture);
                }
            }
            
            public static string CannotStartApplication
            {
                get
                {
                    return Resources.ResourceManager.GetString("CannotStartApplication", Resources.Culture);
                }
            }
            
            public static string CloseButtonText
            {
                get
                {
                    return Resources.ResourceManager.GetString("CloseButtonText", Resources.Culture);
                }
            }
            
            public static string ConfirmCancel
            {
                get
                {
                    return Resources.ResourceManager.GetString("ConfirmCancel", Resources.Culture);
                }
            }
            
            public static string ConfirmRestart
            {
                get
                {
                    return Resources.ResourceManager.GetString("ConfirmRestart", Resources.Culture);
                }
            }
            
            public static string ConfirmRestart_ServerConfigurationSupported
            {
                get
                {
                    return Resources.ResourceManager.GetString("ConfirmRestart_ServerConfigurationSupported", Resources.Culture);
                }
            }
            
            public static string ConfirmUninstall
            {
                get
                {
                    return Resources.ResourceManager.GetString("ConfirmUninstall", Resources.Culture);
                }
            }
            
            public static string ConflictingBundle
            {
                get
                {
                    return Resources.ResourceManager.GetString("ConflictingBundle", Resources.Culture);
                }
            }
            
            public static string CustomerPage_CustomerNameLabel
            {
                get
                {
                    return Resources.ResourceManager.GetString("CustomerPage_CustomerNameLabel", Resources.Culture);
                }
            }
            
            public static string CustomerPage_SelectCustomerLabel
            {
                get
                {
                    return Resources.ResourceManager.GetString("CustomerPage_SelectCustomerLabel", Resources.Culture);
                }
            }
            
            public static string CustomerPage_EmptyCustomerNameError
            {
                get
                {
                    return Resources.ResourceManager.GetString("CustomerPage_EmptyCustomerNameError", Resources.Culture);
                }
            }
            
            public static string CustomerPage_NoCustomersFound
            {
                get
                {
                    return Resources.ResourceManager.GetString("CustomerPage_NoCustomersFound", Resources.Culture);
                }
            }
            
            public static string EulaPage_AcceptButtonText
            {
                get
                {
                    return Resources.ResourceManager.GetString("EulaPage_AcceptButtonText", Resources.Culture);
                }
            }
            
            public static string EulaPage_InstructionText
            {
                get
                {
                    return Resources.ResourceManager.GetString("EulaPage_InstructionText", Resources.Culture);
                }
            }
            
            public static string FailurePage_ComponentsInstalled
            {
                get
                {
                    return Resources.ResourceManager.GetString("FailurePage_ComponentsInstalled", Resources.Culture);
                }
            }
            
            public static string FailurePage_InstallationFailed
            {
                get
                {
                    return Resources.ResourceManager.GetString("FailurePage_InstallationFailed", Resources.Culture);
                }
            }
            
            public static string FailurePage_InstructionText
            {
                get
                {
                    return Resources.ResourceManager.GetString("FailurePage_InstructionText", Resources.Culture);
                }
            }
            
            public static string FailurePage_InstructionTextCanceled
            {
                get
                {
                    return Resources.ResourceManager.GetString("FailurePage_InstructionTextCanceled", Resources.Culture);
                }
            }
            
            public static string FailurePage_RollbackFailed
            {
                get
                {
                    return Resources.ResourceManager.GetString("FailurePage_RollbackFailed", Resources.Culture);
                }
            }
            
            public static string FailurePage_ShowInstallLogButtonText
            {
                get
                {
                    return Resources.ResourceManager.GetString("FailurePage_ShowInstallLogButtonText", Resources.Culture);
                }
            }
            
            public static string FailurePage_ShowRollbackLogButtonText
            {
                get
                {
                    return Resources.ResourceManager.GetString("FailurePage_ShowRollbackLogButtonText", Resources.Culture);
                }
            }
            
            public static string FinishButtonText
            {
                get
                {
                    return Resources.ResourceManager.GetString("FinishButtonText", Resources.Culture);
                }
            }
            
            public static string LaunchActionNotSupported
            {
                get
                {
                    return Resources.ResourceManager.GetString("LaunchActionNotSupported", Resources.Culture);
                }
            }
            
            public static string NewerVersionInstalled
            {
                get
                {
                    return Resources.ResourceManager.GetString("NewerVersionInstalled", Resources.Culture);
                }
            }
            
            public static string ProgressPage_Acquiring
            {
                get
                {
                    return Resources.ResourceManager.GetString("ProgressPage_Acquiring", Resources.Culture);
                }
            }
            
            public static string ProgressPage_Applying
            {
                get
                {
                    return Resources.ResourceManager.GetString("ProgressPage_Applying", Resources.Culture);
                }
            }
            
            public static string ProgressPage_Installing
            {
                get
                {
                    return Resources.ResourceManager.GetString("ProgressPage_Installing", Resources.Culture);
                }
            }
            
            public static string ProgressPage_InstructionText
            {
                get
                {
                    return Resources.ResourceManager.GetString("ProgressPage_InstructionText", Resources.Culture);
                }
            }
            
            public static string RestartPending
            {
                get
                {
                    return Resources.ResourceManager.GetString("RestartPending", Resources.Culture);
                }
            }
            
            public static string RunningOnConnector
            {
                get
                {
                    return Resources.ResourceManager.GetString("RunningOnConnector", Resources.Culture);
                }
            }
            
            public static string ServerConfigurationTitle
            {
                get
                {
                    return Resources.ResourceManager.GetString("ServerConfigurationTitle", Resources.Culture);
                }
            }
            
            public static string StartPage_StartButtonText
            {
                get
                {
                    return Resources.ResourceManager.GetString("StartPage_StartButtonText", Resources.Culture);
                }
            }
            
            public static string StartPage_WelcomeHeader
            {
                get
                {
                    return Resources.ResourceManager.GetString("StartPage_WelcomeHeader", Resources.Culture);
                }
            }
            
            public static string SuccessPage_InstructionText
            {
                get
                {
                    return Resources.ResourceManager.GetString("SuccessPage_InstructionText", Resources.Culture);
                }
            }
            
            public static string SuccessPage_RestartRequired
            {
                get
                {
                    return Resources.ResourceManager.GetString("SuccessPage_RestartRequired", Resources.Culture);
                }
            }
            
            public static string SuccessPage_RestartRequired_ServerConfigurationSupported
            {
                get
                {
                    return Resources.ResourceManager.GetString("SuccessPage_RestartRequired_ServerConfigurationSupported", Resources.Culture);
                }
            }
            
            public static string SuccessPage_RunServerConfiguration
            {
                get
                {
                    return Resources.ResourceManager.GetString("SuccessPage_RunServerConfiguration", Resources.Culture);
                }
            }
            
            public static string SuccessPage_Succeeded
            {
                get
                {
                    return Resources.ResourceManager.GetString("SuccessPage_Succeeded", Resources.Culture);
                }
            }
            
            public static string SummaryPage_InstructionText
            {
                get
                {
                    return Resources.ResourceManager.GetString("SummaryPage_InstructionText", Resources.Culture);
                }
            }
            
            public static string Title
            {
                get
                {
                    return Resources.ResourceManager.GetString("Title", Resources.Culture);
                }
            }
            
            public static string TitleFull
            {
                get
                {
                    return Resources.ResourceManager.GetString("TitleFull", Resources.Culture);
                }
            }
            
            public static string Uninstall_HeaderSubtitle
            {
                get
                {
                    return Resources.ResourceManager.GetString("Uninstall_HeaderSubtitle", Resources.Culture);
                }
            }
            
            public static string Uninstall_HeaderTitle
            {
                get
                {
                    return Resources.ResourceManager.GetString("Uninstall_HeaderTitle", Resources.Culture);
                }
            }
            
            public static string UnsupportedUpgrade
            {
                get
                {
                    return Resources.ResourceManager.GetString("UnsupportedUpgrade", Resources.Culture);
                }
            }
            
            public static string UpgradeMessage
            {
                get
                {
                    return Resources.ResourceManager.GetString("UpgradeMessage", Resources.Culture);
                }
            }
            
            public static string NoCustomerPage_InstructionText
            {
                get
                {
                    return Resources.ResourceManager.GetString("NoCustomerPage_InstructionText", Resources.Culture);
                }
            }
            
            public static string NoCustomerPage_NoCustomer
            {
                get
                {
                    return Resources.ResourceManager.GetString("NoCustomerPage_NoCustomer", Resources.Culture);
                }
            }
            
            public static string PrerequisitePage_ESCIsOn
            {
                get
                {
                    return Resources.ResourceManager.GetString("PrerequisitePage_ESCIsOn", Resources.Culture);
                }
            }
            
            public static string PrerequisitePage_InstructionText
            {
                get
                {
                    return Resources.ResourceManager.GetString("PrerequisitePage_InstructionText", Resources.Culture);
                }
            }
            
            public static string CheckEntitlements_FailureReason
            {
                get
                {
                    return Resources.ResourceManager.GetString("CheckEntitlements_FailureReason", Resources.Culture);
                }
            }
            
            public static string UnsupportedInstall
            {
                get
                {
                    return Resources.ResourceManager.GetString("UnsupportedInstall", Resources.Culture);
                }
            }
            
            public static string UnsupportedUninstallDuringUpgrade
            {
                get
                {
                    return Resources.ResourceManager.GetString("UnsupportedUninstallDuringUpgrade", Resources.Culture);
                }
            }
            
            public static string CustomerPage_LocationLabel
            {
                get
                {
                    return Resources.ResourceManager.GetString("CustomerPage_LocationLabel", Resources.Culture);
                }
            }
            
            public static string CustomerPage_SelectLocationLabel
            {
                get
                {
                    return Resources.ResourceManager.GetString("CustomerPage_SelectLocationLabel", Resources.Culture);
                }
            }
            
            public static string CustomerPage_Select
            {
                get
                {
                    return Resources.ResourceManager.GetString("CustomerPage_Select", Resources.Culture);
                }
            }
            
            public static string CancelButtonText
            {
                get
                {
                    return Resources.ResourceManager.GetString("CancelButtonText", Resources.Culture);
                }
            }
            
            public static string InstallButtonText
            {
                get
                {
                    return Resources.ResourceManager.GetString("InstallButtonText", Resources.Culture);
                }
            }
            
            public static string HealthMessage
            {
                get
                {
                    return Resources.ResourceManager.GetString("HealthMessage", Resources.Culture);
                }
            }
            
            public static string NextStep
            {
                get
                {
                    return Resources.ResourceManager.GetString("NextStep", Resources.Culture);
                }
            }
            
            public static string Next
            {
                get
                {
                    return Resources.ResourceManager.GetString("Next", Resources.Culture);
                }
            }
            
            public static string NextStepMessage
            {
                get
                {
                    return Resources.ResourceManager.GetString("NextStepMessage", Resources.Culture);
                }
            }
            
            public static string AcceptButtonText
            {
                get
                {
                    return Resources.ResourceManager.GetString("AcceptButtonText", Resources.Culture);
                }
            }
            
            public static string RejectButtonText
            {
                get
                {
                    return Resources.ResourceManager.GetString("RejectButtonText", Resources.Culture);
                }
            }
            
            public static string OkButtonText
            {
                get
                {
                    return Resources.ResourceManager.GetString("OkButtonText", Resources.Culture);
                }
            }
            
            public static string UninstallFailed
            {
                get
                {
                    return Resources.ResourceManager.GetString("UninstallFailed", Resources.Culture);
                }
            }
            
            public static string ViewReadMe
            {
                get
                {
                    return Resources.ResourceManager.GetString("ViewReadMe", Resources.Culture);
                }
            }
            
            public static string ViewInstallLog
            {
                get
                {
                    return Resources.ResourceManager.GetString("ViewInstallLog", Resources.Culture);
                }
            }
            
            public static string Powershell30NotInstalled
            {
                get
                {
                    return Resources.ResourceManager.GetString("Powershell30NotInstalled", Resources.Culture);
                }
            }
        }
    }
}
