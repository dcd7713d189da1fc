using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Obrotro.CloudServices.ServiceRuntime.Configuration
{
    /// <summary>
    /// Service configuration class to represent access to all config values
    /// </summary>
    public sealed class ServiceConfiguration
    {
        /// <summary>
        /// Singleton instance of the service configuration class
        /// </summary>
        private static volatile ServiceConfiguration _serviceConfigurationInstance;

        /// <summary>
        /// Guards only the first creation of the singleton.
        /// </summary>
        private static readonly object _constructLock = new object();

        /// <summary>
        /// One shared lock object, handed out by GetServiceContextLock.
        /// </summary>
        private static readonly object _apiServiceContextLock = new object();

        /// <summary>
        /// Gets the only singleton instance for the service configuration 
        /// </summary>
        public static ServiceConfiguration Instance
        {
            get
            {
                // Double-checked locking; the field is volatile so other threads see the finished
                // instance.
                if (_serviceConfigurationInstance == null)
                {
                    lock (_constructLock)
                    {
                        if (_serviceConfigurationInstance == null)
                        {
                            _serviceConfigurationInstance = new ServiceConfiguration();
                        }
                    }
                }

                return _serviceConfigurationInstance;
            }
        }

        /// <summary>
        /// Gets/sets the service configuration resolver type.
        /// </summary>
        /// <exception cref="ArgumentException">type doesn't implement IServiceConfiguration.</exception>
        public Type ServiceConfigurationResolverType
        {
            get
            {
                return _serviceConfigurationResolverType;
            }

            set
            {
                // Null is allowed and turns every setting lookup into null or the default.
                if (value != null && !value.GetInterfaces().Contains(typeof(IServiceConfiguration)))
                {
                    throw new ArgumentException("Type doesn't implements IServiceConfiguration");
                }

                // Changing the type does not drop an existing resolver; ResetResolver must be
                // called for it to take effect.
                _serviceConfigurationResolverType = value;
            }
        }

        /// <summary>
        /// Gets/Sets the type to resolve the service configuration
        /// </summary>
        private Type _serviceConfigurationResolverType = typeof(CloudServiceServiceConfiguration);

        /// <summary>
        /// Gets the resolver from the ServiceConfigurationResolverType when invoked
        /// </summary>
        public IServiceConfiguration Resolver => _resolver ?? InitServiceConfigurationResolver();

        /// <summary>
        /// Resets the resolver to null.
        /// </summary>
        public void ResetResolver()
        {
            // The cached service name is cleared too since it came from the old resolver.
            _resolver = null;
            _serviceName = null;
        }

        /// <summary>
        /// Instance of the services configuration resolver 
        /// </summary>
        private IServiceConfiguration _resolver;

        private string _serviceName;

        /// <summary>
        /// Constructs a service configuration object
        /// </summary>
        public ServiceConfiguration()
        {
        }

        /// <summary>
        /// Initializes the service configuration resolver object
        /// </summary>
        /// <returns>service configuration resolver </returns>
        private IServiceConfiguration InitServiceConfigurationResolver()
        {
            if (ServiceConfigurationResolverType == null)
            {
                return null;
            }

            // The type needs a public parameterless constructor; the instance is cached until
            // ResetResolver.
            _resolver = Activator.CreateInstance(ServiceConfigurationResolverType) as IServiceConfiguration;

            return _resolver;
        }

        /// <summary>
        /// Returns the lock around constructing the data context for ApiService
        /// This creation logic is more complex than what normally goes in the constructor and it was causing
        /// IIS to cycle off and on for that application as the constructor took more than 90 seconds but less than 600 seconds
        /// </summary>
        public object GetServiceContextLock()
        {
            return _apiServiceContextLock;
        }

        /// <summary>
        /// Gets the name of the service.
        /// </summary>
        public string GetServiceName()
        {
            // An empty name is looked up again on each call.
            if (string.IsNullOrEmpty(_serviceName) && Resolver != null)
            {
                _serviceName = _resolver.GetServiceName();
            }

            return _serviceName;
        }

        /// <summary>
        /// Gets a configuration value by name.
        /// </summary>
        /// <param name="name">The name of the configuration value.</param>
        /// <returns>A string value representing the configuration setting if it exists; otherwise <c>null</c>.</returns>
        /// <param name="configurationSection">Name of the configuration section.</param>
        public string GetSetting(string name, string configurationSection = null)
        {
            // With no resolver type every setting reads as null.
            if (Resolver == null)
            {
                return null;
            }

            return _resolver.GetSetting(name, configurationSection);
        }

        /// <summary>
        /// Gets the service key from the configuration settings
        /// </summary>
        public string GetServiceKey()
        {
            // Empty rather than null when the service name is unknown.
            var serviceKey = string.Empty;

            var serviceName = GetServiceName();
            if (!string.IsNullOrEmpty(serviceName))
            {
                serviceKey = GetServiceKey(serviceName);
            }

            return serviceKey;
        }

        /// <summary>
        /// Gets the service key from the configuration settings for a given service
        /// </summary>
        /// <param name="service">The service whose key should be returned</param>
        public static string GetServiceKey(string service)
        {
            // For example, service "Billing" reads "Obrotro.Billing.Authorization.ServiceKey".
            var serviceNameKey = $"Obrotro.{service}.Authorization.ServiceKey";
            
            return Instance.GetSetting(serviceNameKey);
        }

        /// <summary>
        /// Gets the signing algorithm of shared service key from the configuration settings
        /// </summary>
        public string GetServiceKeySigningAlgorithm()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.Security.ServiceKeySigningAlgorithm");
        }

        /// <summary>
        /// Returns the fault injection enabled or not
        /// </summary>
        public static bool FaultInjectionSupport()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.FaultInjectionSupport", false);
        }

        /// <summary>
        /// Gets the service deployment event
        /// </summary>
        public static string GetServiceDeploymentEvent()
        {
            // An empty result is cached too, so the setting is read only once per process.
            if (_serviceDeploymentEvent != null)
            {
                return _serviceDeploymentEvent;
            }

            var deploymentEvent =
                Instance.GetSetting("Obrotro.CloudServices.Logging.DeploymentEvent");

            // An unset setting is deserialized from an empty string, which gives null and so an
            // empty event string.
            var deploymentEvents = JsonConvert.DeserializeObject<Dictionary<string, string>>(deploymentEvent ?? string.Empty);

            // Pairs are joined as "key=value" separated by spaces, e.g. {"a":"1","b":"2"} gives
            // "a=1 b=2".
            _serviceDeploymentEvent = deploymentEvents == null
                ? string.Empty
                : string.Join(" ", deploymentEvents.Select(a => a.Key + "=" + (a.Value ?? string.Empty)));

            return _serviceDeploymentEvent;
        }

        private static string _serviceDeploymentEvent;

        /// <summary>
        /// Returns the azure environment name
        /// </summary>
        public static string GetAzureEnvironmentName()
        {
            return Instance.GetSetting<string>("Obrotro.WorkspaceServices.AzureEnvironmentName", "AzureCloud");
        }

        /// <summary>
        /// Returns the mail client api user
        /// </summary>
        public static string GetMailClientApiUser()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.MailClient.ApiUser");
        }

        /// <summary>
        /// Returns the mail client api key
        /// </summary>
        public static string GetMailClientApiKey()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.MailClient.ApiKey");
        }

        /// <summary>
        /// Returns the mail client from email
        /// </summary>
        public static string GetMailClientFromEmail()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.MailClient.FromEmail");
        }

        /// <summary>
        /// Returns the mail client from display name
        /// </summary>
        public static string GetMailClientFromDisplayName()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.MailClient.FromDisplayName");
        }

        /// <summary>
        /// Returns the mail client from email
        /// </summary>
        public static string GetMailClientNotificationsFromEmail()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.MailClient.FromEmail");
        }

        /// <summary>
        /// Returns the mail client from display name
        /// </summary>
        public static string GetMailClientNotificationFromDisplayName()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.MailClient.FromDisplayName");
        }

        /// <summary>
        /// Returns the redis database for the redis client
        /// </summary>
        public static string GetRedisDatabase()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.RedisClient.RedisDatabase");
        }

        /// <summary>
        /// Returns the redis database for the redis client
        /// </summary>
        public static string GetRedisSessionDatabase()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.RedisClient.RedisSessionDatabase");
        }

        /// <summary>
        /// Returns the redis endpoint for the redis client
        /// </summary>
        public static string GetRedisEndpoint()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.RedisClient.RedisEndpoint");
        }

        /// <summary>
        /// Returns the redis password for the redis client
        /// </summary>
        public static string GetRedisPassword()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.RedisClient.RedisPassword");
        }

        /// <summary>
        /// Returns the redis default expiration for the redis client
        /// </summary>
        public static string GetRedisDefaultExpiration()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.RedisClient.RedisDefaultExpiration");
        }

        /// <summary>
        /// Returns the redis connect interval for the redis client
        /// </summary>
        /// <returns>null if not configured.</returns>
        public static string GetRedisConnectInterval()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.RedisClient.RedisConnectInterval");
        }

        /// <summary>
        /// Returns the redis connect timeout for the redis client
        /// </summary>
        /// <returns>null if not configured.</returns>
        public static string GetRedisConnectTimeout()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.RedisClient.RedisConnectTimeout");
        }

        /// <summary>
        /// Returns the redis async operation timeout for the redis client
        /// </summary>
        /// <returns>null if not configured.</returns>
        public static string GetRedisAsyncTimeout()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.RedisClient.RedisAsyncTimeout");
        }

        /// <summary>
        /// Returns the redis sync operation timeout for the redis client
        /// </summary>
        /// <returns>null if not configured.</returns>
        public static string GetRedisSyncTimeout()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.RedisClient.RedisSyncTimeout");
        }

        /// <summary>
        /// Return whether geo code should be applied.
        /// </summary>
        /// <returns>true or false.</returns>
        public static bool GetGeoIsEnabled()
        {
            // Defaults to false when missing.
            return Instance.GetSetting("Obrotro.Geos.IsEnabled", false);
        }

        /// <summary>
        /// Return a geo name.
        /// </summary>
        /// <returns>local geo name.</returns>
        public static string GetLocalGeo()
        {
            return Instance.GetSetting("Obrotro.Geos.Local");

        }


        /// <summary>
        /// Return whether Onboarding supports multi geo.
        /// </summary>
        /// <returns>true or false.</returns>
        public static bool GetOnboardingMultiGeoSupportEnabled()
        {
            return Instance.GetSetting("Obrotro.Geos.OnboardingMutliGeoSupportEnabled", false);
        }

        /// <summary>
        /// Return a Global geo name.
        /// </summary>
        /// <returns>Global geo name.</returns>
        public static string GetGlobalGeo()
        {
            return Instance.GetSetting("Obrotro.Geos.Global");
        }

        /// <summary>
        /// Return a supportedGeos list.
        /// </summary>
        /// <returns>supportedGeos list.</returns>
        public static string[] GetSupportedGeos()
        {
            //Temp decision, if geo is not enabled, suppose this region doesn't support multi Geo
            return GetGeoIsEnabled()
                 ? (Instance.GetSetting("Obrotro.Geos.SupportedList") ?? string.Empty).
                         Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)
                         .OrderBy(a => a).ToArray()
                 : new string[] { };
        }

        /// <summary>
        /// Return a per geo console url, except for itself.
        /// </summary>
        /// <returns>per geo console url.</returns>
        public static IReadOnlyDictionary<string, string> GetGeoConsoleUrls()
        {
            return GetPerGeoSetting("Obrotro.Geos.{0}.ConsoleUrl");
        }

        /// <summary>
        /// Return a per geo service uri template, except for itself.
        /// </summary>
        /// <remarks>
        /// This method is also used by authorization filter code to validate service key across geos and
        /// it is critical for it to work so don't remove this method!
        /// </remarks>
        /// <returns>per geo service uri template.</returns>
        public static IReadOnlyDictionary<string, string> GetGeoServiceUriTemplates()
        {
            return GetPerGeoSetting("Obrotro.Geos.{0}.ServiceUriTemplate");
        }

        /// <summary>
        /// Whether to let customer and service fliter to kick in when the context is root context or not.
        /// </summary>
        /// <returns>true or false</returns>
        public static bool GetRootContextFilterEnabled()
        {
            return Instance.GetSetting("Obrotro.Geos.RootContextFilterEnabled", false);
        }

        /// <summary>
        /// Whether route data match filter is enabled or not
        /// </summary>
        /// <returns>true if enabled otherwise false</returns>
        public static bool GetRouteDataMatchFilterEnabled()
        {
            // Defaults to enabled when missing.
            return Instance.GetSetting("Obrotro.WorkspaceServices.Security.RouteDataMatchFilterEnabled", true);
        }

        /// <summary>
        /// perGeoSetting is a format string whose {0} is replaced by each geo name.
        /// </summary>
        private static IReadOnlyDictionary<string, string> GetPerGeoSetting(string perGeoSetting)
        {
            var localGeo = GetLocalGeo();
            var supportedGeos = GetSupportedGeos();

            //This will return a dictionary that has key = supported geo while value = defined perGeoSetting
            var perGeoServiceUriTemplates = new Dictionary<string, string>();
            // Empty when geos are disabled, since the supported list is empty then.
            if (GetGeoIsEnabled())
            {
                // The local geo is excluded ignoring case; a missing per-geo setting gives a null
                // value.
                perGeoServiceUriTemplates = supportedGeos.Where(s => !string.Equals(localGeo, s, StringComparison.OrdinalIgnoreCase))
                       .ToDictionary(s => s, s => Instance.GetSetting(string.Format(perGeoSetting, s)));
            }

            return perGeoServiceUriTemplates;
        }

        /// <summary>
        /// Gets Global Service Uri Template, key = geo + ".ServiceUriTemplate"
        /// </summary>
        public static string GetGlobalServiceUriTemplate()
        {
            // With no global geo configured the key becomes "Obrotro.Geos..ServiceUriTemplate".
            return Instance.GetSetting($"Obrotro.Geos.{GetGlobalGeo()}.ServiceUriTemplate");
        }

        private static bool? _globalRequestInjectionEnabled;

        /// <summary>
        /// Returns whether global request injection is enabled.
        /// This enables routing of requests to the global geo.
        /// </summary>
        /// <returns>true or false.</returns>
        public static bool GetIsGlobalRequestInjectionEnabled()
        {
            // Read once and cached for the process; only ResetIsGlobalRequestInjectionEnabled
            // forces a new read.
            if (_globalRequestInjectionEnabled == null)
            {
                _globalRequestInjectionEnabled =
                    Instance.GetSetting("Obrotro.Geos.IsGlobalRequestInjectionEnabled", false);
            }

            return _globalRequestInjectionEnabled ?? false;
        }

        /// <summary>
        /// Reset the returning value of GetIsGlobalRequestInjectionEnabled. Only use for testing purpose.
        /// </summary>
        internal static void ResetIsGlobalRequestInjectionEnabled()
        {
            _globalRequestInjectionEnabled = null;
        }

        /// <summary>
        /// Specifies the level of input validation for a service. We have 3 levels: off, warn and fail.
        /// Warn will allow and quarentine client provided input that violates input validation rules.
        /// Fail will force a response code to be returned in fail cases.
        /// If missing we should default to off.
        /// </summary>
        public static string GetInputValidationLevel()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.Input.Validation.Level");
        }

        /// <summary>
        /// Specifies the level of output validation for a service. We have 3 levels: off, warn and fail.
        /// Warn will allow output that violates output validation rules and log a warning. 
        /// Fail will force a response code to be returned.
        /// If missing we should default to off.
        /// </summary>
        public static string GetOutputValidationLevel()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.Output.Validation.Level");
        }

        /// <summary>
        /// Get a setting using the given type of resolver
        /// </summary>
        /// <param name="settingName">The name of the setting</param>
        /// <param name="defaultValue">default value</param>
        /// <typeparam name="T">The setting type</typeparam>
        public T GetSetting<T>(string settingName, T defaultValue = default(T))
        {
            // With no resolver the default is returned without any lookup.
            return Resolver == null ? defaultValue : Resolver.GetSetting(settingName, defaultValue);
        }

        /// <summary>
        /// Returns whether to return pending code instead of true while the tenant is getting onboarded.
        /// </summary>
        public static bool GetReturnPendingOnboardingCode()
        {
            // A missing or unparsable value gives false.
            bool.TryParse(Instance.GetSetting("Obrotro.DelegatedAdministration.ReturnPendingOnboardingCode"), out bool pendingOnboardingCode);

            return pendingOnboardingCode;
        }

        /// <summary>
        /// Returns whether data migration performed in the service upon app patching is enabled.
        /// </summary>
        /// <returns>true if enabled; false if not set globally or explicitly disabled</returns>
        public static bool GetMigrationEnabled()
        {
            // Defaults to enabled when missing.
            return Instance.GetSetting("Obrotro.WorkspaceServices.Migration.Enabled", true);
        }

        /// <summary>
        /// Returns the time budget to be consumed for the migration process.
        /// </summary>
        /// <returns>Time budget from config or default value</returns>
        public static TimeSpan GetMigrationTimeBudget()
        {
            // Defaults to 55 minutes.
            return Instance.GetSetting("Obrotro.WorkspaceServices.Migration.TimeBudget", TimeSpan.FromMinutes(55));
        }

        /// <summary>
        /// Returns the time to consume between consecutive migration batches to aling with throttling.
        /// </summary>
        /// <returns>Throttling delay set in the config or default value</returns>
        public static TimeSpan GetMigrationThrottlingDelay()
        {
            // Defaults to 40 milliseconds between batches.
            return Instance.GetSetting("Obrotro.WorkspaceServices.Migration.ThrottlingDelay", TimeSpan.FromMilliseconds(40));
        }

        /// <summary>
        /// Returns the number of records to consume in each migration batch.
        /// </summary>
        /// <returns>Batch size set in the config or default value</returns>
        public static int GetMigrationBatchSize()
        {
            // Defaults to 50 records per batch.
            return Instance.GetSetting("Obrotro.WorkspaceServices.Migration.BatchSize", 50);
        }

        /// <summary>
        /// Returns whether data migration performed in the service upon app patching ignores records
        /// marked as already migrated.
        /// </summary>
        /// <returns>true if explicit ignore request; false by default or when set explicitly</returns>
        public static bool GetMigrationIgnoreMigrated()
        {
            return Instance.GetSetting("Obrotro.WorkspaceServices.Migration.IgnoreMigrated", false);
        }

        /// <summary>
        /// Gets the global default timeout value for resourceprovider calls
        /// </summary>
        public static TimeSpan GetResourceProviderTimeout()
        {
            // Falls back to the 100-second default when not configured.
            return Instance.GetSetting(
                    $"Obrotro.WorkspaceServices.ResourceProviders.ClientTimeout",
                    GetResourceProviderTimeoutDefault());
        }

        /// <summary>
        /// Gets the default timeout value (100 seconds) for resourceprovider client calls
        /// </summary>
        public static TimeSpan GetResourceProviderTimeoutDefault()
        {
            return TimeSpan.FromSeconds(100);
        }
    }
}
