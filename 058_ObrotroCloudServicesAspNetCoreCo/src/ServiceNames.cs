/*
 * Lists known service names as public string constants and uses reflection to gather them into a
 * dictionary the first time IsValid or GetNames is called. GetNames returns that dictionary's
 * values, and IsValid checks a name against them without regard to case. Any public field added to
 * the class joins the set automatically. Each value is its own key, so two constants with the same
 * value would make ToDictionary throw inside the static constructor, and the first call to either
 * method would then fail with a TypeInitializationException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Obrotro.CloudServices.AspNetCore.Common
{
    /// <summary>
    /// Obrotro Cloud Service names (these are the Websites instance names)
    /// </summary>
    public static class ServiceNames
    {
        /// <summary>
        /// Contains the service names dictionary.
        /// </summary>
        private static readonly Dictionary<string, string> ServiceNameDictionary;

        // Resolve the service names at once
        static ServiceNames()
        {
            // GetFields with no binding flags returns only public fields, so the private
            // ServiceNameDictionary is skipped. GetValue(null) works because every public field is
            // a const and therefore static. The collected items are field values, not field names:
            // for example, DelegatedAdmin adds the string DelegatedAdministration.
            ServiceNameDictionary = typeof(ServiceNames)
                .GetFields()
                .Select(p => p.GetValue(null).ToString())
                .ToDictionary(v => v, v => v);
        }

        /// <summary>
        /// A const value is substituted wherever it is used, so reading one of these fields does
        /// not by itself run the static constructor. Only calls to IsValid or GetNames do.
        /// </summary>
        public const string AccessControl = "AccessControl";
        public const string ActiveUse = "ActiveUse";
        public const string ActiveUseWorker = "ActiveUseWorker";
        public const string Administrators = "Administrators";
        public const string AdministratorsWorker = "AdministratorsWorker";
        public const string AgentHub = "AgentHub";
        public const string AgentHubWorker = "AgentHubWorker";
        public const string Aggregation = "Aggregation";
        public const string AggregationWorker = "AggregationWorker";
        public const string Analytics = "Analytics";
        public const string AspNetCoreReferenceService = "AspNetCoreReferenceService";
        public const string AspNetCoreReferenceServiceWorker = "AspNetCoreReferenceServiceWorker";
        public const string BlackBoxMonitor = "BlackBoxMonitor";
        public const string CanaryCloud = "CanaryCloud";
        public const string CanaryServices = "CanaryServices";
        public const string CcpDataWorker = "CcpDataWorker";
        public const string CloudLibrary = "CloudLibrary";
        public const string CloudLibraryWorker = "CloudLibraryWorker";
        public const string CloudLicense = "CloudLicense";
        public const string CloudLicenseCalculationWorker = "CloudLicenseCalculationWorker";
        public const string CloudLicenseManagerWorker = "CloudLicenseManagerWorker";
        public const string CloudLicenseStatisticsWorker = "CloudLicenseStatisticsWorker";
        public const string Console = "Console"; // Technically a site, not a service - but needs to be in the list
        public const string ConnectorGateway = "ConnectorGateway";
        public const string Core = "Core";
        public const string CoreWorker = "CoreWorker";
        public const string CredentialWallet = "CredentialWallet";
        public const string CredentialWalletWorker = "CredentialWalletWorker";
        public const string Customers = "Customers";
        public const string CustomersWorker = "CustomersWorker";
        public const string Cws = "Cws";
        public const string CwsWorker = "CwsWorker";
        /// <summary>
        /// The field name differs from its value here. Validation goes by the value, so
        /// IsValid("DelegatedAdmin") returns false and IsValid("DelegatedAdministration") returns
        /// true.
        /// </summary>
        public const string DelegatedAdmin = "DelegatedAdministration";
        public const string DelegatedAdministrationWorker = "DelegatedAdministrationWorker";
        public const string DemoResourceProvider = "DemoResourceProvider";
        public const string Deployment = "Deployment";
        public const string Directory = "Directory";
        public const string Doorway = "Doorway"; // nginx load balancer
        public const string Encryption = "Encryption";
        public const string FasHub = "FasHub";
        public const string FasHubWorker = "FasHubWorker";
        public const string Features = "Features";
        public const string Gateway = "Gateway";
        public const string HealthDataAlertStore = "HealthDataAlertStore";
        public const string HealthDataRequestWorker = "HealthDataRequestWorker";
        public const string HealthDataStatusManager = "HealthDataStatusManager";
        public const string HealthDataStore = "HealthDataStore";
        public const string HealthDataWorker = "HealthDataWorker";
        public const string HeartbeatWorker = "HeartbeatWorker";
        public const string Identity = "Identity";
        public const string IdentityMigrator = "IdentityMigrator";
        public const string IdentityMonitor = "IdentityMonitor";
        public const string IdentityMonitorWorker = "IdentityMonitorWorker";
        public const string Insights = "Insights";
        public const string InsightsWorker = "InsightsWorker";
        public const string LaunchDarkly = "LaunchDarkly";
        public const string Licensing = "Licensing";
        public const string LicensingConsole = "LicensingConsole";
        public const string LicensingManagerWorker = "LicensingManagerWorker";
        public const string LicensingWorker = "LicensingWorker";
        public const string LoggerWorker = "LoggerWorker";
        public const string LUIDashboard = "LUIDashboard";
        public const string LuiVerificationWorker = "LuiVerificationWorker";
        public const string MediaStorage = "MediaStorage";
        public const string Messaging = "Messaging";
        public const string MessagingWorker = "MessagingWorker";
        public const string MeteringCalculation = "MeteringCalculation";
        public const string MeteringCalculationWorker = "MeteringCalculationWorker";
        /// <summary>
        /// The Mock entries are ordinary constants, and IsValid accepts them like any other name.
        /// </summary>
        public const string MockClarity = "MockClarity";
        public const string MockCloudNet = "MockCloudNet";
        public const string MockConnector = "MockConnector";
        public const string MockLifecycleManagement = "MockLifecycleManagement";
        public const string MockResourceProvider = "MockResourceProvider";
        public const string MockShareFile = "MockShareFile";
        public const string MockXenDesktop = "MockXenDesktop";
        public const string MockXenMobile = "MockXenMobile";
        public const string Nps = "Nps";
        public const string NpsWorker = "NpsWorker";
        public const string Notifications = "Notifications";
        public const string NotificationsWorker = "NotificationsWorker";
        public const string Office365 = "Office365";
        public const string Office365Console = "Office365Console"; // Technically a site, not a service - but needs to be in the list
        public const string Onboarding = "Onboarding";
        public const string OnboardingApi = "OnboardingApi";
        public const string OrdersApi = "OrdersApi";
        public const string OrdersWorker = "OrdersWorker";
        public const string Partner = "Partner";
        public const string PartnerWorker = "PartnerWorker";
        public const string Pathway = "Pathway"; // Technially an IIS site, but needs to be in the list
        public const string PlatformServiceKeysRegistrations = "PlatformServiceKeysRegistrations";
        public const string PolicySets = "PolicySets";
        public const string RateCard = "RateCard";
        public const string RateCardWorker = "RateCardWorker";
        public const string ReceiverDemo = "ReceiverDemo";
        public const string Registry = "Registry";
        public const string Releases = "Releases";
        public const string ReleasesApi = "ReleasesApi";
        public const string ResourceLocationManagement = "ResourceLocationManagement";
        public const string ResourceProviders = "ResourceProviders";
        public const string Scheduler = "Scheduler";
        public const string SchedulerWorker = "SchedulerWorker";
        public const string SelfServiceAdminOnboarding = "SelfServiceAdminOnboarding";
        public const string SelfServiceAdminOnboardingWorker = "SelfServiceAdminOnboardingWorker";
        public const string ServicePrincipals = "ServicePrincipals";
        public const string ServiceProfiles = "ServiceProfiles";
        public const string SettingsManager = "SettingsManager";
        public const string StoreFrontConfiguration = "StoreFrontConfiguration";
        public const string StoreFrontWorker = "StoreFrontWorker";
        public const string SystemLog = "SystemLog";
        public const string TemplateLibrary = "TemplateLibrary";
        public const string Ticketing = "Ticketing";
        public const string Trust = "Trust";
        public const string VanityDomain = "VanityDomain";
        public const string VanityDomainProxy = "VanityDomainProxy";
        public const string VanityDomainWorker = "VanityDomainWorker";
        public const string Webhooks = "Webhooks";
        /// <summary>
        /// This is cased differently from Webhooks. IsValid ignores case, so "webhooksworker" and
        /// "WebhooksWorker" are both accepted.
        /// </summary>
        public const string WebHooksWorker = "WebHooksWorker";
        public const string WebRelay = "WebRelay";
        public const string WebStudioService = "WebStudioService";
        public const string WorkersManager = "WorkersManager";

        /// <summary>
        /// Method to check if the given service name is valid
        /// </summary>
        /// <param name="service">
        /// Service name to validate
        /// </param>
        /// <returns>
        /// Returns true if is a valid service
        /// </returns>
        public static bool IsValid(string service)
        {
            // A null name throws instead of returning false. An empty or whitespace string passes
            // this check and returns false below, because no constant is empty or whitespace.
            if (service == null)
            {
                // nameof keeps the parameter name in the exception in step with the signature.
                throw new System.ArgumentNullException(nameof(service));
            }

            // Scans every value instead of doing a key lookup, because the dictionary uses the
            // default case-sensitive comparer and a key lookup would reject "core". With
            // OrdinalIgnoreCase, "core" matches Core and returns true, while "Core " with a
            // trailing space matches nothing and returns false.
            return GetNames().Any(v => v.Equals(service, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Method to return the service names enumerable.
        /// </summary>
        /// <returns>
        /// Collection of service names define here.
        /// </returns>
        public static IEnumerable<string> GetNames()
        {
            // Returns the dictionary's Values collection itself as an IEnumerable. Its order
            // follows the dictionary's enumeration and is not promised to match declaration order.
            // Nothing writes to the dictionary after the static constructor, so repeated calls
            // yield the same set.
            return ServiceNameDictionary.Values;
        }
    }
}
