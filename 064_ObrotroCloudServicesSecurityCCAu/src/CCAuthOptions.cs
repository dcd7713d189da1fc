using System.Linq;
using Obrotro.CloudServices.Security.CCAuth.Interop;
using Obrotro.CloudServices.Security.CCAuth.Net;
using Obrotro.CloudServices.Security.CCAuth.Security;

namespace Obrotro.CloudServices.Security.CCAuth
{
    /// <summary>
    /// Creation options for the Obrotro Cloud client.
    /// </summary>
    public sealed class CCAuthOptions
    {
        /// <summary>
        /// Obrotro Cloud command router route template.
        /// </summary>
        public string RouteTemplate { get; set; }

        /// <summary>
        /// The maximum allowable behavior for the circuit breaker.
        ///
        /// The <see cref="CircuitBreakerRequirement.ResetTimeout"/> property can be used to adjust the retry period
        /// for the circuit breaker. Defaults to 15 seconds.
        /// </summary>
        public CircuitBreakerRequirement? CircuitBreakerRequirement { get; set; }
        
        /// <summary>
        /// Service name of the calling service. Only necessary if validating another service key
        /// or using a global signing key.
        /// </summary>
        public string ServiceName { get; set; }
        
        /// <summary>
        /// Instance id of the calling service. Only necessary if validating another service key
        /// or using a global signing key.
        /// </summary>
        public string ServiceInstanceId { get; set; }

        /// <summary>
        /// Signing algorithm for computing/verifying signatures with the local service instance
        /// key or a global signing key.
        /// </summary>
        public SigningAlgorithm? SigningAlgorithm { get; set; }

        /// <summary>
        /// Cache TTL (in seconds) for service capabilities and configurations fetched from Obrotro Cloud.
        /// If not set, defaults to 1 day (86400 seconds).
        /// </summary>
        public int? CapabilitiesCacheTtl { get; set; }

        /// <summary>
        /// Cache TTL (in seconds) for public keys fetched from Obrotro Cloud.
        /// If not set, defaults to 7 days (604800 seconds).
        /// </summary>
        public int? PublicKeyCacheTtl { get; set; }

        /// <summary>
        /// If set to true, public keys will be re-fetched from Obrotro Cloud if authentication
        /// fails. This flag can be used to automatically recover from key rotation if the
        /// configured cache TTL is longer than rotation frequency.
        /// Default is false.
        /// </summary>
        public bool? RefreshPublicKeysOnFailure { get; set; }

        /// <summary>
        /// Cache TTL (in seconds) for access credentials fetched from Obrotro Cloud.
        /// This controls how long CCAuth will avoid fetching access credentials from Obrotro Cloud
        /// to validate identifies/services.
        /// If not set, defaults to 15 minutes (900 seconds).
        /// </summary>
        public int? AccessCacheTtl { get; set; }

        /// <summary>
        /// Cache TTL (in seconds) for the token blacklist fetched from Obrotro Cloud.
        /// This controls how long CCAuth will avoid fetching the token blacklist from Obrotro Cloud
        /// when validating identifies/services.
        /// If not set, defaults to 30 seconds.
        /// </summary>
        public int? TokenBlacklistCacheTtl { get; set; }
        
        /// <summary>
        /// If set to true, service capabilities and/or configurations will be re-fetched from Obrotro Cloud
        /// asynchronously when the configured TTL expiration threshold is reached. This flag can be used
        /// guarantee that a stale cache value will not be used during validation, at the expense of additional
        /// requests being made to Obrotro Cloud discovery service.
        /// Default is false.
        /// </summary>
        public bool? RefreshCacheAsynchronously { get; set; }

        /// <summary>
        /// Defines requirements for proof-of-identity signatures.
        /// </summary>
        public BearerTokenRequirement? TokenRequirement { get; set; }
        
        /// <summary>
        /// Defines requirements for service keys.
        /// </summary>
        public ServiceKeyRequirement? ServiceKeyRequirement { get; set; }
        
        /// <summary>
        /// If set to true, validation will not fail if the subject is a well-known Obrotro
        /// administrator. This property must be set to true in order to enable impersonation.
        /// Default value is false.
        /// </summary>
        public bool? AllowCustomAdministrators { get; set; }
        
        /// <summary>
        /// Time grace (in seconds) to continue using cached access credentials if updated
        /// credentials cannot be fetched from Obrotro Cloud. If no grace period is specified,
        /// CCAuth will fail requests if the cache TTL has expired, and a new value cannot
        /// be fetched from Obrotro Cloud.
        /// </summary>
        public int? CacheGracePeriod { get; set; }

        /// <summary>
        /// Maximum allowed size for incoming content for authorization. Only applies to incoming
        /// messages for the authorization endpoint.
        /// </summary>
        public int? MaxContentLength { get; set; }
        
        /// <summary>
        /// Timeout (in seconds) for outbound requests to Obrotro Cloud Auth service. Defaults to 100 second.
        /// </summary>
        public int? RequestTimeout { get; set; }
        
        /// <summary>
        /// DNS Refresh Timeout (in seconds) for outbound requests to Obrotro Cloud Auth service. Defaults to 120 seconds (2 min).
        /// </summary>
        public int? DnsRefreshTimeout { get; set; }
        
        /// <summary>
        /// Connection Lease Timeout (in seconds) for outbound requests to Obrotro Cloud Auth service. Defaults to 300 seconds (5 min).
        /// </summary>
        public int? ConnectionLeaseTimeout { get; set; }
        
        /// <summary>
        /// Global signing key to override service instance signing key.
        /// This is usually only used for testing.
        /// </summary>
        public string SigningKey { get; set; }
        
        /// <summary>
        /// Native extension library configuration.
        /// </summary>
        public NativeLibrary NativeLibrary { get; set; }
        
        /// <summary>
        /// Trusted public keys, in JWK format, for token validation instead of using
        /// Obrotro Cloud Auth service. For testing only.
        /// </summary>
        public string TrustPublicKeys { get; set; }
        
        /// <summary>
        /// Require encrypted token verification for bearer tokens when using Obrotro-signed token
        /// authentication.
        /// </summary>
        public bool EnableProofOfIdentity { get; set; }
    }
}
