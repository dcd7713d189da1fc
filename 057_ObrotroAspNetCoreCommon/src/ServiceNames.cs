/*
 * Declares service names as public string constants and collects their values by reflection into a
 * lookup table the first time the class is initialised. GetNames exposes those values, and IsValid
 * checks a caller's string against them while ignoring case. Code that reads a constant directly
 * gets the inlined literal and does not trigger the reflection step. Only IsValid and GetNames
 * depend on it.
 */
namespace Obrotro.AspNetCore.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class ServiceNames
    {
        public const string AccessControl = "AccessControl";

        public const string ActiveUse = "ActiveUse";

        public const string ActiveUseWorker = "ActiveUseWorker";

        public const string Administrators = "Administrators";

        public const string AdministratorsWorker = "AdministratorsWorker";

        public const string AgentHub = "AgentHub";

        public const string AgentHubWorker = "AgentHubWorker";

        public const string Aggregation = "Aggregation";

        public const string AggregationWorker = "AggregationWorker";

        public const string AspNetCoreReferenceService = "AspNetCoreReferenceService";

        public const string AspNetCoreReferenceServiceWorker = "AspNetCoreReferenceServiceWorker";

        public const string BlackBoxMonitor = "BlackBoxMonitor";

        public const string CanaryServices = "CanaryServices";

        public const string CanaryCloud = "CanaryCloud";

        public const string CcpDataWorker = "CcpDataWorker";

        public const string CloudLibrary = "CloudLibrary";

        public const string CloudLibraryWorker = "CloudLibraryWorker";

        public const string CloudLicense = "CloudLicense";

        public const string CloudLicenseCalculationWorker = "CloudLicenseCalculationWorker";

        public const string CloudLicenseManagerWorker = "CloudLicenseManagerWorker";

        public const string CloudLicenseStatisticsWorker = "CloudLicenseStatisticsWorker";

        public const string Console = "Console";

        public const string Core = "Core";

        public const string CoreWorker = "CoreWorker";

        public const string CredentialWallet = "CredentialWallet";

        public const string Customers = "Customers";

        public const string Cws = "Cws";

        public const string CwsWorker = "CwsWorker";

        /// <summary>
        /// The field name and its value differ: IsValid and GetNames see only
        /// "DelegatedAdministration", so IsValid("DelegatedAdmin") returns false.
        /// </summary>
        public const string DelegatedAdmin = "DelegatedAdministration";

        public const string DelegatedAdministrationWorker = "DelegatedAdministrationWorker";

        public const string DemoResourceProvider = "DemoResourceProvider";

        public const string Directory = "Directory";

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

        public const string IdentityMonitorWorker = "IdentityMonitorWorker";

        public const string InsightsWorker = "InsightsWorker";

        public const string Licensing = "Licensing";

        public const string LicensingConsole = "LicensingConsole";

        public const string LicensingWorker = "LicensingWorker";

        public const string LicensingManagerWorker = "LicensingManagerWorker";

        public const string LaunchDarkly = "LaunchDarkly";

        public const string LoggerWorker = "LoggerWorker";

        public const string LUIDashboard = "LUIDashboard";

        public const string LuiVerificationWorker = "LuiVerificationWorker";

        public const string MediaStorage = "MediaStorage";

        public const string Messaging = "Messaging";

        public const string MessagingWorker = "MessagingWorker";

        public const string MeteringCalculation = "MeteringCalculation";

        public const string MeteringCalculationWorker = "MeteringCalculationWorker";

        public const string MockConnector = "MockConnector";

        public const string MockResourceProvider = "MockResourceProvider";

        public const string Notifications = "Notifications";

        public const string NotificationsWorker = "NotificationsWorker";

        public const string Nps = "Nps";

        public const string NpsWorker = "NpsWorker";

        public const string Onboarding = "Onboarding";

        public const string OnboardingApi = "OnboardingApi";

        public const string OrdersApi = "OrdersApi";

        public const string OrdersWorker = "OrdersWorker";

        public const string Office365 = "Office365";

        public const string Partner = "Partner";

        public const string PartnerWorker = "PartnerWorker";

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

        public const string WebHooksWorker = "WebHooksWorker";

        public const string WebRelay = "WebRelay";

        public const string WorkersManager = "WorkersManager";

        /// <summary>
        /// GetFields() with no binding flags returns public fields, which includes every public
        /// const but not this private field. GetValue(null) works because consts are static. Each
        /// value is used as both key and value. If a new constant repeats an existing value,
        /// ToDictionary throws during static initialisation, and the first call to IsValid or
        /// GetNames then fails with a TypeInitializationException. Keys use the default
        /// case-sensitive comparer, so two values that differ only in case would both be kept.
        /// </summary>
        private static readonly Dictionary<string, string> ServiceNameDictionary =
            typeof(ServiceNames)
            .GetFields()
            .Select(p => p.GetValue(null).ToString())
            .ToDictionary(v => v, v => v);

        /// <summary>
        /// A null argument throws. Otherwise the method scans every value with an ordinal,
        /// case-insensitive comparison instead of a dictionary lookup, so the cost grows with the
        /// number of constants. For example, "core" and "CORE" both match "Core", and "" matches
        /// nothing.
        /// </summary>
        public static bool IsValid(string service)
        {
            if (service == null)
            {
                throw new ArgumentNullException(nameof(service));
            }

            return GetNames().Any(v => v.Equals(service, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns the dictionary's value collection directly rather than a copy. Dictionary does
        /// not guarantee enumeration order, so callers should not rely on declaration order.
        /// </summary>
        public static IEnumerable<string> GetNames()
        {
            return ServiceNameDictionary.Values;
        }
    }
}
