using Obrotro.IdentityManagement.Client.Models.Cache;
using Obrotro.IdentityManagement.Client.Models.CipClients;
using Obrotro.IdentityManagement.Client.Models.Clients;
using Obrotro.IdentityManagement.Client.Models.Customers;
using Obrotro.IdentityManagement.Client.Models.Profiles;
using Obrotro.IdentityManagement.Client.Models.Principals;
using Obrotro.IdentityManagement.Client.Models.Tokens;
using Obrotro.IdentityManagement.Client.Models.UserInfo;
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.IdentityManagement.Client.Models;
using Obrotro.IdentityManagement.Client.Models.Google;
using Obrotro.IdentityManagement.Client.Models.Okta;
using Obrotro.IdentityManagement.Client.Models.OIDC;
using Obrotro.IdentityManagement.Client.Models.Radius;
using Obrotro.IdentityManagement.Context;
using System.Linq;
using Obrotro.IdentityManagement.Client.Models.AppClients;
using Obrotro.IdentityManagement.Client.Models.Sessions;
using Obrotro.IdentityManagement.Client.Models.Principals.ServicePrincipals;

namespace Obrotro.IdentityManagement.Client
{
    /// <summary>
    /// Implementations are disposable, so callers that create a client own it and should dispose it
    /// when finished. Every operation returns its outcome wrapped in a ResultModel rather than a
    /// bare value.
    /// </summary>
    public interface IIdentityManagementClient : IDisposable
    {
        /// <summary>
        /// The transaction id used in requests for tracing and diagnostics
        /// </summary>
        string TransactionId { get; set; }

        /// <summary>
        /// The uri to the Athena Service that the client called
        /// </summary>
        string AthenaServiceUri { get; }

        /// <summary>
        /// Gets a cache item
        /// </summary>
        /// <param name="collection">The collection name</param>
        /// <param name="key">The key</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<CacheItemResultModel>> GetCacheItem(string collection, string key, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Sets a cache item
        /// </summary>
        /// <param name="collection">The collection name</param>
        /// <param name="key">The key</param>
        /// <param name="model">The cache item</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<CacheItemResultModel>> SetCacheItem(string collection, string key, SetCacheItemModel model, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Removes a cache item
        /// </summary>
        /// <param name="collection">The collection name</param>
        /// <param name="key">The key</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<bool>> RemoveCacheItem(string collection, string key, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Gets all customers, with or without a starting customer id
        /// </summary>
        /// <param name="customerId">The customer id to begin with</param>
        /// <param name="take">The number of customers to grab, from the starting point</param>
        /// <param name="nextToken">The token to pass for pagination</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<AllCustomersResultModel>> GetAllCustomers(string customerId, int take, string nextToken, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Same call as the overload above, plus a cancellation token. The token sits before the
        /// optional headers so the headers can stay optional. Pass the nextToken from a previous
        /// page to continue paging, and take to limit the page size.
        /// </summary>
        Task<ResultModel<AllCustomersResultModel>> GetAllCustomers(string customerId, int take, string nextToken, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Gets all customers that are associated with the alias
        /// </summary>
        /// <param name="aliases">The aliases to search for</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<CustomersResultModel>> GetCustomersByAlias(IEnumerable<CustomerAliasModel> aliases, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the alias lookup above. The result is a collection because several
        /// customers can match the given aliases.
        /// </summary>
        Task<ResultModel<CustomersResultModel>> GetCustomersByAlias(IEnumerable<CustomerAliasModel> aliases, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Posts an alias to a customer
        /// </summary>
        /// <param name="customerId">The Customer ID</param>
        /// <param name="aliases">The aliases to add</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<CustomerResultModel>> AddCustomerAlias(string customerId, IEnumerable<CustomerAliasModel> aliases, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. Several aliases can be posted to the customer in
        /// one call.
        /// </summary>
        Task<ResultModel<CustomerResultModel>> AddCustomerAlias(string customerId, IEnumerable<CustomerAliasModel> aliases, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Deletes an alias from a customer
        /// </summary>
        /// <param name="customerId">The Customer ID</param>
        /// <param name="aliasType">The type of the alias being removed</param>
        /// <param name="alias">The alias being removed</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<CustomerResultModel>> RemoveCustomerAlias(string customerId, string aliasType, string alias, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. Both aliasType and alias are needed to name the
        /// alias being removed.
        /// </summary>
        Task<ResultModel<CustomerResultModel>> RemoveCustomerAlias(string customerId, string aliasType, string alias, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Adds an Auth Domain to a Customer
        /// </summary>
        /// <param name="customerId">The Customer ID</param>
        /// <param name="authDomain">The auth domain</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<CustomerResultModel>> AddAuthDomain(string customerId, CustomerAuthDomainModel authDomain, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. The customer id and the auth domain model are
        /// passed separately.
        /// </summary>
        Task<ResultModel<CustomerResultModel>> AddAuthDomain(string customerId, CustomerAuthDomainModel authDomain, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Updates the is_primary property of an Auth Domain
        /// </summary>
        /// <param name="customerId">The Customer ID</param>
        /// <param name="name">The name of the Auth Domain</param>
        /// <param name="product">The product this Auth Domain is associated with</param>
        /// <param name="authDomain">The update Auth Domain model</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<CustomerResultModel>> UpdateAuthDomain(string customerId, string name, string product, CustomerUpdateAuthDomainModel authDomain, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. An auth domain is identified by its name
        /// together with its product, so both must match the existing entry.
        /// </summary>
        Task<ResultModel<CustomerResultModel>> UpdateAuthDomain(string customerId, string name, string product, CustomerUpdateAuthDomainModel authDomain, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Deletes an Auth Domain from a Customer
        /// </summary>
        /// <param name="customerId">The Customer ID</param>
        /// <param name="authDomainName">The Auth Domain name</param>
        /// <param name="product">The product this Auth Domain is associated with</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<CustomerResultModel>> RemoveAuthDomain(string customerId, string authDomainName, string product, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. As with updates, the domain is identified by
        /// name plus product.
        /// </summary>
        Task<ResultModel<CustomerResultModel>> RemoveAuthDomain(string customerId, string authDomainName, string product, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Creates a customer
        /// </summary>
        /// <param name="model">The customer model</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<CustomerResultModel>> CreateCustomer(CustomerCreateModel model, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above.
        /// </summary>
        Task<ResultModel<CustomerResultModel>> CreateCustomer(CustomerCreateModel model, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Deletes a Customer ID
        /// </summary>
        /// <param name="customerId">The Customer ID</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<bool>> DeleteCustomer(string customerId, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. The result carries a bool rather than the
        /// deleted customer.
        /// </summary>
        Task<ResultModel<bool>> DeleteCustomer(string customerId, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Gets a Customer By Auth Domain
        /// </summary>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<CustomerResultModel>> GetCustomerByAuthDomain(string authDomainName, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the lookup above, which passes no product.
        /// </summary>
        Task<ResultModel<CustomerResultModel>> GetCustomerByAuthDomain(string authDomainName, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// This overload narrows the lookup by product, since the same domain name can be tied to
        /// different products.
        /// </summary>
        Task<ResultModel<CustomerResultModel>> GetCustomerByAuthDomain(string authDomainName, string product, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the product-qualified lookup above.
        /// </summary>
        Task<ResultModel<CustomerResultModel>> GetCustomerByAuthDomain(string authDomainName, string product, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Checks if an Auth Domain exists at any Customer
        /// </summary>
        /// <param name="product">The product the Auth Domain is associated with</param>
        /// <param name="authDomainName">The Auth Domain name</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<bool>> CheckIfAuthDomainExists(string product, string authDomainName, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the existence check above.
        /// </summary>
        Task<ResultModel<bool>> CheckIfAuthDomainExists(string authDomainName, string product, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Gets a principal by its Subject ID (sub)
        /// </summary>
        /// <param name="sub">The Subject ID (sub)</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <exception cref="ArgumentNullException">When 'sub' is null or empty. Athena supplies default 'sub' if it is invoked anonymously</exception>
        Task<ResultModel<GetPrincipalResultModel>> GetPrincipalBySub(string sub, CancellationToken cancellationToken = default, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Gets all customers associated with principal
        /// </summary>
        /// <param name="subject">The Subject ID</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        /// <param name="cancellationToken">The cancellation token</param>
        Task<ResultModel<PrincipalCustomersResultModel>> GetPrincipalCustomers(string subject, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. The result lists every customer linked to the
        /// subject.
        /// </summary>
        Task<ResultModel<PrincipalCustomersResultModel>> GetPrincipalCustomers(string subject, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Gets all principals, with or without a starting customer id
        /// </summary>
        /// <param name="customerId">The customer id to begin with</param>
        /// <param name="take">The number of customers to grab, from the starting point</param>
        /// <param name="nextToken">The token to pass for pagination</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<AllPrincipalsResultModel>> GetPrincipalsByCustomer(string customerId, int take, string nextToken, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. Paging works as in GetAllCustomers: pass the
        /// nextToken from the previous page, and take to limit the page size.
        /// </summary>
        Task<ResultModel<AllPrincipalsResultModel>> GetPrincipalsByCustomer(string customerId, int take, string nextToken, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Gets all principals that are associated with the primary email
        /// </summary>
        /// <param name="email">The primary email alias to search for</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<PrincipalsResultModel>> GetPrincipalsByPrimaryEmail(string email, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. The result is a collection because more than one
        /// principal can share a primary email.
        /// </summary>
        Task<ResultModel<PrincipalsResultModel>> GetPrincipalsByPrimaryEmail(string email, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Gets all principals that are associated with the aliases
        /// </summary>
        /// <param name="query">The aliases to search for</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<PrincipalsResultModel>> GetPrincipalsByAliases(IEnumerable<PrincipalAliasQueryModel> query, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. Each query entry describes one alias to match.
        /// </summary>
        Task<ResultModel<PrincipalsResultModel>> GetPrincipalsByAliases(IEnumerable<PrincipalAliasQueryModel> query, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Posts an alias to a principal
        /// </summary>
        /// <param name="sub">The principal (subject) id, to add the alias to</param>
        /// <param name="alias">The alias</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<PrincipalResultModel>> AddPrincipalAlias(string sub, PrincipalAliasModel alias, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above, which posts a single alias.
        /// </summary>
        Task<ResultModel<PrincipalResultModel>> AddPrincipalAlias(string sub, PrincipalAliasModel alias, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Posts aliases to a principal
        /// </summary>
        /// <param name="sub">The principal (subject) id, to add aliases to</param>
        /// <param name="aliases">The aliases</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<PrincipalResultModel>> AddPrincipalAliases(string sub, IEnumerable<PrincipalAliasModel> aliases, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. Use it to add several aliases in one request
        /// instead of calling AddPrincipalAlias repeatedly.
        /// </summary>
        Task<ResultModel<PrincipalResultModel>> AddPrincipalAliases(string sub, IEnumerable<PrincipalAliasModel> aliases, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Posts a customer to a principal
        /// </summary>
        /// <param name="sub">The principal (subject) id, to add the customer to</param>
        /// <param name="customerId">The customer id</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<PrincipalResultModel>> AddPrincipalCustomer(string sub, string customerId, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above, which links the principal to a customer.
        /// </summary>
        Task<ResultModel<PrincipalResultModel>> AddPrincipalCustomer(string sub, string customerId, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Creates a principal
        /// </summary>
        /// <param name="model">The principal model</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<PrincipalResultModel>> CreatePrincipal(PrincipalCreateModel model, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above.
        /// </summary>
        Task<ResultModel<PrincipalResultModel>> CreatePrincipal(PrincipalCreateModel model, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Updates a principal
        /// </summary>
        /// <param name="sub">The Subject ID of the principal</param>
        /// <param name="model">The principal model</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<PrincipalResultModel>> UpdatePrincipal(string sub, PrincipalUpdateModel model, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. The sub names the principal, and the model
        /// carries the changes.
        /// </summary>
        Task<ResultModel<PrincipalResultModel>> UpdatePrincipal(string sub, PrincipalUpdateModel model, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Deletes an alias from a principal
        /// </summary>
        /// <param name="sub">The Subject ID of the principal</param>
        /// <param name="type">The type of the alias being removed</param>
        /// <param name="alias">The alias being removed</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<PrincipalResultModel>> DeletePrincipalAlias(string sub, string type, string alias, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. The alias type and value together identify the
        /// alias to remove.
        /// </summary>
        Task<ResultModel<PrincipalResultModel>> DeletePrincipalAlias(string sub, string type, string alias, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Deletes a customer from a principal
        /// </summary>
        /// <param name="sub">The Subject ID of the principal</param>
        /// <param name="customerId">The customer</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<PrincipalResultModel>> DeletePrincipalCustomer(string sub, string customerId, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. It removes only the link between the principal
        /// and the customer.
        /// </summary>
        Task<ResultModel<PrincipalResultModel>> DeletePrincipalCustomer(string sub, string customerId, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Deletes a principal
        /// </summary>
        /// <param name="sub">The Subject ID of the principal</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        /// <param name="cancellationToken">The cancellation token</param>
        Task<ResultModel<bool>> DeletePrincipal(string sub, CancellationToken cancellationToken = default, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Gets user info based on the subject
        /// </summary>
        /// <param name="bearerToken">The user's bearer token</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<ExternalUserInfoModel>> GetUserInfo(string bearerToken, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. The bearer token passed here is the user's own
        /// token, which is a separate thing from the request headers.
        /// </summary>
        Task<ResultModel<ExternalUserInfoModel>> GetUserInfo(string bearerToken, CancellationToken cancellationToken,  HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Refreshes the token
        /// </summary>
        /// <param name="type">The type of the token</param>
        /// <param name="id">The ID of the token</param>
        /// <param name="expiration">The new expiration time of the token in minutes</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<bool>> RefreshTokenInLocalRegionAsync(string type, string id, int expiration,
            HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. The expiration is given in minutes, so 60 means
        /// one hour.
        /// </summary>
        Task<ResultModel<bool>> RefreshTokenInLocalRegionAsync(string type, string id, int expiration, CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Gets the specified token
        /// </summary>
        /// <param name="type">The type of the token</param>
        /// <param name="id">The ID of the token</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<RemoteTokenModel>> GetTokenInLocalRegionAsync(string type, string id,  HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. A token is identified by its type and id
        /// together.
        /// </summary>
        Task<ResultModel<RemoteTokenModel>> GetTokenInLocalRegionAsync(string type, string id, CancellationToken cancellationToken,  HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Deletes the specified token
        /// </summary>
        /// <param name="type">The type of the token</param>
        /// <param name="id">The ID of the token</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<bool>> DeleteTokenInLocalRegionAsync(string type, string id,
            HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. It deletes one token, identified by type and id.
        /// </summary>
        Task<ResultModel<bool>> DeleteTokenInLocalRegionAsync(string type, string id, CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Gets tokens
        /// </summary>
        /// <param name="sub">Subject ID</param>
        /// <param name="type">Token type</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<TokenListResult>> GetTokensInLocalRegionAsync(string sub, string type, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. It lists the subject's tokens of the given type.
        /// </summary>
        Task<ResultModel<TokenListResult>> GetTokensInLocalRegionAsync(string sub, string type, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Deletes tokens
        /// </summary>
        /// <param name="sub">Subject ID</param>
        /// <param name="clientid">Client ID</param>
        /// <param name="type">Token type</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<bool>> DeleteTokensInLocalRegionAsync(string sub,
            string clientid, string type, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. Subject, client id and type together select the
        /// tokens to delete.
        /// </summary>
        Task<ResultModel<bool>> DeleteTokensInLocalRegionAsync(string sub,
            string clientid, string type, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Gets claims in user profile
        /// </summary>
        /// <param name="sub">Subject ID</param>
        /// <param name="clientid">Client ID. If not provided, returns claims from the Principal Profile (this is also known as user claim)</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<ProfileListResult>> GetClaimsInLocalRegionAsync(string sub,
            string clientid, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. Without a client id, the claims come from the
        /// principal profile.
        /// </summary>
        Task<ResultModel<ProfileListResult>> GetClaimsInLocalRegionAsync(string sub,
            string clientid, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Sets claims in user profile
        /// </summary>
        /// <param name="sub">Subject ID</param>
        /// <param name="clientid">Client ID. If not provided, returns claims from the Principal Profile (this is also known as user claim)</param>
        /// <param name="model">The claims</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<ProfileListResult>> SetClaimsInLocalRegionAsync(string sub,
            string clientid, ProfilesUpdateModel model, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. The client id selects which profile is written,
        /// as it does for reads.
        /// </summary>
        Task<ResultModel<ProfileListResult>> SetClaimsInLocalRegionAsync(string sub,
            string clientid, ProfilesUpdateModel model, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Gets self-served client only if the client does not force-state.
        /// </summary>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<ClientModel>> GetSelfClient(HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Updates self-served client properties only if it force-state is false.
        /// </summary>
        /// <param name="model">The UpdateSelfRequestModel model</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<UpdateClientResultModel>> UpdateSelfClient(UpdateSelfClientModel model, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Add redirect uris to a self-served client if the client does not have force-state.
        /// </summary>
        /// <param name="model">The add redirect uris request model</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<UpdateClientResultModel>> AddRedirectUrisSelf(AddRedirectUrisSelfModel model, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Gets a session token from a different region
        /// </summary>
        /// <returns>The session token</returns>
        Task<ResultModel<string>> GetSessionTokenInRemoteRegionAsync(string key, CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Creates a CIP client configuration
        /// </summary>
        /// <param name="model">The CIP client</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<CipClientResult>> CreateCipClient(CreateCipClientModel model, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above.
        /// </summary>
        Task<ResultModel<CipClientResult>> CreateCipClient(CreateCipClientModel model, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Deletes a CIP client configuration
        /// </summary>
        /// <param name="id">The config ID</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<bool>> DeleteCipClient(string id, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. The config is identified by the id returned when
        /// it was created.
        /// </summary>
        Task<ResultModel<bool>> DeleteCipClient(string id, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Tests a CIP client configutaion
        /// </summary>
        /// <param name="id">The config ID</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<CipClientTestResult>> TestCipClient(string id, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. The result is a test report, not the config
        /// itself.
        /// </summary>
        Task<ResultModel<CipClientTestResult>> TestCipClient(string id, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Gets a Obrotro Workspace Id's MFA devices.
        /// </summary>
        /// <param name="oid">Unique Obrotro Workspace Id</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        /// <returns>The MFA device information</returns>
        Task<ResultModel<Models.AuthenticationDevices.AuthenticationDevices>> GetAuthenticationDevices(string oid, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above.
        /// </summary>
        Task<ResultModel<Models.AuthenticationDevices.AuthenticationDevices>> GetAuthenticationDevices(string oid, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Deletes a Obrotro Workspace Id's MFA device/s
        /// </summary>
        /// <param name="oid">Unique Obrotro Workspace Id</param>
        /// <param name="deviceName">The device name (i.e. Device 10). If not supplied, then it will clear out all MFA devices from OTPstore.</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        /// <returns>The MFA device information</returns>
        Task<ResultModel<bool>> DeleteAuthenticationDevice(string oid, string deviceName = "", HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Cancellable form of the overload above. Here deviceName has no default, so the caller
        /// must always pass a value.
        /// </summary>
        Task<ResultModel<bool>> DeleteAuthenticationDevice(string oid, string deviceName, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Stores/updates the secrets for a Okta IdP
        /// </summary>
        /// <param name="request">The request to store </param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        /// <returns>The result</returns>
        Task<ResultModel<StoreSecretsResult>> StoreOktaSecrets(StoreSecretsRequest request, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Stores/updates the secrets for a Google IdP
        /// </summary>
        /// <param name="request">The request to store </param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        /// <returns>The result</returns>
        Task<ResultModel<GoogleStoreSecretsResult>> StoreGoogleSecrets(GoogleStoreSecretsRequest request, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Performs the ROPC grant to get a token, using the supplied username (UPN or Email address) and password
        /// </summary>
        /// <param name="username">The username (UPN or Email address)</param>
        /// <param name="password">The password</param>
        /// <param name="scope">The OIDC scope to request. Typically "openid."</param>
        /// <param name="acrValues">The ACR values to be passed along the the IDP. This is an advanced parameter - typically should be left null.</param>
        /// <param name="context">The request context</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        /// <returns>The result</returns>
        Task<ResultModel<TokenResponseModel>> GetTokenByUsernameAndPassword(
            string username,
            string password,
            string scope,
            string acrValues = null,
            ObrotroRequestContext context = null,
            CancellationToken cancellationToken = default,
            HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Gets the MFA info for a Obrotro Workspace ID
        /// </summary>
        /// <param name="sub">The sub of the Obrotro Workspace ID</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        /// <returns>The result</returns>
        Task<ResultModel<PrincipalMfaResult>> GetPrincipalMfaBySubAsync(
            string sub,
            CancellationToken cancellationToken = default,
            HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Gets the MFA info for a Obrotro Workspace ID by alias
        /// </summary>
        /// <param name="type">The type of alias used for MFA (UPN, OpenId.Email)</param>
        /// <param name="alias">The Obrotro Workspace alias (a UPN or Email address)</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        /// <returns>The result</returns>
        Task<ResultModel<PrincipalMfaResult>> GetPrincipalMfaByAliasAsync(
            string type,
            string alias,
            CancellationToken cancellationToken = default,
            HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Determines if connectivity to a Radius server is successful for admin MFA auth testing
        /// </summary>
        /// <param name="request">The request to validate</param>
        /// <param name="context">The request context</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        /// <returns>The result</returns>
        Task<ResultModel<bool>> TestRadiusConnectivity(
            RadiusServerTestRequest request,
            ObrotroRequestContext context = null,
            CancellationToken cancellationToken = default,
            HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Stores the Radius secret (admin only)
        /// </summary>
        /// <param name="request">The request to validate</param>
        /// <param name="context">The request context</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        /// <returns>The result</returns>
        Task<ResultModel<StoreRadiusSecretResult>> StoreRadiusSecret(
            StoreRadiusSecretRequest request,
            ObrotroRequestContext context = null,
            CancellationToken cancellationToken = default,
            HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Replaces the Radius secret (admin only)
        /// </summary>
        /// <param name="request">The request to validate</param>
        /// <param name="context">The request context</param>
        /// <param name="cancellationToken">The cancellation token</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        /// <returns>The result</returns>
        Task<ResultModel<ReplaceRadiusSecretResult>> ReplaceRadiusSecret(
            ReplaceRadiusSecretRequest request,
            ObrotroRequestContext context = null,
            CancellationToken cancellationToken = default,
            HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Creates a new app client
        /// </summary>
        /// <param name="appClientsCreateRequest">The request to create the app client</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        /// <returns>The app client that was created</returns>
        Task<ResultModel<AppClientsCreateResponse>> CreateAppClient(AppClientsCreateRequest appClientsCreateRequest, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Invalidates sessions
        /// </summary>
        /// <param name="model">The model</param>
        /// <param name="requestHeaders">The HTTP request headers</param>
        Task<ResultModel<bool>> InvalidateSessions(InvalidateSessionsModel model, HttpRequestHeaders requestHeaders = null);

        /// <summary>
        /// Creates a service principal. These service-principal calls take a cancellation token and
        /// offer no overload without one.
        /// </summary>
        Task<ResultModel<CreateServicePrincipalResponse>> CreateServicePrincipal(CreateServicePrincipalRequest request, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Rotates the secret of the service principal named by id, using the settings in the
        /// request.
        /// </summary>
        Task<ResultModel<RotateServicePrincipalSecretResponse>> RotateServicePrincipalSecret(string id, RotateServicePrincipalSecretRequest request, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Replaces the secret of the service principal named by id. It is a separate operation
        /// from rotation and takes its own request type.
        /// </summary>
        Task<ResultModel<ReplaceServicePrincipalSecretResponse>> ReplaceServicePrincipalSecret(string id, ReplaceServicePrincipalSecretRequest request, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Deletes only the secondary secret of the service principal named by id. The principal
        /// itself is kept.
        /// </summary>
        Task<ResultModel<bool>> DeleteServicePrincipalSecondarySecret(string id, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);
        /// <summary>
        /// Deletes the service principal named by id. The result carries a bool rather than the
        /// deleted principal.
        /// </summary>
        Task<ResultModel<bool>> DeleteServicePrincipal(string id, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null);
    }
}
