namespace Obrotro.CloudServices.SetupTools.Setup.UI.Properties {
    using System;
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorExInternalStatic", "6.2.0.0")]
    [DebuggerNonUserCode]
    internal sealed class Resources {
        
        private static CultureInfo _culture;

        private static ResourceManager CreateResourceManager()
        {
            return new ResourceManager("Obrotro.CloudServices.SetupTools.Setup.UI.Properties.Resources", typeof(Resources).Assembly);
        }

        private Resources() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static ResourceManager ResourceManager => _resourceManager.Value;private static global::System.Lazy<global::System.Resources.ResourceManager> _resourceManager = new global::System.Lazy<global::System.Resources.ResourceManager>(new Func<global::System.Resources.ResourceManager>(CreateResourceManager));
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static CultureInfo Culture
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

        /// <summary>
        ///   Formats the localized string &quot;ArgumentsAbsent&quot;.
        /// </summary>
        public static string ArgumentsAbsent(string arguments) {
            return string.Format(Culture, RawResources.ArgumentsAbsent, arguments);
        }
        
        public static string AllComponentsAlreadyInstalled => RawResources.AllComponentsAlreadyInstalled;
        
        /// <summary>
        ///   Formats the localized string &quot;AlreadyRunning&quot;.
        /// </summary>
        public static string AlreadyRunning(string title) {
            return string.Format(Culture, RawResources.AlreadyRunning, title);
        }
        
        public static string AuthenticationPage_AuthenticationError => RawResources.AuthenticationPage_AuthenticationError;
        
        /// <summary>
        ///   Formats the localized string &quot;CannotStartApplication&quot;.
        /// </summary>
        public static string CannotStartApplication(string title) {
            return string.Format(Culture, RawResources.CannotStartApplication, title);
        }
        
        public static string CloseButtonText => RawResources.CloseButtonText;
        
        public static string ConfirmCancel => RawResources.ConfirmCancel;
        
        /// <summary>
        ///   Formats the localized string &quot;ConfirmUninstall&quot;.
        /// </summary>
        public static string ConfirmUninstall(string productName) {
            return string.Format(Culture, RawResources.ConfirmUninstall, productName);
        }
        
        public static string ConflictingBundle => RawResources.ConflictingBundle;
        
        public static string CustomerPage_CustomerNameLabel => RawResources.CustomerPage_CustomerNameLabel;
        
        public static string CustomerPage_SelectCustomerLabel => RawResources.CustomerPage_SelectCustomerLabel;
        
        public static string CustomerPage_EmptyCustomerNameError => RawResources.CustomerPage_EmptyCustomerNameError;
        
        public static string CustomerPage_NoCustomersFound => RawResources.CustomerPage_NoCustomersFound;
        
        public static string CustomerPage_AccessDenied => RawResources.CustomerPage_AccessDenied;
        
        public static string EulaPage_AcceptButtonText => RawResources.EulaPage_AcceptButtonText;
        
        public static string EulaPage_InstructionText => RawResources.EulaPage_InstructionText;
        
        /// <summary>
        ///   Formats the localized string &quot;FailurePage_ComponentsInstalled&quot;.
        /// </summary>
        public static string FailurePage_ComponentsInstalled(int installed, int total) {
            return string.Format(Culture, RawResources.FailurePage_ComponentsInstalled, installed, total);
        }
        
        /// <summary>
        ///   Formats the localized string &quot;FailurePage_InstallationFailed&quot;.
        /// </summary>
        public static string FailurePage_InstallationFailed(int status) {
            return string.Format(Culture, RawResources.FailurePage_InstallationFailed, status);
        }
        
        public static string FailurePage_InstructionText => RawResources.FailurePage_InstructionText;
        
        public static string FailurePage_InstructionTextCanceled => RawResources.FailurePage_InstructionTextCanceled;
        
        /// <summary>
        ///   Formats the localized string &quot;FailurePage_RollbackFailed&quot;.
        /// </summary>
        public static string FailurePage_RollbackFailed(int status) {
            return string.Format(Culture, RawResources.FailurePage_RollbackFailed, status);
        }
        
        public static string FailurePage_ShowInstallLogButtonText => RawResources.FailurePage_ShowInstallLogButtonText;
        
        public static string FailurePage_ShowRollbackLogButtonText => RawResources.FailurePage_ShowRollbackLogButtonText;
        
        public static string FinishButtonText => RawResources.FinishButtonText;
        
        public static string LaunchActionNotSupported => RawResources.LaunchActionNotSupported;
        
        public static string NewerVersionInstalled => RawResources.NewerVersionInstalled;
        
        public static string ProgressPage_Acquiring => RawResources.ProgressPage_Acquiring;
        
        public static string ProgressPage_Applying => RawResources.ProgressPage_Applying;
        
        public static string ProgressPage_Installing => RawResources.ProgressPage_Installing;
        
        public static string ProgressPage_InstructionText => RawResources.ProgressPage_InstructionText;
        
        public static string RestartPending => RawResources.RestartPending;
        
        public static string SuccessPage_InstructionText => RawResources.SuccessPage_InstructionText;
        
        public static string SuccessPage_RestartRequired => RawResources.SuccessPage_RestartRequired;
        
        public static string SuccessPage_Succeeded => RawResources.SuccessPage_Succeeded;
        
        public static string SummaryPage_InstructionText => RawResources.SummaryPage_InstructionText;
        
        public static string Title => RawResources.Title;
        
        /// <summary>
        ///   Formats the localized string &quot;TitleFull&quot;.
        /// </summary>
        public static string TitleFull(string productName) {
            return string.Format(Culture, RawResources.TitleFull, productName);
        }
        
        public static string Uninstall_HeaderSubtitle => RawResources.Uninstall_HeaderSubtitle;
        
        /// <summary>
        ///   Formats the localized string &quot;Uninstall_HeaderTitle&quot;.
        /// </summary>
        public static string Uninstall_HeaderTitle(string productName) {
            return string.Format(Culture, RawResources.Uninstall_HeaderTitle, productName);
        }
        
        public static string UnsupportedUpgrade => RawResources.UnsupportedUpgrade;
        
        /// <summary>
        ///   Formats the localized string &quot;UpgradeMessage&quot;.
        /// </summary>
        public static string UpgradeMessage(string currentProductName, string currentProductVersion, string newProductName, string newProductVersion) {
            return string.Format(Culture, RawResources.UpgradeMessage, currentProductName, currentProductVersion, newProductName, newProductVersion);
        }
        
        public static string NoCustomerPage_InstructionText => RawResources.NoCustomerPage_InstructionText;
        
        public static string NoCustomerPage_NoCustomer => RawResources.NoCustomerPage_NoCustomer;
        
        /// <summary>
        ///   Formats the localized string &quot;NoCustomerPage_NoResourceLocation&quot;.
        /// </summary>
        public static string NoCustomerPage_NoResourceLocation(string customer) {
            return string.Format(Culture, RawResources.NoCustomerPage_NoResourceLocation, customer);
        }
        
        public static string PrerequisitePage_InstructionText => RawResources.PrerequisitePage_InstructionText;
        
        /// <summary>
        ///   Formats the localized string &quot;UnsupportedInstall&quot;.
        /// </summary>
        public static string UnsupportedInstall(string productName) {
            return string.Format(Culture, RawResources.UnsupportedInstall, productName);
        }
        
        public static string UnsupportedUninstallDuringUpgrade => RawResources.UnsupportedUninstallDuringUpgrade;
        
        public static string CustomerPage_LocationLabel => RawResources.CustomerPage_LocationLabel;
        
        public static string CustomerPage_SelectLocationLabel => RawResources.CustomerPage_SelectLocationLabel;
        
        public static string CustomerPage_Select => RawResources.CustomerPage_Select;
        
        public static string CancelButtonText => RawResources.CancelButtonText;
        
        public static string InstallButtonText => RawResources.InstallButtonText;
        
        public static string AcceptButtonText => RawResources.AcceptButtonText;
        
        public static string RejectButtonText => RawResources.RejectButtonText;
        
        public static string SaveButtonText => RawResources.SaveButtonText;
        
        public static string OkButtonText => RawResources.OkButtonText;
        
        public static string UninstallFailed => RawResources.UninstallFailed;
        
        public static string UnsupportedUser => RawResources.UnsupportedUser;
        
        public static string NoCustomerPage_Embargo => RawResources.NoCustomerPage_Embargo;
        
        public static string NoCustomerPage_EmbargoInstructionHeader => RawResources.NoCustomerPage_EmbargoInstructionHeader;
        
        public static string NoCustomerPage_EmbargoLearnMore => RawResources.NoCustomerPage_EmbargoLearnMore;
        
        public static string NoCustomerPage_EmbargoLearnMoreUri => RawResources.NoCustomerPage_EmbargoLearnMoreUri;
        
        public static string ContactSupport => RawResources.ContactSupport;
        
        public static string EulaPage_FinishButtonText => RawResources.EulaPage_FinishButtonText;
        
        public static string EulaPage_HeaderTitle => RawResources.EulaPage_HeaderTitle;
        
        public static string RetryButtonText => RawResources.RetryButtonText;
        
        public static string EulaRetryPage_HeaderTitle => RawResources.EulaRetryPage_HeaderTitle;
        
        public static string EulaRetryPage_InstructionText => RawResources.EulaRetryPage_InstructionText;
        
        public static string StartConnectivityTest => RawResources.StartConnectivityTest;
        
        public static string Initial_Connectivity_Running => RawResources.Initial_Connectivity_Running;
        
        public static string Initial_Connectivity_Success => RawResources.Initial_Connectivity_Success;
        
        public static string Initial_Connectivity_Failed => RawResources.Initial_Connectivity_Failed;
        
        public static string Resource_Check_Success => RawResources.Resource_Check_Success;
        
        /// <summary>
        ///   Formats the localized string &quot;Resource_Check_Warning&quot;.
        /// </summary>
        public static string Resource_Check_Warning(int minCpuCount, int minRamGB, int minFreeDiskGB) {
            return string.Format(Culture, RawResources.Resource_Check_Warning, minCpuCount, minRamGB, minFreeDiskGB);
        }
        
        /// <summary>
        ///   Formats the localized string &quot;Connector_Resources_Data&quot;.
        /// </summary>
        public static string Connector_Resources_Data(int cpuCount, double memoryGB, double availableDiskGB) {
            return string.Format(Culture, RawResources.Connector_Resources_Data, cpuCount, memoryGB, availableDiskGB);
        }
        
        public static string PropertiesPage_HeaderText => RawResources.PropertiesPage_HeaderText;
        
        /// <summary>
        ///   Formats the localized string &quot;UnsupportedVersion&quot;.
        /// </summary>
        public static string UnsupportedVersion(string version) {
            return string.Format(Culture, RawResources.UnsupportedVersion, version);
        }
        
        public static string PropertiesPage_AcceptTosParam => RawResources.PropertiesPage_AcceptTosParam;
        
        public static string PropertiesPage_ClientIdParam => RawResources.PropertiesPage_ClientIdParam;
        
        public static string PropertiesPage_ClientSecretParam => RawResources.PropertiesPage_ClientSecretParam;
        
        public static string PropertiesPage_ConfigParams => RawResources.PropertiesPage_ConfigParams;
        
        public static string PropertiesPage_CustomerParam => RawResources.PropertiesPage_CustomerParam;
        
        public static string PropertiesPage_Help => RawResources.PropertiesPage_Help;
        
        public static string PropertiesPage_InstallParams => RawResources.PropertiesPage_InstallParams;
        
        public static string PropertiesPage_MoreInformation => RawResources.PropertiesPage_MoreInformation;
        
        public static string PropertiesPage_Quiet => RawResources.PropertiesPage_Quiet;
        
        public static string PropertiesPage_Required => RawResources.PropertiesPage_Required;
        
        public static string PropertiesPage_ResourceLocationIdParam => RawResources.PropertiesPage_ResourceLocationIdParam;
        
        public static string PropertiesPage_Usage => RawResources.PropertiesPage_Usage;
        
        public static string PrerequisitePage_CookiesDescription => RawResources.PrerequisitePage_CookiesDescription;
        
        public static string PrerequisitePage_CookiesTitle => RawResources.PrerequisitePage_CookiesTitle;
        
        public static string AuthenticationPage_ContactSupport => RawResources.AuthenticationPage_ContactSupport;
        
        public static string AuthenticationPage_ContactSupportUri => RawResources.AuthenticationPage_ContactSupportUri;
        
        public static string AuthenticationPage_ErrorMessage => RawResources.AuthenticationPage_ErrorMessage;
        
        public static string SignIn => RawResources.SignIn;
        
        public static string SignIntoCloud => RawResources.SignIntoCloud;
        
        public static string FailurePage_BelowDetails => RawResources.FailurePage_BelowDetails;
        
        public static string Less => RawResources.Less;
        
        public static string More => RawResources.More;
        
        public static string SignIntoCloudGov => RawResources.SignIntoCloudGov;
        
        public static string SignIntoCloudJapan => RawResources.SignIntoCloudJapan;
        
        public static string ConfigureProxy => RawResources.ConfigureProxy;
        
        public static string Connectivity_Failed => RawResources.Connectivity_Failed;
        
        public static string Connectivity_Success => RawResources.Connectivity_Success;
        
        public static string NoProxy => RawResources.NoProxy;
        
        public static string ProxyServer => RawResources.ProxyServer;
        
        public static string RunTestAgain => RawResources.RunTestAgain;
        
        public static string SeeDetails => RawResources.SeeDetails;
        
        public static string Welcome => RawResources.Welcome;
        
        public static string ProxyConfigured => RawResources.ProxyConfigured;
        
        public static string Clear_Settings => RawResources.Clear_Settings;
        
        public static string Cleared => RawResources.Cleared;
        
        public static string IPAddress_Port => RawResources.IPAddress_Port;
        
        public static string Proxy_Address_Port => RawResources.Proxy_Address_Port;
        
        public static string Proxy_Bypass_List => RawResources.Proxy_Bypass_List;
        
        public static string Proxy_Configuration => RawResources.Proxy_Configuration;
        
        public static string Proxy_Example => RawResources.Proxy_Example;
        
        public static string Proxy_Error => RawResources.Proxy_Error;
        
        public static string Proxy_Success => RawResources.Proxy_Success;
        
        public static string Proxy_Validation => RawResources.Proxy_Validation;
        
        public static string Proxy_Clear_Warning => RawResources.Proxy_Clear_Warning;
        
        public static string Proxy_Configuration_Title => RawResources.Proxy_Configuration_Title;
        
        public static string RemotePoshSdkInstalled => RawResources.RemotePoshSdkInstalled;
        
        public static string AddToList => RawResources.AddToList;
        
        public static string Actions => RawResources.Actions;
        
        public static string Status => RawResources.Status;
        
        public static string TestFeed => RawResources.TestFeed;
        
        public static string ClearFeed => RawResources.ClearFeed;
        
        public static string RunTests => RawResources.RunTests;
        
        public static string Verify => RawResources.Verify;
        
        public static string CCProxy_PageTitle => RawResources.CCProxy_PageTitle;
        
        public static string CCProxy_ReachabilityPage => RawResources.CCProxy_ReachabilityPage;
        
        public static string CCProxy_VerityAdConfigPage => RawResources.CCProxy_VerityAdConfigPage;
        
        public static string TrustedSites => RawResources.TrustedSites;
        
        public static string TrustedSites_Add => RawResources.TrustedSites_Add;
        
        public static string TrustedSites_Reset => RawResources.TrustedSites_Reset;
        
        public static string ConnectivityCheck => RawResources.ConnectivityCheck;
        
        public static string Proxy_TraceEvents => RawResources.Proxy_TraceEvents;
        
        public static string Proxy_List => RawResources.Proxy_List;
        
        public static string Proxy_List_Add => RawResources.Proxy_List_Add;
        
        public static string Bypass_List => RawResources.Bypass_List;
        
        public static string Bypass_List_Add => RawResources.Bypass_List_Add;
        
        public static string Bypass_List_Label => RawResources.Bypass_List_Label;
        
        public static string CC_Client_ID => RawResources.CC_Client_ID;
        
        public static string CC_Client_Secret => RawResources.CC_Client_Secret;
        
        public static string CC_Learn_More => RawResources.CC_Learn_More;
        
        public static string ADMisconfigCheck_Enable => RawResources.ADMisconfigCheck_Enable;
        
        /// <summary>
        ///   A strongly-typed resource class, for looking up localized strings, etc.
        /// </summary>
        [GeneratedCode("Obrotro.DevTools.ResXFileCodeGenerator.ResXFileCodeGeneratorExInternalStatic", "6.2.0.0")]
        [DebuggerNonUserCode]
        public sealed class RawResources {
            
            private RawResources() {
            }
            
            public static string ArgumentsAbsent => ResourceManager.GetString("ArgumentsAbsent", Culture);
            
            public static string AllComponentsAlreadyInstalled => ResourceManager.GetString("AllComponentsAlreadyInstalled", Culture);
            
            public static string AlreadyRunning => ResourceManager.GetString("AlreadyRunning", Culture);
            
            public static string AuthenticationPage_AuthenticationError => ResourceManager.GetString("AuthenticationPage_AuthenticationError", Culture);
            
            public static string CannotStartApplication => ResourceManager.GetString("CannotStartApplication", Culture);
            
            public static string CloseButtonText => ResourceManager.GetString("CloseButtonText", Culture);
            
            public static string ConfirmCancel => ResourceManager.GetString("ConfirmCancel", Culture);
            
            public static string ConfirmUninstall => ResourceManager.GetString("ConfirmUninstall", Culture);
            
            public static string ConflictingBundle => ResourceManager.GetString("ConflictingBundle", Culture);
            
            public static string CustomerPage_CustomerNameLabel => ResourceManager.GetString("CustomerPage_CustomerNameLabel", Culture);
            
            public static string CustomerPage_SelectCustomerLabel => ResourceManager.GetString("CustomerPage_SelectCustomerLabel", Culture);
            
            public static string CustomerPage_EmptyCustomerNameError => ResourceManager.GetString("CustomerPage_EmptyCustomerNameError", Culture);
            
            public static string CustomerPage_NoCustomersFound => ResourceManager.GetString("CustomerPage_NoCustomersFound", Culture);
            
            public static string CustomerPage_AccessDenied => ResourceManager.GetString("CustomerPage_AccessDenied", Culture);
            
            public static string EulaPage_AcceptButtonText => ResourceManager.GetString("EulaPage_AcceptButtonText", Culture);
            
            public static string EulaPage_InstructionText => ResourceManager.GetString("EulaPage_InstructionText", Culture);
            
            public static string FailurePage_ComponentsInstalled => ResourceManager.GetString("FailurePage_ComponentsInstalled", Culture);
            
            public static string FailurePage_InstallationFailed => ResourceManager.GetString("FailurePage_InstallationFailed", Culture);
            
            public static string FailurePage_InstructionText => ResourceManager.GetString("FailurePage_InstructionText", Culture);
            
            public static string FailurePage_InstructionTextCanceled => ResourceManager.GetString("FailurePage_InstructionTextCanceled", Culture);
            
            public static string FailurePage_RollbackFailed => ResourceManager.GetString("FailurePage_RollbackFailed", Culture);
            
            public static string FailurePage_ShowInstallLogButtonText => ResourceManager.GetString("FailurePage_ShowInstallLogButtonText", Culture);
            
            public static string FailurePage_ShowRollbackLogButtonText => ResourceManager.GetString("FailurePage_ShowRollbackLogButtonText", Culture);
            
            public static string FinishButtonText => ResourceManager.GetString("FinishButtonText", Culture);
            
            public static string LaunchActionNotSupported => ResourceManager.GetString("LaunchActionNotSupported", Culture);
            
            public static string NewerVersionInstalled => ResourceManager.GetString("NewerVersionInstalled", Culture);
            
            public static string ProgressPage_Acquiring => ResourceManager.GetString("ProgressPage_Acquiring", Culture);
            
            public static string ProgressPage_Applying => ResourceManager.GetString("ProgressPage_Applying", Culture);
            
            public static string ProgressPage_Installing => ResourceManager.GetString("ProgressPage_Installing", Culture);
            
            public static string ProgressPage_InstructionText => ResourceManager.GetString("ProgressPage_InstructionText", Culture);
            
            public static string RestartPending => ResourceManager.GetString("RestartPending", Culture);
            
            public static string SuccessPage_InstructionText => ResourceManager.GetString("SuccessPage_InstructionText", Culture);
            
            public static string SuccessPage_RestartRequired => ResourceManager.GetString("SuccessPage_RestartRequired", Culture);
            
            public static string SuccessPage_Succeeded => ResourceManager.GetString("SuccessPage_Succeeded", Culture);
            
            public static string SummaryPage_InstructionText => ResourceManager.GetString("SummaryPage_InstructionText", Culture);
            
            public static string Title => ResourceManager.GetString("Title", Culture);
            
            public static string TitleFull => ResourceManager.GetString("TitleFull", Culture);
            
            public static string Uninstall_HeaderSubtitle => ResourceManager.GetString("Uninstall_HeaderSubtitle", Culture);
            
            public static string Uninstall_HeaderTitle => ResourceManager.GetString("Uninstall_HeaderTitle", Culture);
            
            public static string UnsupportedUpgrade => ResourceManager.GetString("UnsupportedUpgrade", Culture);
            
            public static string UpgradeMessage => ResourceManager.GetString("UpgradeMessage", Culture);
            
            public static string NoCustomerPage_InstructionText => ResourceManager.GetString("NoCustomerPage_InstructionText", Culture);
            
            public static string NoCustomerPage_NoCustomer => ResourceManager.GetString("NoCustomerPage_NoCustomer", Culture);
            
            public static string NoCustomerPage_NoResourceLocation => ResourceManager.GetString("NoCustomerPage_NoResourceLocation", Culture);
            
            public static string PrerequisitePage_InstructionText => ResourceManager.GetString("PrerequisitePage_InstructionText", Culture);
            
            public static string UnsupportedInstall => ResourceManager.GetString("UnsupportedInstall", Culture);
            
            public static string UnsupportedUninstallDuringUpgrade => ResourceManager.GetString("UnsupportedUninstallDuringUpgrade", Culture);
            
            public static string CustomerPage_LocationLabel => ResourceManager.GetString("CustomerPage_LocationLabel", Culture);
            
            public static string CustomerPage_SelectLocationLabel => ResourceManager.GetString("CustomerPage_SelectLocationLabel", Culture);
            
            public static string CustomerPage_Select => ResourceManager.GetString("CustomerPage_Select", Culture);
            
            public static string CancelButtonText => ResourceManager.GetString("CancelButtonText", Culture);
            
            public static string InstallButtonText => ResourceManager.GetString("InstallButtonText", Culture);
            
            public static string AcceptButtonText => ResourceManager.GetString("AcceptButtonText", Culture);
            
            public static string RejectButtonText => ResourceManager.GetString("RejectButtonText", Culture);
            
            public static string SaveButtonText => ResourceManager.GetString("SaveButtonText", Culture);
            
            public static string OkButtonText => ResourceManager.GetString("OkButtonText", Culture);
            
            public static string UninstallFailed => ResourceManager.GetString("UninstallFailed", Culture);
            
            public static string UnsupportedUser => ResourceManager.GetString("UnsupportedUser", Culture);
            
            public static string NoCustomerPage_Embargo => ResourceManager.GetString("NoCustomerPage_Embargo", Culture);
            
            public static string NoCustomerPage_EmbargoInstructionHeader => ResourceManager.GetString("NoCustomerPage_EmbargoInstructionHeader", Culture);
            
            public static string NoCustomerPage_EmbargoLearnMore => ResourceManager.GetString("NoCustomerPage_EmbargoLearnMore", Culture);
            
            public static string NoCustomerPage_EmbargoLearnMoreUri => ResourceManager.GetString("NoCustomerPage_EmbargoLearnMoreUri", Culture);
            
            public static string ContactSupport => ResourceManager.GetString("ContactSupport", Culture);
            
            public static string EulaPage_FinishButtonText => ResourceManager.GetString("EulaPage_FinishButtonText", Culture);
            
            public static string EulaPage_HeaderTitle => ResourceManager.GetString("EulaPage_HeaderTitle", Culture);
            
            public static string RetryButtonText => ResourceManager.GetString("RetryButtonText", Culture);
            
            public static string EulaRetryPage_HeaderTitle => ResourceManager.GetString("EulaRetryPage_HeaderTitle", Culture);
            
            public static string EulaRetryPage_InstructionText => ResourceManager.GetString("EulaRetryPage_InstructionText", Culture);
            
            public static string StartConnectivityTest => ResourceManager.GetString("StartConnectivityTest", Culture);
            
            public static string PropertiesPage_HeaderText => ResourceManager.GetString("PropertiesPage_HeaderText", Culture);
            
            public static string UnsupportedVersion => ResourceManager.GetString("UnsupportedVersion", Culture);
            
            public static string PropertiesPage_AcceptTosParam => ResourceManager.GetString("PropertiesPage_AcceptTosParam", Culture);
            
            public static string PropertiesPage_ClientIdParam => ResourceManager.GetString("PropertiesPage_ClientIdParam", Culture);
            
            public static string PropertiesPage_ClientSecretParam => ResourceManager.GetString("PropertiesPage_ClientSecretParam", Culture);
            
            public static string PropertiesPage_ConfigParams => ResourceManager.GetString("PropertiesPage_ConfigParams", Culture);
            
            public static string PropertiesPage_CustomerParam => ResourceManager.GetString("PropertiesPage_CustomerParam", Culture);
            
            public static string PropertiesPage_Help => ResourceManager.GetString("PropertiesPage_Help", Culture);
            
            public static string PropertiesPage_InstallParams => ResourceManager.GetString("PropertiesPage_InstallParams", Culture);
            
            public static string PropertiesPage_MoreInformation => ResourceManager.GetString("PropertiesPage_MoreInformation", Culture);
            
            public static string PropertiesPage_Quiet => ResourceManager.GetString("PropertiesPage_Quiet", Culture);
            
            public static string PropertiesPage_Required => ResourceManager.GetString("PropertiesPage_Required", Culture);
            
            public static string PropertiesPage_ResourceLocationIdParam => ResourceManager.GetString("PropertiesPage_ResourceLocationIdParam", Culture);
            
            public static string PropertiesPage_Usage => ResourceManager.GetString("PropertiesPage_Usage", Culture);
            
            public static string PrerequisitePage_CookiesDescription => ResourceManager.GetString("PrerequisitePage_CookiesDescription", Culture);
            
            public static string PrerequisitePage_CookiesTitle => ResourceManager.GetString("PrerequisitePage_CookiesTitle", Culture);
            
            public static string AuthenticationPage_ContactSupport => ResourceManager.GetString("AuthenticationPage_ContactSupport", Culture);
            
            public static string AuthenticationPage_ContactSupportUri => ResourceManager.GetString("AuthenticationPage_ContactSupportUri", Culture);
            
            public static string AuthenticationPage_ErrorMessage => ResourceManager.GetString("AuthenticationPage_ErrorMessage", Culture);
            
            public static string SignIn => ResourceManager.GetString("SignIn", Culture);
            
            public static string SignIntoCloud => ResourceManager.GetString("SignIntoCloud", Culture);
            
            public static string FailurePage_BelowDetails => ResourceManager.GetString("FailurePage_BelowDetails", Culture);
            
            public static string Less => ResourceManager.GetString("Less", Culture);
            
            public static string More => ResourceManager.GetString("More", Culture);
            
            public static string SignIntoCloudGov => ResourceManager.GetString("SignIntoCloudGov", Culture);
            
            public static string SignIntoCloudJapan => ResourceManager.GetString("SignIntoCloudJapan", Culture);
            
            public static string ConfigureProxy => ResourceManager.GetString("ConfigureProxy", Culture);
            
            public static string Connectivity_Failed => ResourceManager.GetString("Connectivity_Failed", Culture);
            
            public static string Connectivity_Success => ResourceManager.GetString("Connectivity_Success", Culture);
            
            public static string NoProxy => ResourceManager.GetString("NoProxy", Culture);
            
            public static string ProxyServer => ResourceManager.GetString("ProxyServer", Culture);
            
            public static string RunTestAgain => ResourceManager.GetString("RunTestAgain", Culture);
            
            public static string SeeDetails => ResourceManager.GetString("SeeDetails", Culture);
            
            public static string Welcome => ResourceManager.GetString("Welcome", Culture);
            
            public static string ProxyConfigured => ResourceManager.GetString("ProxyConfigured", Culture);
            
            public static string Clear_Settings => ResourceManager.GetString("Clear_Settings", Culture);
            
            public static string Cleared => ResourceManager.GetString("Cleared", Culture);
            
            public static string IPAddress_Port => ResourceManager.GetString("IPAddress_Port", Culture);
            
            public static string Proxy_Address_Port => ResourceManager.GetString("Proxy_Address_Port", Culture);
            
            public static string Proxy_Bypass_List => ResourceManager.GetString("Proxy_Bypass_List", Culture);
            
            public static string Proxy_Configuration => ResourceManager.GetString("Proxy_Configuration", Culture);
            
            public static string Proxy_Example => ResourceManager.GetString("Proxy_Example", Culture);
            
            public static string Proxy_Error => ResourceManager.GetString("Proxy_Error", Culture);
            
            public static string Proxy_Success => ResourceManager.GetString("Proxy_Success", Culture);
            
            public static string Proxy_Validation => ResourceManager.GetString("Proxy_Validation", Culture);
            
            public static string Proxy_Clear_Warning => ResourceManager.GetString("Proxy_Clear_Warning", Culture);
            
            public static string Proxy_Configuration_Title => ResourceManager.GetString("Proxy_Configuration_Title", Culture);
            
            public static string RemotePoshSdkInstalled => ResourceManager.GetString("RemotePoshSdkInstalled", Culture);
            
            public static string AddToList => ResourceManager.GetString("AddToList", Culture);
            
            public static string Actions => ResourceManager.GetString("Actions", Culture);
            
            public static string Status => ResourceManager.GetString("Status", Culture);
            
            public static string TestFeed => ResourceManager.GetString("TestFeed", Culture);
            
            public static string ClearFeed => ResourceManager.GetString("ClearFeed", Culture);
            
            public static string RunTests => ResourceManager.GetString("RunTests", Culture);
            
            public static string Verify => ResourceManager.GetString("Verify", Culture);
            
            public static string CCProxy_PageTitle => ResourceManager.GetString("CCProxy_PageTitle", Culture);
            
            public static string CCProxy_ReachabilityPage => ResourceManager.GetString("CCProxy_ReachabilityPage", Culture);
            
            public static string CCProxy_VerityAdConfigPage => ResourceManager.GetString("CCProxy_VerityAdConfigPage", Culture);
            
            public static string TrustedSites => ResourceManager.GetString("TrustedSites", Culture);
            
            public static string TrustedSites_Add => ResourceManager.GetString("TrustedSites_Add", Culture);
            
            public static string TrustedSites_Reset => ResourceManager.GetString("TrustedSites_Reset", Culture);
            
            public static string ConnectivityCheck => ResourceManager.GetString("ConnectivityCheck", Culture);
            
            public static string Proxy_TraceEvents => ResourceManager.GetString("Proxy_TraceEvents", Culture);
            
            public static string Proxy_List => ResourceManager.GetString("Proxy_List", Culture);
            
            public static string Proxy_List_Add => ResourceManager.GetString("Proxy_List_Add", Culture);
            
            public static string Bypass_List => ResourceManager.GetString("Bypass_List", Culture);
            
            public static string Bypass_List_Add => ResourceManager.GetString("Bypass_List_Add", Culture);
            
            public static string Bypass_List_Label => ResourceManager.GetString("Bypass_List_Label", Culture);
            
            public static string CC_Client_ID => ResourceManager.GetString("CC_Client_ID", Culture);
            
            public static string CC_Client_Secret => ResourceManager.GetString("CC_Client_Secret", Culture);
            
            public static string CC_Learn_More => ResourceManager.GetString("CC_Learn_More", Culture);
            
            public static string ADMisconfigCheck_Enable => ResourceManager.GetString("ADMisconfigCheck_Enable", Culture);
            
            public static string Initial_Connectivity_Running => ResourceManager.GetString("Initial_Connectivity_Running", Culture);
            
            public static string Initial_Connectivity_Success => ResourceManager.GetString("Initial_Connectivity_Success", Culture);
            
            public static string Initial_Connectivity_Failed => ResourceManager.GetString("Initial_Connectivity_Failed", Culture);
            
            public static string Resource_Check_Success => ResourceManager.GetString("Resource_Check_Success", Culture);
            
            public static string Resource_Check_Warning => ResourceManager.GetString("Resource_Check_Warning", Culture);
            
            public static string Connector_Resources_Data => ResourceManager.GetString("Connector_Resources_Data", Culture);
        }
    }
}
