using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.Trust.Api.Models;
using Obrotro.CloudServices.Trust.Api.Models.Capabilities;

namespace Obrotro.CloudServices.Trust.Api
{
    /// <summary>
    /// Obrotro Cloud Services Client for the Trust API
    /// </summary>
    public sealed class TrustClient : ServiceClient<TrustClient>, ITrustClient
    {
        /// <summary>
        /// Create a new Client
        /// </summary>
        /// <param name="serviceUrl">The base URL for the service</param>
        public TrustClient(string serviceUrl) : base(serviceUrl) {
            // serviceUrl must be an absolute URI; otherwise the Uri constructor throws here.
            BaseAddress = new Uri(serviceUrl);
        }

        /// <summary>
        /// The base address for the client connections
        /// </summary>
        public Uri BaseAddress { get; }

        /// <summary>Create a new client, as the <see cref="TrustClientFactory"/> does</summary>
        /// <param name="serviceUri">The base URL for the service</param>
        /// <param name="settings">Bearer token, service key, headers, retry count and timeout</param>
        /// <param name="handler">The message handler, or null for a new one</param>
        /// <param name="disposeHandler">Whether disposing the client disposes the handler</param>
        public TrustClient(Uri serviceUri, ServiceRuntime.ApiClient.RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, settings, handler, disposeHandler) {
            BaseAddress = serviceUri;
        }

        /// <summary>Create a new client</summary>
        /// <param name="client">The http client</param>
        public TrustClient(HttpClient client) : base(client) {
            // This takes the HttpClient's BaseAddress as it is, so it can be null if the client
            // has none set.
            BaseAddress = client.BaseAddress;
        }
        #region Ping the service

        /// <summary>
        /// A method to ping the service to get confirmation it is alive and well
        /// </summary>
        /// <returns>response from ping</returns>
        public Task<bool> Ping(CancellationToken cancellationToken = default)
        {
            var request = ServiceRequest.Get("ping").Build();
            // With DefaultWhenNotFound, a missing ping endpoint reads as false rather than throwing.
            return this.AsValue<bool>(request, ReturnStyle.DefaultWhenNotFound, token: cancellationToken);
        }

        #endregion

        #region tokens

        /// <summary>
        /// Retrieve a tokens by clientId and clientSecret. This is typically used by the cloud adapters pattern
        /// </summary>
        /// <param name="clientId">Identifier sent to the service provider by the authorization server.</param>
        /// <param name="clientSecret">The client secret. The client MAY omit the parameter if the client secret is an empty string.</param>
        /// <returns></returns>
        public Task<TokenExchangeResult> ExchangeSecret(
            string clientId,
            string clientSecret,
            CancellationToken cancellationToken = default
        ) {
            // Both credentials are required, even though the parameter doc allows an empty secret.
            ThrowIfNullOrEmpty(clientId, nameof(clientId));
            ThrowIfNullOrEmpty(clientSecret, nameof(clientSecret));

            var model = new ClientCredentials {
                ClientId = clientId,
                ClientSecret = clientSecret
                };
            var builder = ServiceRequest
                          .Post("tokens/clients")
                          .WithBodyAsJson(model);

            return this.AsJson<TokenExchangeResult>(builder.Build(), token: cancellationToken);
        }

        /// <summary>
        /// Exchange an authorization code for an access token.
        /// Used by traditional grant web app and public grant type app.
        /// </summary>
        /// <param name="code">authorization code</param>
        /// <param name="redirectUri">Redirect Uri</param>
        /// <param name="clientId">Client Identifier to use for targeting</param>
        /// <returns>Tokens</returns>
        public Task<TokenExchangeResult> ExchangeAuthorizationCode(
            string code,
            Uri redirectUri,
            string  clientId,
            CancellationToken cancellationToken = default
        ) {
            ThrowIfNullOrEmpty(code, nameof(code));
            ThrowIfNull(redirectUri, nameof(redirectUri));

            var builder = ServiceRequest
                          .Post("tokens")
                          .WithQuery("code", code)
                          .WithQuery("redirect_uri", redirectUri.ToString());
            
            // The clientId query is added only when one is given. A null or empty clientId is
            // allowed, unlike code and redirectUri.
            if(!string.IsNullOrEmpty(clientId)) {
                builder.WithQuery("clientId", clientId);
            }

            return this.AsJson<TokenExchangeResult>(builder.Build(), token: cancellationToken);
        }

        /// <summary>
        /// Retrieve tokens based upon claims from DsAuth
        /// </summary>
        /// <param name="dsauthToken">Authorization token from DsAuth</param>
        /// <returns>Tokens</returns>
        public Task<TokenExchangeResult> ExchangeDsAuthToken(string dsauthToken, CancellationToken cancellationToken = default)
        {
            ThrowIfNullOrEmpty(dsauthToken, nameof(dsauthToken));
            var model = new DsAuthTokenModel { DsAuthToken = dsauthToken };
            var builder = ServiceRequest
                          .Post("tokens/dsauth")
                          .WithBodyAsJson(model);
            return this.AsJson<TokenExchangeResult>(builder.Build(), token: cancellationToken);
        }
        
        /// <summary>
        /// Verify the supplied bearer token.  This method will return original claims and refresh tokens
        /// after verifying that the required claims and validity from the original bearer
        /// </summary>
        /// <param name="bearer">bearer token to verify</param>
        /// <returns>Updated associated tokens with current claims</returns>
        public Task<TokenExchangeResult> RefreshTokenByRoot(
            string bearer,
            CancellationToken cancellationToken = default
        ) {
            // No null check is done on bearer here. With DefaultWhenNotFound, a not-found response
            // gives null rather than an exception.
            var builder = ServiceRequest
                          .Post("/root/tokens/refresh")
                          .WithBodyAsJson(bearer);
            return this.AsJson<TokenExchangeResult>(builder.Build(), ReturnStyle.DefaultWhenNotFound, token: cancellationToken);
        }
        /// <summary>
        /// Verify the supplied bearer token.  This method will return original claims and refresh tokens
        /// after verifying that the required claims and validity from the original bearer
        /// </summary>
        /// <param name="bearer">Root bearer token to verify</param>
        /// <returns>Original associated claims</returns>
        public Task<TokenExchangeResult> RefreshToken(string bearer, CancellationToken cancellationToken = default)
        {
            // An empty bearer would produce the header "CWSAuth bearer=" with no value, so it is
            // rejected up front.
            ThrowIfNullOrEmpty(bearer, nameof(bearer));
            var builder = ServiceRequest
                          .Post("tokens")
                          .WithHeader("Authorization", "CWSAuth bearer=" + bearer);
            return this.AsJson<TokenExchangeResult>(builder.Build(), ReturnStyle.DefaultWhenNotFound, token: cancellationToken);
        }

        /// <summary>
        /// Invalidates the refresh token.  This method will invalidate the Cws Identity cookie in the bearer by adding
        /// it to a blacklist and return 204 No Content based on result.
        /// </summary>
        /// <param name="bearer">the bearer containing the refresh token</param>
        /// <returns>True if the bearer was invalidated false otherwise.</returns>
        public Task<bool> Logoff(string bearer, CancellationToken cancellationToken = default)
        {
            ThrowIfNullOrEmpty(bearer, nameof(bearer));

            var builder = ServiceRequest
                          .Delete("tokens")
                          .WithHeader("Authorization", "CWSAuth bearer=" + bearer);
            // With DefaultWhenNotFound, a not-found response comes back as the default bool, false,
            // instead of throwing.
            return AsValue<bool>(builder.Build(), ReturnStyle.DefaultWhenNotFound, token: cancellationToken);
        }
        #endregion

        #region Public Keys

        /// <summary>
        /// Gets a list of the public keys for a service
        /// This will return all of the public keys registered for a service
        /// The service name is derived from the client credentials used to make the call.
        /// </summary>
        /// <returns>List of public keys.  Empty list if none found.</returns>
        public async Task<IEnumerable<string>> GetPublicKeys(
            CancellationToken cancellationToken = default
        ) {
            var builder = ServiceRequest.Get("publicKeys");
            var items = await AsJson<CollectionResultModel<string>>(builder.Build(), ReturnStyle.DefaultWhenNotFound, token: cancellationToken).ConfigureAwait(false);
            // A null result (not found) is passed on as null rather than an empty list.
            return items?.Items;
        }

        /// <summary>
        /// Gets a list of Public Keys for a service
        /// This will return all of the public keys registered for the service even if they have different instances
        /// </summary>
        /// <param name="serviceName">service name</param>
        /// <param name="instanceId">instance id, optional to allow getting list of all instances</param>
        /// <param name="geo">geography for the service default is "us"</param>
        /// <param name="includeExpired">true to include expired keys, false to not include expired keys</param>
        /// <returns>List of keys for an instance, empty list if none found</returns>
        public async Task<IEnumerable<string>> GetPublicKeys(
            string serviceName,
            string instanceId = null,
            string geo = null,
            bool includeExpired = false,
            CancellationToken cancellationToken = default
        ) {
            // Delegates to GetPublicKeysInfo and keeps only Items, so a not-found response gives
            // null.
            var info = await GetPublicKeysInfo(serviceName, instanceId, geo, includeExpired, cancellationToken).ConfigureAwait(false);
            return info?.Items;
        }

        /// <summary>
        /// Lookup the public key registrations using generic service profile
        /// Used primarily for platform service keys
        /// </summary>
        /// <param name="serviceProfile">platform service provider i.e  claims_v1 or encryption_cert_v1</param>
        /// <returns>ServiceRegistrationCollection</returns>
        public Task<ServiceRegistrationCollection> GetServiceProfileRegistrations(
            string serviceProfile,
            CancellationToken cancellationToken = default
        ) {
            ThrowIfNullOrEmpty(serviceProfile, nameof(serviceProfile));
            var builder = ServiceRequest.Get($"serviceProfiles/{serviceProfile}/publicKeys");
            // The unbuilt builder is passed straight in, and serviceProfile is placed into the
            // path as given.
            return AsJson<ServiceRegistrationCollection>(builder, ReturnStyle.DefaultWhenNotFound, token: cancellationToken);
        }

        /// <summary>
        /// Gets a PublicKeyGetModel with metadata about the list of Public Keys for a service
        /// This will return all of the public keys registered for the service even if they have different instances
        /// </summary>
        /// <param name="serviceName">service name</param>
        /// <param name="instanceId">instance id, optional to allow getting list of all instances</param>
        /// <param name="geo">geography for the service default is "us"</param>
        /// <param name="includeExpired">true to include expired keys, false to not include expired keys</param>
        /// <returns>metadata and list of keys for an instance</returns>
        public Task<PublicKeyCollection> GetPublicKeysInfo(
            string serviceName,
            string instanceId,
            string geo = null,
            bool includeExpired = false,
            CancellationToken cancellationToken = default
        ) {
            ThrowIfNullOrEmpty(serviceName, nameof(serviceName));
            // When instanceId is null or empty the route ends in a trailing slash, for example
            // "publicKeys/svc/". That form asks for every instance of the service rather than one
            // of them.
            var builder = ServiceRequest.Get($"publicKeys/{serviceName}/{(!string.IsNullOrEmpty(instanceId) ? instanceId : string.Empty)}");
            // geo is sent only when non-empty, so leaving it out lets the service use its default.
            if (!string.IsNullOrEmpty(geo)) {
                builder.WithQuery("geo", geo);
            }

            // The query is added only when includeExpired is true; false just leaves it out.
            if (includeExpired) {
                builder.WithQuery("includeExpired", "true");
            }
            return this.AsJson<PublicKeyCollection>(builder.Build(), ReturnStyle.DefaultWhenNotFound, token: cancellationToken);
        }

        /// <summary>
        /// Get details of all local keys (used for rotation)
        /// </summary>
        /// <param name="serviceName">name of service</param>
        /// <param name="instanceId">instance id (optional)</param>
        /// <param name="includeExpired">optional to include expired</param>
        /// <returns>collection of key pairs</returns>
        public Task<LocalPublicKeyCollection> GetLocalPublicKeysInfo(
            string serviceName,
            string instanceId,
            bool includeExpired,
            CancellationToken cancellationToken = default
        ) {
            ThrowIfNullOrEmpty(serviceName, nameof(serviceName));
            // This route has the same optional trailing instance segment as GetPublicKeysInfo,
            // under the "local/" prefix.
            var builder = ServiceRequest.Get($"local/publicKeys/{serviceName}/{(!string.IsNullOrEmpty(instanceId) ? instanceId : string.Empty)}");
            if (includeExpired) {
                builder.WithQuery("includeExpired", "true");
            }
            return this.AsJson<LocalPublicKeyCollection>(builder.Build(), ReturnStyle.DefaultWhenNotFound, token: cancellationToken);
        }

        /// <summary>
        /// Get a the registered services, instances and allowed names
        /// </summary>
        /// <returns>AllRegisteredServicesGetResultModel</returns>
        public Task<AllRegisteredServicesGetResultModel> GetRegisteredServices(
            CancellationToken cancellationToken = default
        ) {
            var builder = ServiceRequest.Get("publickeys/RegisteredServices");
            return this.AsJson<AllRegisteredServicesGetResultModel>(builder, ReturnStyle.DefaultWhenNotFound, token: cancellationToken);
        }

        /// <summary>
        /// Get a the registered services, instances and allowed names
        /// </summary>
        /// <param name="take">The number of records to take</param>
        /// <param name="continuationToken">The point at which to start the records</param>
        /// <returns>AllRegisteredServicesGetResultModel</returns>
        public Task<AllRegisteredServicesGetResultModel> GetRegisteredServices(
            int take,
            string continuationToken,
            CancellationToken cancellationToken = default
        ) {
            // The take and continuationToken pair is wrapped in a filter so there is one
            // query-building path.
            var filter = new RegisteredServicesFilter(take, continuationToken);
            return GetRegisteredServices(filter, cancellationToken);
        }

        /// <summary>
        /// Get a the registered services, instances and allowed names
        /// </summary>
        /// <param name="filter">The registered services filter</param>
        /// <returns>AllRegisteredServicesGetResultModel</returns>
        public Task<AllRegisteredServicesGetResultModel> GetRegisteredServices(
            RegisteredServicesFilter filter,
            CancellationToken cancellationToken = default
        ) {
            var builder = ServiceRequest.Get("publickeys/RegisteredServices");

            // filter must not be null, because ToParameters is called on it directly. Each pair it
            // returns becomes a query parameter.
            foreach (var item in filter.ToParameters())
            {
                builder.WithQuery(item.Key, item.Value);
            }

            return this.AsJson<AllRegisteredServicesGetResultModel>(builder.Build(), ReturnStyle.DefaultWhenNotFound, token: cancellationToken);
        }

        /// <summary>
        /// Sees if a key rotation is due
        /// </summary>
        /// <param name="serviceName">service name</param>
        /// <param name="instanceId">instance optional</param>
        /// <returns>true if rotation is due false otherwise</returns>
        public Task<bool> IsKeyRotationDue(
            string serviceName,
            string instanceId = null,
            CancellationToken cancellationToken = default
        ) {
            ThrowIfNullOrEmpty(serviceName, nameof(serviceName));
            // An empty instanceId leaves "publicKeys/RotationDue/{serviceName}/" with a trailing
            // slash. With DefaultWhenNotFound, a missing registration comes back as the default bool,
            // not an exception.
            var builder = ServiceRequest.Get($"publicKeys/RotationDue/{serviceName}/{(!string.IsNullOrEmpty(instanceId) ? instanceId : string.Empty)}");
            return this.AsValue<bool>(builder.Build(), ReturnStyle.DefaultWhenNotFound, token: cancellationToken);
        }

        /// <summary>
        /// Initiate a key rotation
        /// This will generate a new key pair.  Use GetLocalPublicKeysInfo to get the details
        /// </summary>
        /// <param name="model">KeyRotationModel</param>
        /// <param name="bearer">bearer for optional context and authorization</param>
        /// <returns>True if rotation was started</returns>
        public Task<bool> TriggerKeyRotation(
            KeyRotationModel model,
            string bearer = null,
            CancellationToken cancellationToken = default
        ) {
            ThrowIfNull(model, nameof(model));
            // Service and Instance must both be non-empty before rotation. Unlike the lookups,
            // this call has no all-instances form.
            ThrowIfNullOrEmpty(model.Service, nameof(model.Service));
            ThrowIfNullOrEmpty(model.Instance, nameof(model.Instance));

            var builder = ServiceRequest.Put("publicKeys/rotate")
                                        .WithBodyAsJson(model);

            if (!string.IsNullOrEmpty(bearer)) {
                // The bearer is wrapped in quotes here, while RefreshToken and Logoff send
                // "CWSAuth bearer=" + bearer without quotes. The header is only added when a
                // bearer is supplied.
                builder.WithHeader("Authorization", $"CWSAuth bearer=\"{bearer}\"");
            }
            // A false result covers every failure: rejection, network error or cancellation. Use
            // GetLocalPublicKeysInfo afterwards to see the new key pair.
            return AsBoolean(builder.Build(), token: cancellationToken);
        }

        /// <summary>
        /// Disable an existing public key registration so it will not be returned in get calls
        /// </summary>
        /// <param name="model"></param>
        /// <returns>true if the key was located and disabled</returns>
        public Task<bool> DisablePublicKey(
            PublicKeyIdentifierModel model,
            CancellationToken cancellationToken = default
        ) {
            ThrowIfNull(model, nameof(model));
            ThrowIfNullOrEmpty(model.Service, nameof(model.Service));
            // The "$Disable" path segment is sent literally. Service is the only field checked
            // before sending.
            var builder = ServiceRequest.Put("publickeys/$Disable")
                                        .WithBodyAsJson(model);
            // A not-found response gives false instead of throwing.
            return this.AsValue<bool>(builder.Build(), ReturnStyle.DefaultWhenNotFound, token: cancellationToken);
        }

        /// <summary>
        /// Enable an existing public key registration so it will be returned in get calls
        /// </summary>
        /// <param name="model"></param>
        /// <returns>true if the key was located and enabled</returns>
        public Task<bool> EnablePublicKey(
            PublicKeyIdentifierModel model,
            CancellationToken cancellationToken = default
        ) {
            ThrowIfNull(model, nameof(model));
            ThrowIfNullOrEmpty(model.Service, nameof(model.Service));
            // The "$Enable" path segment is sent literally, mirroring DisablePublicKey.
            var builder = ServiceRequest.Put("publickeys/$Enable")
                                        .WithBodyAsJson(model);
            // A not-found response gives false instead of throwing.
            return this.AsValue<bool>(builder.Build(), ReturnStyle.DefaultWhenNotFound, token: cancellationToken);
        }

        /// <summary>
        /// Registers a service and a public key.  A token with grant_authority of ServicePrivateKeyManager claim
        /// is required for authorization
        /// </summary>
        /// <param name="service">the service to register</param>
        public Task RegisterService(ServiceRegistrationModel service, CancellationToken cancellationToken = default)
        {
            ThrowIfNull(service, nameof(service));

            var builder = ServiceRequest
                          .Post("publicKeys")
                          .WithBodyAsJson(service);
            // Nothing comes back on success; any failure surfaces as a TrustClientException.
            return AsDiscard(builder.Build(), token: cancellationToken);
        }
        /// <summary>
        /// Registers a platform service and a public key.  A token with grant_authority of PlatformServicePrivateKeyManager claim
        /// is required for authorization
        /// </summary>
        /// <param name="service">the service to register</param>
        public Task RegisterPlatformService(
            PlatformServiceRegistrationModel service,
            CancellationToken cancellationToken = default
        ) {
            ThrowIfNull(service, nameof(service));

            var builder = ServiceRequest
                          .Post("platformkeys")
                          .WithBodyAsJson(service);
            // This posts to "platformkeys", not "publicKeys", so it reaches the platform
            // registration path with its own authority.
            return AsDiscard(builder.Build(), token: cancellationToken);
        }

        /// <summary>
        /// Updates the service registration using the public key and lifetime as the criterion
        /// </summary>
        /// <param name="service">the service to update</param>
        public Task<bool> UpdateServiceRegistration(ServiceRegistrationModel service, string geo = null, CancellationToken cancellationToken = default)
        {
            ThrowIfNull(service, nameof(service));
            ThrowIfNullOrEmpty(service.Service, nameof(service.Service));

            // Service and Instance go into the route, while only PublicKey and Lifetime go into
            // the body. Any other fields on the model are not sent by this call.
            var route = $"publicKeys/{service.Service}/{(!string.IsNullOrEmpty(service.Instance) ? service.Instance : string.Empty)}";

            // This anonymous type limits the JSON body to the two fields being updated. The
            // registration it updates is chosen by the route, not by the body.
            var updateProps = new
            {
                service.PublicKey,
                service.Lifetime
            };

            var builder = ServiceRequest
                          .Put(route)
                          .WithBodyAsJson(updateProps);

            if (!string.IsNullOrEmpty(geo)) {
                builder.WithQuery("geo", geo);
            }

            // AsBoolean turns any failure into false, so an update that failed on the server looks
            // the same as one that never reached it.
            return AsBoolean(builder.Build(), token: cancellationToken);
        }

        /// <summary>
        /// Gets the customer contact information for a registered service
        /// This information can be used to contact the service owner
        /// </summary>
        /// <param name="service">the service</param>
        /// <param name="instance">the instance</param>
        /// <returns>matching ContactInfoModel</returns>
        public Task<ContactInfoModel> GetContactInfo(
            string service,
            string instance,
            CancellationToken cancellationToken = default
        ) {
            ThrowIfNullOrEmpty(service, nameof(service));
            var request = ServiceRequest
                          .Get($"publicKeys/contactinfo/{service}/{(!string.IsNullOrEmpty(instance) ? instance : string.Empty)}")
                          .Build();
            return this.AsJson<ContactInfoModel>(request, ReturnStyle.DefaultWhenNotFound, token: cancellationToken);
        }

        /// <summary>
        /// Updates the customer contact information for a registered service
        /// This information can be used to contact the service owner
        /// </summary>
        /// <param name="service">the service</param>
        /// <param name="instance">the instance</param>
        /// <param name="model">the contact information</param>
        public Task UpdateContactInfo(
            string service,
            string instance,
            ContactInfoModel model,
            CancellationToken cancellationToken = default
        ) {
            ThrowIfNullOrEmpty(service, nameof(service));

            var request = ServiceRequest
                          .Put($"publicKeys/contactinfo/{service}/{(!string.IsNullOrEmpty(instance) ? instance : string.Empty)}")
                          .WithBodyAsJson(model);
            return this.AsDiscard(request.Build(), token: cancellationToken);
        }

        /// <summary>
        /// Gets the allowed names for a registered service
        /// </summary>
        /// <param name="service">the service</param>
        /// <param name="instance">the instance</param>
        /// <returns>matching AllowedNamesModel</returns>
        public Task<AllowedNamesModel> GetAllowedNames(
            string service,
            string instance,
            CancellationToken cancellationToken = default
        ) {
            ThrowIfNullOrEmpty(service, nameof(service));
            var request = ServiceRequest
                          .Get($"publicKeys/allowednames/{service}/{(!string.IsNullOrEmpty(instance) ? instance : string.Empty)}")
                          .Build();
            return this.AsJson<AllowedNamesModel>(request, ReturnStyle.DefaultWhenNotFound, token: cancellationToken);
        }

        /// <summary>
        /// Updates the allowed names for a registered service
        /// </summary>
        /// <param name="service">the service</param>
        /// <param name="instance">the instance</param>
        /// <param name="model">the allowed names</param>
        public Task UpdateAllowedNames(
            string service,
            string instance,
            AllowedNamesModel model,
            CancellationToken cancellationToken = default
        ) {
            ThrowIfNullOrEmpty(service, nameof(service));

            var request = ServiceRequest
                          .Put($"publicKeys/allowednames/{service}/{(!string.IsNullOrEmpty(instance) ? instance : string.Empty)}")
                          .WithBodyAsJson(model);
            return this.AsDiscard(request.Build(), token: cancellationToken);
        }

        /// <summary>
        /// Unregisters a service by deleting all the public key registrations for that service/instance
        /// A token with grant_authority of ServicePrivateKeyManager claim is required for authorization
        /// </summary>
        /// <param name="service">the service ownership to delete</param>
        /// <param name="instance">the specific instance</param>
        public Task UnregisterService(string service, string instance, string geo = null, CancellationToken cancellationToken = default)
        {
            // Neither service nor instance is validated here. A null value gives an empty path
            // segment, for example "publicKeys//", so the route may not match.
            var builder = ServiceRequest
                          .Delete($"publicKeys/{service}/{instance}");
            if (!string.IsNullOrEmpty(geo)) {
                builder.WithQuery("geo", geo);
            }
            return AsDiscard(builder.Build(), token: cancellationToken);
        }

        /// <summary>
        /// Unregisters a platform service by deleting all the public key registrations for that service/instance
        /// A token with grant_authority of PlatformServicePrivateKeyManager claim is required for authorization
        /// </summary>
        /// <param name="service">the service ownership to delete</param>
        /// <param name="instance">the specific instance</param>
        public Task UnregisterPlatformService(
            string service,
            string instance,
            string geo = null,
            CancellationToken cancellationToken = default
        ) {
            // This has the same unvalidated route shape as UnregisterService, under
            // "platformkeys".
            var builder = ServiceRequest
                          .Delete($"platformkeys/{service}/{instance}");
            if (!string.IsNullOrEmpty(geo)) {
                builder.WithQuery("geo", geo);
            }
            return AsDiscard(builder.Build(), token: cancellationToken);
        }
        #endregion

        #region Authorization
        /// <summary>
        /// Authorizes Info API call (GetExternalTokenClaims[V1])
        /// </summary>
        /// <remarks>Authorization is not allowed for anonymous calls</remarks>
        /// <param name="model">details for the authorization invoke.  Must contain all 3 (subject, resource, currentClaims) values </param>
        /// <returns>response from invoke</returns>
        public Task<AuthorizationResult> Authorize(
            AuthorizationModel model,
            CancellationToken cancellationToken = default
        ) {
            // model is not validated on the client side. Any missing subject, resource or claims
            // is left for the service to reject.
            var urlBuilder = ServiceRequest
                             .Post("Authorization")
                             .WithBodyAsJson(model);
            return this.AsJson<AuthorizationResult>(urlBuilder.Build(), token: cancellationToken);
        }
        #endregion

        #region service key capabilities
        /// <summary>
        /// Gets the service key capabilities of the service
        /// </summary>
        /// <returns>ServiceKeyCapabilities</returns>
        public Task<ServiceKeyCapabilities> GetServiceKeyCapabilities(CancellationToken cancellationToken = default) {
            var urlBuilder = ServiceRequest
                             .Get($"capabilities/serviceKeys");
            return this.AsJson<ServiceKeyCapabilities>(urlBuilder.Build(), token: cancellationToken);
        }

        #endregion

        #region external tokens

        /// <summary>
        /// Gets the ResourceTokens for the supplied provider 
        /// For Azure will return accessToken and refreshToken
        /// For Google will return idToken and refreshToken
        /// </summary>
        /// <param name="provider">Name of the claims source on the calling application oAuth2 application that will be shown to the user (e.g. 'Contoso Widgets')</param>
        /// <returns>retrieves the tokens </returns>
        public Task<ExternalTokenClaimsResult> GetExternalTokenClaimsWithResourceTokens(
            string provider,
            CancellationToken cancellationToken = default
        ) {
            ThrowIfNullOrEmpty(provider, nameof(provider));
            var request = ServiceRequest
                          .Get("ExternalTokenClaims/ResourceTokens")
                          .WithQuery("provider", provider)
                          .Build();
            // No ReturnStyle is given, so a not-found response throws instead of returning null.
            return this.AsJson<ExternalTokenClaimsResult>(request, token: cancellationToken);
        }
        
        /// <summary>
        /// Gets the cws claims found in name value pairs in deprecated token types for the supplied provider
        /// V1 - OperationTokenGrant, OnPremTokenGrant
        /// </summary>
        /// <param name="provider">Name of the claims source on the calling application oAuth2 application that will be shown to the user (e.g. 'Contoso Widgets')</param>
        /// <returns>Dictionary of name value pair string</returns>
        public Task<IDictionary<string, string>> GetExternalTokenClaims(
            string provider,
            CancellationToken cancellationToken = default
        ) {
            ThrowIfNullOrEmpty(provider, nameof(provider));
            var request = ServiceRequest
                          .Get("ExternalTokenClaims")
                          .WithQuery("provider", provider)
                          .Build();
            // No ReturnStyle is given, so a not-found response throws instead of returning null.
            return this.AsJson<IDictionary<string, string>>(request, token: cancellationToken);
        }

        #endregion

        #region Get Registration info

        /// <summary>
        /// Get the service registration info based on the key
        /// </summary>
        /// <returns>ServiceRegistrationResult</returns>
        public Task<ServiceRegistrationResult> GetRegistrationInfo(
            string publicKey,
            CancellationToken cancellationToken = default
        ) {
            // publicKey is passed as a query value with no null or empty check.
            var urlBuilder = ServiceRequest
                             .Get("publicKeys/registrations")
                             .WithQuery("publicKey", publicKey).Build();
            return this.AsJson<ServiceRegistrationResult>(urlBuilder, ReturnStyle.DefaultWhenNotFound, token: cancellationToken);
        }
        #endregion

        #region customer link

        /// <summary>
        /// Adds linked customers to a root. Only root tokens are used
        /// </summary>
        /// <param name="request">List of linked customers to be added</param>
        /// <returns>LinkedCustomersCreateModelResponse</returns>
        public async Task<LinkedCustomersCreateModelResult> CreateLinkedCustomers(
            LinkedCustomersCreateModelRequest request,
            CancellationToken cancellationToken = default
        ) {
            var urlBuilder = ServiceRequest
                             .Post("links")
                             .WithBodyAsJson(request);
            // No ReturnStyle is given, so a not-found response throws, unlike GetLinkedCustomers.
            return await AsJson<LinkedCustomersCreateModelResult>(urlBuilder, token: cancellationToken).ConfigureAwait(false) ;
            
        }
        
        /// <summary>
        /// Gets all linked customers associated to the root
        /// </summary>
        /// <returns>LinkedCustomersModel</returns>
        public async Task<LinkedCustomersCreateModelResult> GetLinkedCustomers(CancellationToken cancellationToken = default) {
            var urlBuilder = ServiceRequest
                             .Get("links");
            return await AsJson<LinkedCustomersCreateModelResult>(urlBuilder.Build(), ReturnStyle.DefaultWhenNotFound, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes all the linked customers associated with a root
        /// </summary>
        /// <param name="linkedCustomer">A linked customerId (Optional array field, if empty all the links are unlink)</param>
        /// <returns>True if all links successfully deleted</returns>
        public async Task<bool> DeleteLinkedCustomers(
            string linkedCustomer,
            CancellationToken cancellationToken = default
        ) {
            // With a null or empty linkedCustomer the route becomes "links/", which is a different
            // path from the "links" used by DeleteAllLinkedCustomers.
            var urlBuilder = ServiceRequest
                             .Delete($"links/{linkedCustomer}");
            // A not-found response gives false instead of throwing.
            return await AsValue<bool>(urlBuilder, ReturnStyle.DefaultWhenNotFound, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes all the linked customers associated with an authorized customer
        /// </summary>
        /// <returns>True if all links successfully deleted</returns>
        public Task<bool> DeleteAllLinkedCustomers(CancellationToken cancellationToken = default)
        {
            var urlBuilder = ServiceRequest
                             .Delete($"links");
            return AsValue<bool>(urlBuilder.Build(), ReturnStyle.DefaultWhenNotFound, token: cancellationToken);
        }

        #endregion

        #region Result processing

        /// <summary>
        /// Every failure becomes a TrustClientException. An HttpRequestException keeps its message,
        /// details and status code. Any other exception, cancellation included, is reported as
        /// ServiceUnavailable (503) with the original message as the details.
        /// </summary>
        private async Task<T> AsValue<T>(
            IServiceRequest request,
            ReturnStyle returnsStyle = ReturnStyle.ExceptionWhenNotSuccessful,
            CancellationToken token = default
        ) where T : IConvertible {
            try {
                return await ReturnAs<T>(request, returnsStyle, token).ConfigureAwait(false);
            }
            catch (HttpRequestException hre) {
                throw new TrustClientException(hre.Message, hre.GetDetails(), hre.GetStatusCode());
            }
            catch (Exception ex) {
                throw new TrustClientException("ServiceUnavailable", ex.Message, HttpStatusCode.ServiceUnavailable);
            }
        }

        private async Task<T> AsJson<T>(
            IServiceRequest request,
            ReturnStyle returnsStyle = ReturnStyle.ExceptionWhenNotSuccessful,
            CancellationToken token = default
        ) where T : class {
            try {
                return await ReturnJson<T>(request, returnsStyle, token).ConfigureAwait(false);
            }
            catch (HttpRequestException hre) {
                throw new TrustClientException(hre.Message, hre.GetDetails(), hre.GetStatusCode());
            }
            catch (Exception ex) {
                throw new TrustClientException("ServiceUnavailable", ex.Message, HttpStatusCode.ServiceUnavailable);
            }
        }

        /// <summary>
        /// This follows the same exception mapping as AsValue and AsJson. The response body is
        /// ignored, so callers only learn whether the call threw.
        /// </summary>
        private async Task AsDiscard(IServiceRequest request, CancellationToken token = default)
        {
            try {
                await ReturnDiscard(request, token).ConfigureAwait(false);
            }
            catch (HttpRequestException hre) {
                throw new TrustClientException(hre.Message, hre.GetDetails(), hre.GetStatusCode());
            }
            catch (Exception ex) {
                throw new TrustClientException("ServiceUnavailable", ex.Message, HttpStatusCode.ServiceUnavailable);
            }
        }

        /// <summary>
        /// Tries to process a request and return true if responds successfully and false otherwise
        /// </summary>
        /// <remarks>This method does not throw exceptions</remarks>
        private async Task<bool> AsBoolean(IServiceRequest request, CancellationToken token = default)
        {
            try {
                // Reaching the next return means ReturnDiscard completed without throwing. That is
                // the only success condition checked; no response content is inspected.
                await ReturnDiscard(request, token).ConfigureAwait(false);
            }
            catch (Exception) {
                return false;
            }
            return true;
        }

        #endregion
    }
}
