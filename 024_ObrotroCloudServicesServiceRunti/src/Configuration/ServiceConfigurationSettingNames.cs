using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.ServiceRuntime.Configuration
{
    /// <summary>
    /// This is the list of well-known service configuration setting names 
    /// </summary>
    public static class ServiceConfigurationSettingNames
    {
        /// <summary>
        /// The name of the service.
        /// </summary>
        public const string ServiceName = "Obrotro.WorkspaceServices.ServiceName";

        /// <summary>
        /// The name which presents the service’s symmetric key collection to which used to authorize inter-service calls.
        /// In the setting name, {0} will be replaced by the service name.
        /// For example, for the Directory service, the setting would be named "Obrotro.Directory.Authorization.ServiceKey".
        /// If the service is not providing inter-service authorization on behalf of itself, it is not required to be setup.
        /// </summary>        
        public const string ServiceKeyTemplate = "Obrotro.{0}.Authorization.ServiceKey";

        /// <summary>
        /// The configuration T setting which determines how inter-service authentication tokens are signed
        /// and validated. 
        /// </summary>
        public const string ServiceKeySigningAlgorithm = "Obrotro.WorkspaceServices.Security.ServiceKeySigningAlgorithm";

        /// <summary>
        /// The base URI of a service. The service name can be embedded into this setting value
        /// by using the string template {name}. This URI is optional and not necessary to be setup if this service
        /// is not expected to be called.
        /// </summary>        
        public const string ServiceUriTemplate = "Obrotro.WorkspaceServices.ServiceUriTemplate";

        /// <summary>
        /// The global Uri template of the service. The service name is embedded into the template by using the replacement string "{name}". 
        /// "{region}" is also a placeholder for the global service region and hence it is required to always be passed in configuration.
        /// This URI should only be configured for Global services and is mandatory for them. Do not configure this setting for non-global services.
        /// This property applies to pods started in both legacy single-region mode as well as multi-geo, multi-region mode.
        /// </summary>
        public const string GlobalServiceUriTemplate = "Obrotro.WorkspaceServices.Global.ServiceUriTemplate";

        /// <summary>
        /// The maximum number of requests per IP/user/customer combination permitted during the timespan defined
        /// by ThrottleTimeSpan.Use a large number to effectively disable throttling.
        /// This setting has been replaced with the setting ThrottleRequestLimitTemplate to support setting the throttle limits per scenario (for example,
        /// different throttle limits for different service profiles).
        /// Services should setup throttling using both ThrottleRequestLimitTemplate or the legacy ThrottleMaxRequests setting to provide a 
        /// backward compatible transition. When using these together, ThrottleMaxRequests is used as the 'default' limit - any scenario that is not 
        /// explicitly defined by ThrottleRequestLimitTemplate will use the values defined in this setting.
        /// </summary>
        public const string ThrottleMaxRequests = "Obrotro.WorkspaceServices.Throttling.MaxRequests";

        /// <summary>
        /// Some legacy services use Services.MaxRequests and ServiceProfiles.MaxRequests to determine number of requests per IP/user/customer combination permitted during the timespan defined
        /// by ThrottleTimeSpan.Use a large number to effectively disable throttling.
        /// This setting has been replaced with the setting ThrottleRequestLimitTemplate to support setting the throttle limits per scenario (for example,
        /// different throttle limits for different service profiles).
        /// Services should setup throttling using both ThrottleRequestLimitTemplate or the legacy ThrottleMaxRequests setting to provide a
        /// backward compatible transition. When using these together, ThrottleMaxRequests is used as the 'default' limit - any scenario that is not
        /// explicitly defined by ThrottleRequestLimitTemplate will use the values defined in this setting.
        /// </summary>
        public const string ServicesThrottleMaxRequests = "Obrotro.WorkspaceServices.Throttling.Services.MaxRequests";

        /// <summary>
        /// <see cref="ServicesThrottleMaxRequests"/>
        /// </summary>
        public const string ServiceProfilesThrottleMaxRequests = "Obrotro.WorkspaceServices.Throttling.ServiceProfiles.MaxRequests";

        /// <summary>
        /// The timespan in which to count the number of accesses to the service.
        /// </summary>
        public const string ThrottleTimeSpan = "Obrotro.WorkspaceServices.Throttling.Timespan";

        /// <summary>
        /// The maximum size of the service cache in megabytes.
        /// When the cache size exceeds this limit, the cached objects will be shrunk by removing the least recently used outstanding 
        /// request tokens (regardless of time).
        /// This limit helps to prevent negative performance effects caused by abnormally large number of cache entries being created
        /// in the throttler cache.
        /// </summary>
        public const string ThrottleMemoryLimitMegabytes = "Obrotro.WorkspaceServices.Throttling.CacheMemoryLimitMegabytes";


        /// <summary>
        /// The setting key for the throttler's physical memory limit, as a percentage. It sits
        /// beside the megabyte limit above, so the cache has both an absolute cap and a relative
        /// cap. The key text is matched exactly as written, so any edit to it changes which
        /// configuration entry is read.
        /// </summary>
        public const string ThrottlePhysicalMemoryLimitPercentage = "Obrotro.WorkspaceServices.Throttling.PhysicalMemoryLimitPercentage";

        /// <summary>
        /// The frequency of cleaning up of expired access entries. This happens automatically, but administratively we might 
        /// decide to change the polling intervals to adjust it for performance constraints. The value is of type TimeSpan.
        /// </summary>
        public const string ThrottlePollingInterval = "Obrotro.WorkspaceServices.Throttling.PollingInterval";

        /// <summary>
        /// The SendGrid account name to use for email notifications.
        /// </summary>
        public const string MailClientApiUser = "Obrotro.WorkspaceServices.MailClient.ApiUser";

        /// <summary>
        /// The SendGrid account password to use for email notifications.
        /// </summary>
        public const string MailClientApiKey = "Obrotro.WorkspaceServices.MailClient.ApiKey";

        /// <summary>
        /// The email address to use in the From field, e.g. "jdoe@example.com".
        /// </summary>
        public const string MailClientFromEmail = "Obrotro.WorkspaceServices.MailClient.FromEmail";

        /// <summary>
        /// The display name to use in the From field, e.g. "Service Notifications".
        /// </summary>
        public const string MailClientFromDisplayName = "Obrotro.WorkspaceServices.MailClient.FromDisplayName";

        /// <summary>
        /// The name of the Redis database as specified by the service runtime in 
        /// property values. 
        /// </summary>
        public const string RedisDatabase = "Obrotro.WorkspaceServices.RedisClient.RedisDatabase";

        /// <summary>
        /// The name of the Redis session database.
        /// </summary>
        public const string RedisSessionDatabase = "Obrotro.WorkspaceServices.RedisClient.RedisSessionDatabase";

        /// <summary>
        /// The RedisSharedMemory endpoint (as specified by the service runtime). 
        /// This will be a 'host:port' pair.
        /// </summary>
        public const string RedisEndpoint = "Obrotro.WorkspaceServices.RedisClient.RedisEndpoint";

        /// <summary>
        /// The RedisSharedMemory password (as specified by the service runtime).
        /// If this password is empty or missing, no password authentication
        /// is performed while connecting to the cache.
        /// </summary>
        public const string RedisPassword = "Obrotro.WorkspaceServices.RedisClient.RedisPassword";

        /// <summary>
        /// The RedisSharedMemory default expiration period (specified as duration in seconds in text). This value is
        /// used to define how long cache entries will be persisted if an explicit expiration on the data type
        /// being cached is not supported (or values haven't been cached for this duration).
        /// </summary>
        public const string RedisDefaultExpiration = "Obrotro.WorkspaceServices.RedisClient.RedisDefaultExpiration";

        /// <summary>
        /// If a Redis read or write fails, the connection will sleep for this long before retrying (applies to async connect and reconnection attempts only). If
        /// this value is zero, then no delay will occur between attempts.
        /// </summary>
        public const string RedisConnectInterval = "Obrotro.WorkspaceServices.RedisClient.RedisConnectInterval";

        /// <summary>
        /// If a connect attempt has not completed after this long (in milliseconds), an <see cref="TimeoutException"/> will be thrown. timeout
        /// attempt will be counted in the retry limit, so the final thrown expire could either be a <see cref="TimeoutException"/>
        /// or a <see cref="SocketException"/>, depending on whether any <see cref="SocketException"/> occurred during the retry attempts.
        /// </summary>
        public const string RedisConnectTimeout = "Obrotro.WorkspaceServices.RedisClient.RedisConnectTimeout";

        /// <summary>
        /// The email address to use in the From field for notification service, e.g. "jdoe@example.com".
        /// </summary>
        public const string MailClientNotitficationsFromEmail = "Obrotro.WorkspaceServices.MailClient.FromEmail";

        /// <summary>
        /// The display name to use in the From field for notification service, e.g. "Service Notifications".
        /// </summary>
        public const string MailClientFromNotificationsDisplayName = "Obrotro.WorkspaceServices.MailClient.FromDisplayName";

        /// <summary>
        /// Enables the infrastructure for fault injection. When enabled this flag has to be set as true.
        /// </summary>
        public const string FaultInjectionSupport = "Obrotro.WorkspaceServices.FaultInjectionSupport";

        /// <summary>
        /// The setting key for the deployment event. Unlike most keys here, this one is under the
        /// "Obrotro.CloudServices.Logging" prefix rather than "Obrotro.WorkspaceServices". Keep
        /// that prefix as it stands so existing configuration entries still match.
        /// </summary>
        public const string ServiceDeploymentEvent = "Obrotro.CloudServices.Logging.DeploymentEvent";

        /// <summary>
        /// The Time To Live for cached access control policies. This indicates how stale the cached access policies can be.
        /// </summary>
        public const string AccessPoliciesCacheTtl = "Obrotro.WorkspaceServices.Security.AccessControl.AccessPoliciesCacheTtl";

        /// <summary>
        /// The Time To Live for cached service keys
        /// </summary>
        public const string PublicKeysCacheTtl = "Obrotro.WorkspaceServices.Security.PublicKeysCacheTtl";

        /// <summary>
        /// When set to true, due to a signature failure, the <see cref="AccessControlBehavior"/> will re-attempt to validate the service token
        /// once after refreshing the service key cache.
        /// </summary>
        public const string RefreshPublicKeysOnSignatureFailure = "Obrotro.WorkspaceServices.Security.RefreshPublicKeysOnSignatureFailure";

        /// <summary>
        /// Debugging flag used to enable additional internal logging in <see cref="AccessControlBehavior"/> and related classes and 
        /// writes the logging messages to the 'debug' logging level vs the 'info' logging level (which otherwise are not sent to AI).
        /// </summary>
        public const string AccessControlLoggingLevel = "Obrotro.WorkspaceServices.Security.AccessControl.LoggingLevel";

        /// <summary>
        /// The setting key for the lifetime of the service key requirement, under the
        /// Security.ServiceKeyRequirement group. The value's unit and format are set by whatever
        /// reads it, not by this constant.
        /// </summary>
        public const string ServiceKeyLifetime = "Obrotro.WorkspaceServices.Security.ServiceKeyRequirement.Lifetime";
        /// <summary>
        /// The setting key that marks the runtime as an actor. It is a plain name string. How its
        /// value is parsed is left to the reader of the setting.
        /// </summary>
        public const string IsActor = "Obrotro.WorkspaceServices.Runtime.IsActor";

        /// <summary>
        /// The Azure environment name to connect to, one of 
        /// (AzureCloud, AzureChinaCloud, AzureUSGovernment, AzureGermanCloud)
        /// </summary>
        public const string AzureEnvironmentName = "Obrotro.WorkspaceServices.AzureEnvironmentName";



        /// <summary>
        /// Whether Geo feature is enabled.
        /// </summary>
        public const string GeoIsEnabled = "Obrotro.Geos.IsEnabled";



        /// <summary>
        /// The setting key for onboarding multi-geo support. Its value text spells the segment
        /// "OnboardingMutliGeoSupportEnabled", which differs from the constant name. Lookups use
        /// the value, so configuration entries must use that exact spelling, and changing it breaks
        /// existing entries.
        /// </summary>
        public const string OnboardingMultiGeoSupportEnabled = "Obrotro.Geos.OnboardingMutliGeoSupportEnabled";

        /// <summary>
        /// local geo name.
        /// </summary>
        public const string LocalGeo = "Obrotro.Geos.Local";
        /// <summary>
        /// Global geo name.
        /// </summary>
        public const string GlobalGeo = "Obrotro.Geos.Global";
        /// <summary>
        /// Supported Geo list
        /// </summary>
        public const string SupportedGeoList = "Obrotro.Geos.SupportedList";
        /// <summary>
        /// Geo console url
        /// </summary>
        public const string GeoConsoleUrl = "Obrotro.Geos.{0}.ConsoleUrl";

        /// <summary>
        /// Geo service uri
        /// </summary>
        public const string GeoServiceUriTemplate = "Obrotro.Geos.{0}.ServiceUriTemplate"; 

        /// <summary>
        /// The setting key for the root context filter, grouped with the other "Obrotro.Geos"
        /// keys.
        /// </summary>
        public const string RootContextFilterEnabled = "Obrotro.Geos.RootContextFilterEnabled";

        /// <summary>
        /// The setting key for global request injection, in the "Obrotro.Geos" group. Its name
        /// sits alongside the IsGlobalRequest flag on the named-pipe request context.
        /// </summary>
        public const string IsGlobalRequestInjectionEnabled = "Obrotro.Geos.IsGlobalRequestInjectionEnabled";

        /// <summary>
        /// The setting key for the global template, in the "Obrotro.Geos" group. Its name sits
        /// alongside GlobalServiceUriTemplate above.
        /// </summary>
        public const string IsGlobalTemplateEnabled = "Obrotro.Geos.IsGlobalTemplateEnabled";

        /// <summary>
        /// Input Validation Level, one of 
        /// (Ignore, Audit, Log, Error)
        /// </summary>
        public const string InputValidationLevel = "Obrotro.WorkspaceServices.Input.Validation.Level";

        /// <summary>
        /// Output Validation Level, one of 
        /// (Ignore, Audit, Log, Error)
        /// </summary>
        public const string OutputValidationLevel = "Obrotro.WorkspaceServices.Output.Validation.Level";

        
        /// <summary>
        /// The setting key for the route data match filter, under the Security group. The constant
        /// only names the setting. Its default when the entry is missing is decided where it is
        /// read.
        /// </summary>
        public const string RouteDataMatchFilterEnabled = "Obrotro.WorkspaceServices.Security.RouteDataMatchFilterEnabled";

        /// <summary>
        /// The setting key for returning a pending onboarding code. It uses the
        /// "Obrotro.DelegatedAdministration" prefix instead of the shared WorkspaceServices
        /// prefix, so entries must be written under that prefix.
        /// </summary>
        public const string ReturnPendingOnboardingCode = "Obrotro.DelegatedAdministration.ReturnPendingOnboardingCode";


        /// <summary>
        /// Whether migration is enabled or not.
        /// </summary>
        public const string MigrationEnabled = "Obrotro.WorkspaceServices.Migration.Enabled";

        /// <summary>
        /// Value determines how long the migration should run.
        /// </summary>
        public const string MigrationTimeBudget = "Obrotro.WorkspaceServices.Migration.TimeBudget";

        /// <summary>
        /// The run time delay between the migration batches as a fixed time delay.
        /// </summary>
        public const string MigrationThrottlingDelay = "Obrotro.WorkspaceServices.Migration.ThrottlingDelay";

        /// <summary>
        /// Determines the numbers of items to be processed in one batch.
        /// </summary>
        public const string MigrationBatchSize = "Obrotro.WorkspaceServices.Migration.BatchSize";

        /// <summary>
        /// Determines whether to ignore migrated items.
        /// </summary>
        public const string IgnoreMigratedItems = "Obrotro.WorkspaceServices.Migration.IgnoreMigrated";

        /// <summary>
        /// Indicates if Hystrix Resiliency is enabled by service. For services, which are going to adopt Hystrix Resiliency Policy, this setting needs to be set to "true". Otherwise set it to "false" or leave the setting empty.
        /// </summary>    
        public const string ResiliencyEnabled = "Obrotro.WorkspaceServices.Resiliency.Enabled";

        /// <summary>
        /// A service-specific percentage (whole number) indicating failure rate bar to start break circuit. Once break, Hystrix client will not send-traffic upstream until the break window is complete. If this configuration is not available, configuration at platform level is used -- 50%.
        /// </summary>
        public const string ResiliencyFailureThreshold = "Obrotro.WorkspaceServices.Resiliency.FailureThreshold";

        /// <summary>
        /// List of services, which will failover. For example, for the Directory service, NotificationService will failover. Typically these are global services.
        /// </summary>
        public const string ResiliencyFailoverEnabledServices = "Obrotro.WorkspaceServices.Resiliency.FailoverEnabledServices";

        /// <summary>
        /// Debugging flag, which will enable failover even for SSA services.
        /// </summary>
        public const string ResiliencyFailoverOverrideEnabled = "Obrotro.WorkspaceServices.Resiliency.FailoverOverrideEnabled";

        /// <summary>
        /// Status codes, which will trigger failover.
        /// </summary>
        public const string ResiliencyFailoverStatusCodes = "Obrotro.WorkspaceServices.Resiliency.FailoverStatusCodes";

        /// <summary>
        /// Wait-time in milliseconds once Hystrix client décrète open break requests-window. On this break expiration, the upstream traffic is resumed albeit cautiously based on success-rate. A service-level configurable value, otherwise platform default -- 5000 ms.
        /// </summary>
        public const string ResiliencyBreakDuration = "Obrotro.WorkspaceServices.Resiliency.BreakDuration";

        /// <summary>
        /// Sampling window size (in milliseconds) configurable at service-level. Platform default -- 10000 ms.
        /// </summary>
        public const string ResiliencySampleDuration = "Obrotro.WorkspaceServices.Resiliency.SampleDuration";

        /// <summary>
        /// Lower-bound or minimum number of requests in a sample window. If there is a burst of traffic in a sample window, the lower bound requires a higher failure rate (that is, the threshold to trip). This configurable will be available for service-level. Platform default -- 100.
        /// </summary>
        public const string ResiliencyMinimumThroughput = "Obrotro.WorkspaceServices.Resiliency.MinimumThroughput";

        /// <summary>
        /// Indicates if Hystrix Resiliency's throttling is enabled by service. For services, which are going to adopt Hystrix Resiliency Policy, this setting needs to be set to "true". Otherwise set it to "false" or leave the setting empty.
        /// </summary>    
        public const string ResiliencyThrottlingEnabled = "Obrotro.WorkspaceServices.Resiliency.Throttling.Enabled";

        /// <summary>
        /// ThrottlingPolicy is optional. Values that are recognized include {strict, loose, none}.
        /// Default value -- strict.
        /// </summary>
        public const string ResiliencyThrottlingPolicy = "Obrotro.WorkspaceServices.Resiliency.Throttling.Policy";
        /// <summary>
        /// The setting key for the resource provider client timeout. The unit of the value is not
        /// fixed by this constant, so check the reader before setting it.
        /// </summary>
        public const string ResourceProviderClientTimeout = "Obrotro.WorkspaceServices.ResourceProviders.ClientTimeout";
    }
}
