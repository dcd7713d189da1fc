/*
 * Holds the known service names as string constants, and reflection gathers their values into a
 * static lookup that IsValid and GetNames read. Validation checks against the constant values, not
 * the field names, and ignores case. Adding or renaming a constant changes what counts as valid
 * with no other edit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.CloudServices.ServiceRuntime.Routing
{
    public static class ServiceNames
    {
        /// <summary>
        /// Every value must be unique across the class, because the lookup built below is keyed by
        /// value.
        /// </summary>
        public const String AccessControl = "AccessControl";
        public const String AgentHub = "AgentHub";
        public const String AgentHubWorker = "AgentHubWorker";
        public const String Aggregation = "Aggregation";
        public const String AggregationWorker = "AggregationWorker";
        public const String BlackBoxMonitor = "BlackBoxMonitor";
        public const String CanaryServices = "CanaryServices";
        public const String CanaryCloud = "CanaryCloud";
        public const String CloudLibrary = "CloudLibrary";
        public const String CloudLicense = "CloudLicense";
        public const String Core = "Core";
        public const String CoreWorker = "CoreWorker";
        public const String CredentialWallet = "CredentialWallet";
        public const String Cws = "Cws";
        public const String CwsWorker = "CwsWorker";
        /// <summary>
        /// The field name and its value differ here. IsValid accepts "DelegatedAdministration" but
        /// rejects "DelegatedAdmin", since only the values are collected.
        /// </summary>
        public const String DelegatedAdmin = "DelegatedAdministration";
        public const String DelegatedAdministrationWorker = "DelegatedAdministrationWorker";
        public const String DemoResourceProvider = "DemoResourceProvider";
        public const String Directory = "Directory";
        public const String FasHub = "FasHub";
        public const String Features = "Features";
        public const String HealthDataAlertStore = "HealthDataAlertStore";
        public const String HealthDataRequestWorker = "HealthDataRequestWorker";
        public const String HealthDataStatusManager = "HealthDataStatusManager";
        public const String HealthDataStore = "HealthDataStore";
        public const String HeartbeatWorker = "HeartbeatWorker";
        public const String Identity = "Identity";
        public const String IdentityMonitorWorker = "IdentityMonitorWorker";
        public const String Licensing = "Licensing";
        public const String LicensingWorker = "LicensingWorker";
        public const String MediaStorage = "MediaStorage";
        public const String Messaging = "Messaging";
        public const String MessagingWorker = "MessagingWorker";
        public const String MockConnector = "MockConnector";
        public const String MockResourceProvider = "MockResourceProvider";
        public const String Notifications = "Notifications";
        public const String NotificationsWorker = "NotificationsWorker";
        public const String Nps = "Nps";
        public const String NpsWorker = "NpsWorker";
        public const String OnboardingApi = "OnboardingApi";
        public const String OrdersApi = "OrdersApi";
        public const String Office365 = "Office365";
        public const String Partner = "Partner";
        public const String RateCard = "RateCard";
        public const String ReceiverDemo = "ReceiverDemo";
        public const String Registry = "Registry";
        public const String Releases = "Releases";
        public const String ServiceProfiles = "ServiceProfiles";
        public const String SettingsManager = "SettingsManager";
        public const String StoreFrontConfiguration = "StoreFrontConfiguration";
        public const String StoreFrontWorker = "StoreFrontWorker";
        public const String TemplateLibrary = "TemplateLibrary";
        public const String ResourceLocationManagement = "ResourceLocationManagement";
        public const String Ticketing = "Ticketing";
        public const String Trust = "Trust";
        public const String Webhooks = "Webhooks";
        public const String WebHooksWorker = "WebHooksWorker";
        public const String WebRelay = "WebRelay";
        public const String WorkersManager = "WorkersManager";

        /// <summary>
        /// GetFields with no flags returns only public fields, which here are exactly the
        /// constants, so this private dictionary is not included. ToDictionary throws on a repeated
        /// key. A new constant whose string already exists would therefore make the type
        /// initializer fail, and every member of this class would then be unusable.
        /// </summary>
        static readonly Dictionary<string, string> ServiceNameDictionary = typeof(ServiceNames).GetFields()
            .Select(p => p.GetValue(null).ToString()).ToDictionary(v => v, v => v);

        /// <summary>
        /// Determine is the name passed is a valid CWS service name.
        /// </summary>
        /// <param name="service">The service name</param>
        /// <returns>true if the service name is valid.</returns>
        public static bool IsValid(string service)
        {
            // A null name throws rather than returning false. An empty string matches nothing and
            // returns false.
            if (service == null)
                throw new System.ArgumentNullException(nameof(service));
            // This is a linear scan with an ordinal case-insensitive comparison, so "directory"
            // and "DIRECTORY" both match "Directory". The dictionary's key lookup is not used
            // here.
            return GetNames().Any(v => v.Equals(service, System.StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Returns the list of know CWS services
        /// </summary>
        public static IEnumerable<string> GetNames()
        {
            // This returns the dictionary's live value collection, holding one entry per constant,
            // rather than a copy.
            return ServiceNameDictionary.Values;
        }
    }
}
