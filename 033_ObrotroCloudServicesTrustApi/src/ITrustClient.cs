using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Trust.Api.Models;
using Obrotro.CloudServices.Trust.Api.Models.Capabilities;

namespace Obrotro.CloudServices.Trust.Api
{
    /// <summary>
    /// Disposable, so dispose it when done to release the underlying HTTP resources.
    /// </summary>
    public interface ITrustClient : IDisposable
    {
        Uri BaseAddress { get; }

        /// <summary>
        /// Authorize
        /// </summary>
        /// <param name="model">AuthorizationModel containing properties needed for authorization process</param>
        /// <returns>Instance of <c>AuthorizationResult</c></returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<AuthorizationResult> Authorize(AuthorizationModel model, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the public keys of the platform service registrations
        /// </summary>
        /// <returns>List of public keys of the platform services</returns>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<IEnumerable<string>> GetPublicKeys(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the service public key for a specific service or service instance
        /// </summary>
        /// <param name="serviceName">Name of the service</param>
        /// <param name="instanceId">Id of the specific instance</param>
        /// <param name="geo">geographic location of the service</param>
        /// <param name="includeExpired">
        /// Specifies whether to return keys for service instances that have been expired.
        /// </param>
        /// <returns>String representing the service public key</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<IEnumerable<string>> GetPublicKeys(string serviceName, string instanceId = null, string geo = null, bool includeExpired = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the public keys and additional info for all resource locations for a service name.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<PublicKeyCollection> GetPublicKeysInfo(string serviceName,
            string instanceId,
            string geo = null,
            bool includeExpired = false,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the public keys and additional info for a service from the local storage.
        /// </summary>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<LocalPublicKeyCollection> GetLocalPublicKeysInfo(string serviceName, string instanceId, bool includeExpired,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the capabilities for the service keys
        /// </summary>
        Task<ServiceKeyCapabilities> GetServiceKeyCapabilities(CancellationToken cancellationToken = default);

        /// <summary>
        /// Registers a service instance with the Trust Api.
        /// If the service instance exists, the existing instance information will be updated.
        /// </summary>
        /// <returns>Value indicating success/failure of the operation.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task RegisterService(ServiceRegistrationModel service, CancellationToken cancellationToken = default);

        /// <summary>
        /// Registers a platform service instance with the Trust Api.
        /// If the service instance exists, the existing instance information will be updated.
        /// </summary>
        /// <remarks>
        /// Users need platform.admin rights to for any instance registration/deregistration operations.
        /// </remarks>
        /// <returns>Value indicating success/failure of the operation.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task RegisterPlatformService(PlatformServiceRegistrationModel service, CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes an instance registration from the Trust Api.
        /// </summary>
        /// <param name="service">Name of the service</param>
        /// <param name="instance">Instance identifier of the service</param>
        /// <param name="geo"> The geo.</param>
        /// <returns>Value indicating success/failure of the operation.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task UnregisterService(string service, string instance, string geo = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Unregister a platform service.
        /// </summary>
        /// <remarks>
        /// Users need platform.admin rights for any instance registration/deregistration operations.
        /// </remarks>
        /// <param name="service">Name of the service</param>
        /// <param name="instance">Instance identifier of the service</param>
        /// <param name="geo"> The geo.</param>
        /// <returns>Value indicating success/failure of the operation.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task UnregisterPlatformService(string service, string instance, string geo = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Updates an existing service instance in the Trust Api.
        /// </summary>
        /// <param name="geo"> The geo.</param>
        /// <returns>Value indicating success/failure of the operation.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<bool> UpdateServiceRegistration(ServiceRegistrationModel service, string geo = null, CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Gets the contact info for a service from the Trust Api.
        /// </summary>
        /// <param name="service"> Name of the service </param>
        /// <param name="instance">Instance identifier of the service</param>
        /// <returns>Contact info for the service</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<ContactInfoModel> GetContactInfo(string service, string instance, CancellationToken cancellationToken = default);

        /// <summary>
        /// Set contact info for a service on the Trust Api.
        /// </summary>
        /// <param name="service"> Name of the service </param>
        /// <param name="instance">Instance identifier of the service</param>
        /// <param name="model">Contact info to be set for the service</param>
        /// <remarks>This will overwrite any existing info contact info for the service.</remarks>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task UpdateContactInfo(string service, string instance, ContactInfoModel model, CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Gets the allowed names for a service from the Trust Api.
        /// </summary>
        /// <param name="service"> Name of the service </param>
        /// <param name="instance">Instance identifier of the service</param>
        /// <returns>Allowed names for the service</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<AllowedNamesModel> GetAllowedNames(string service, string instance, CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the alowed names for a service on the Trust Api.
        /// </summary>
        /// <remarks>This will overwrite existing allowed names for the service.</remarks>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task UpdateAllowedNames(string service, string instance, AllowedNamesModel model, CancellationToken cancellationToken = default);

        /// <summary>
        /// Checks whether the Trust Api is available.
        /// </summary>
        /// <returns>Value indicating whether the Trust Api is available.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        Task<bool> Ping(CancellationToken cancellationToken = default);

        /// <summary>
        /// Exchanges a client secret for a JWT token.
        /// </summary>
        /// <param name="clientId">The client identifier.</param>
        /// <param name="clientSecret">The client secret value.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The token exchange result.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<TokenExchangeResult> ExchangeSecret(string clientId, string clientSecret, CancellationToken cancellationToken = default);

        /// <summary>
        /// Exchanges an authorization code for a JWT token.
        /// </summary>
        /// <param name="code">The authorization code.</param>
        /// <param name="redirectUri">The redirect URI value.</param>
        /// <param name="clientId">The client identifier.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The token exchange result.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<TokenExchangeResult> ExchangeAuthorizationCode(string code, Uri redirectUri, string clientId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Exchanges a DS authentication token for a Cloud token
        /// </summary> 
        /// <param name="dsauthToken">The DS authentication token</param>
        Task<TokenExchangeResult> ExchangeDsAuthToken(string dsauthToken, CancellationToken cancellationToken = default);


        /// <summary>
        /// Gets external token claims.
        /// </summary>
        /// <param name="provider">The authentication provider.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The external claims.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<IDictionary<string, string>> GetExternalTokenClaims(string provider, CancellationToken cancellationToken = default);

        /// <summary>
        /// Like GetExternalTokenClaims, but values stay as objects so nested resource tokens
        /// survive.
        /// </summary>
        Task<ExternalTokenClaimsResult> GetExternalTokenClaimsWithResourceTokens(string provider, CancellationToken cancellationToken = default);

        /// <summary>
        /// Refreshes an authentication token.
        /// </summary>
        /// <param name="bearer">The JWT authentication token.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The token exchange result.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<TokenExchangeResult> RefreshToken(string bearer, CancellationToken cancellationToken = default);

        /// <summary>
        /// Refreshes a JWT token by root.
        /// </summary>
        /// <param name="bearer">The JWT authentication token.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>The token exchange result.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<TokenExchangeResult> RefreshTokenByRoot(string bearer, CancellationToken cancellationToken = default);

        /// <summary>
        /// Logs the user off from cloud services
        /// </summary>
        /// <param name="bearer">The bearer id that represents the user token</param>
        /// <returns>True if the user successfully logged off; false otherwise</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<bool> Logoff(string bearer, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets all services registered to the Trust Api
        /// </summary>
        /// <remarks>
        /// Results are paginated. 
        /// Use RegisteredServicesFilter.NextToken to fetch more.
        /// If RegisteredServicesFilter.NextToken is not specified all registered services are returned.
        /// </remarks>
        /// <returns>Registered services</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<AllRegisteredServicesGetResultModel> GetRegisteredServices(CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets all services registered to the Trust Api
        /// </summary>
        /// <remarks>
        /// Results are paginated. 
        /// Use RegisteredServicesFilter.NextToken to fetch more.
        /// If RegisteredServicesFilter.NextToken is not specified all registered services are returned.
        /// </remarks>
        /// <param name="take">The number of results to take</param>
        /// <param name="continuationToken">A token marking where to start fetching registered services from. This is NextToken from the previous call</param>
        /// <returns>Registered services</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<AllRegisteredServicesGetResultModel> GetRegisteredServices(int take, string continuationToken,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets all services registered to the Trust Api
        /// </summary>
        /// <remarks>
        /// Results are paginated. 
        /// Use RegisteredServicesFilter.NextToken to fetch more.
        /// If RegisteredServicesFilter.NextToken is not specified all registered services are returned.
        /// </remarks>
        /// <param name="filter">The criteria used to filter registered service</param>
        /// <returns>Registered services</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<AllRegisteredServicesGetResultModel> GetRegisteredServices(RegisteredServicesFilter filter,
            CancellationToken cancellationToken = default);
        
        /// <summary>
        /// Determines whether key rotation is due for a service
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown if serviceName is null.</exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException"></exception>
        Task<bool> IsKeyRotationDue(string serviceName, string instanceId = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Triggers a key rotation for a service
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown if model is null.</exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException"></exception>
        Task<bool> TriggerKeyRotation(KeyRotationModel model, string bearer = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Disables a public key
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown if model is null.</exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException"></exception>
        Task<bool> DisablePublicKey(PublicKeyIdentifierModel model, CancellationToken cancellationToken = default);

        /// <summary>
        /// Enables a public key
        /// </summary>
        /// <exception cref="ArgumentNullException">Thrown if model is null.</exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException"></exception>
        Task<bool> EnablePublicKey(PublicKeyIdentifierModel model, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the registrations associated with a specific service profile.
        /// </summary>
        /// <returns>The registrations associated with a specific service profile.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException"></exception>
        Task<ServiceRegistrationCollection> GetServiceProfileRegistrations(string serviceProfile, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the service registration information belonging to a given public key.
        /// </summary>
        /// <param name="publicKey">The public key used to verify the service token.</param>
        /// <returns>Service registration belonging to a public key.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException"></exception>
        Task<ServiceRegistrationResult> GetRegistrationInfo(string publicKey, CancellationToken cancellationToken = default);


        /// <summary>
        /// Creates the linked customers.
        /// </summary>
        /// <remarks>
        /// Users need root.admin rights to create linked customers.
        /// </remarks>
        /// <param name="request">Creates linked customers in the Trust Api.</param>
        /// <returns>Value indicating success/failure of the operation.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<LinkedCustomersCreateModelResult> CreateLinkedCustomers(LinkedCustomersCreateModelRequest request, CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the linked customers.
        /// </summary>
        /// <returns>Value indicating success/failure of the operation.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<LinkedCustomersCreateModelResult> GetLinkedCustomers(CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes the linked customers.
        /// </summary>
        /// <param name="linkedCustomer">Deletes the linked customers.</param>
        /// <returns>Value indicating success/failure of the operation.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<bool> DeleteLinkedCustomers(string linkedCustomer, CancellationToken cancellationToken = default);

        /// <summary>
        /// Deletes the linked customers.
        /// </summary>
        /// <returns>Value indicating success/failure of the operation.</returns>
        /// <exception cref="ArgumentNullException"></exception>
        /// <exception cref="TaskCanceledException"></exception>
        /// <exception cref="TrustClientException">Thrown when Http status indicates non-success.</exception>
        Task<bool> DeleteAllLinkedCustomers(CancellationToken cancellationToken = default);
    }
}
