/*
 * Wraps the identity-management HTTP API as one typed async method per endpoint, covering caches,
 * clients, customers, principals, service principals, tokens, profiles, sessions and
 * identity-provider secrets. Each public method checks its arguments, builds an absolute URI by
 * appending a path to the trimmed service URL, creates an HttpRequestMessage and hands it to
 * SendRequestAsync. SendRequestAsync first calls ApplyRequestHeadersAndPayload to copy caller
 * headers, add Basic client credentials and attach a JSON body. It then sends through a
 * short-lived HttpClient over one shared message handler and turns the response into a
 * ResultModel, a null, or an ActorServiceException. Dispose releases the handler only when this
 * instance owns it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net;
using System.Security.Claims;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.IdentityManagement.Context;
using Obrotro.IdentityManagement.Client.Models;
using Obrotro.IdentityManagement.Client.Models.Clients;
using Obrotro.IdentityManagement.Client.Models.Customers;
using Obrotro.IdentityManagement.Client.Models.Principals;
using Obrotro.IdentityManagement.Client.Models.Profiles;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Web;
using Obrotro.IdentityManagement.Client.Models.CipClients;
using Obrotro.IdentityManagement.Client.Models.AuthenticationDevices;
using Obrotro.IdentityManagement.Client.Models.Tokens;
using Obrotro.IdentityManagement.Client.Models.UserInfo;
using Obrotro.IdentityManagement.Client.Models.Principals.ServicePrincipals;
using Obrotro.IdentityManagement.Client.Models.OIDC;
using Obrotro.IdentityManagement.Client.Models.Cache;
using Obrotro.IdentityManagement.Client.Models.Google;
using Obrotro.IdentityManagement.Client.Models.Okta;
using Obrotro.IdentityManagement.Client.Models.Radius;
using Obrotro.IdentityManagement.Interfaces;
using Obrotro.IdentityManagement.Client.Models.AppClients;
using Obrotro.IdentityManagement.Client.Models.Sessions;

namespace Obrotro.IdentityManagement.Client
{
    /// <summary>
    /// Represents IM client
    /// </summary>
    public sealed class IdentityManagementClient : IIdentityManagementClient, IDisposable
    {
        /// <summary>
        /// Header used to send the transaction ID between services
        /// </summary>
        public const string TransactionIdHeader = "X-ATH-TransactionId";

        /// <summary>
        /// Header used to send the regional session ID between services
        /// </summary>
        public const string RegionSessionIdHeader = "X-ATH-Region-SessionId";
        
        /// <summary>
        /// Header used to send the global session id between services
        /// </summary>
        public const string AthenaSessionIdHeader = "X-ATH-SessionId";

        /// <summary>
        /// The header telling session replication service to send a copy of this 200 response.
        /// Contains the RDMS commit token for this update, telling other regions when the new data is available.
        /// This token should be relayed to the replication sevice via the Obrotro-DBSeqNum header - see CID-4166 for more details.
        /// </summary>
        public const string ConsistencyTokenHeader = "Obrotro-ConsistencyToken";

        /// <summary>
        /// Base URL with at most one trailing slash removed by the constructor; every endpoint URI
        /// is built by interpolating a path that starts with "/" onto this value, so a leftover
        /// slash would double up.
        /// </summary>
        private readonly string _athenaServiceUri;
        /// <summary>
        /// Client id that goes into the Basic credentials and, for the password grant, also into
        /// the client_id form field.
        /// </summary>
        private readonly string _athenaClientId;
        /// <summary>
        /// Combined with the client id into the Basic Authorization header on every request that
        /// keeps isAuthorizationHeaderRequired true; no other code reads it.
        /// </summary>
        private readonly string _athenaClientSecret;
        /// <summary>
        /// Shared by every HttpClient created in SendRequestAsync. Those clients are built with
        /// disposeHandler false, so disposing one at the end of a call leaves this handler usable
        /// for the next call.
        /// </summary>
        private readonly HttpMessageHandler _messageHandler;
        /// <summary>
        /// True when this instance owns _messageHandler and must dispose it in Dispose; false
        /// leaves the handler's lifetime to whoever passed it in.
        /// </summary>
        private readonly bool _disposeHandle;
        /// <summary>
        /// Set by Dispose so that a second Dispose call does nothing; none of the request methods
        /// read it.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Creates and owns a fresh HttpClientHandler by passing true for disposeHandle, so
        /// disposing this client also disposes that handler.
        /// </summary>
        public IdentityManagementClient(
            IIdentityManagementClientSettings settings)
                : this(settings, new HttpClientHandler(), true)
        {
            // Empty
        }

        /// <summary>
        /// Checks run in a fixed order and stop at the first failure: null settings, blank
        /// ServiceUrl, a ServiceUrl that is not absolute, blank ClientId, blank ClientSecret, then
        /// a null handler. disposeHandle defaults to true, so a caller who passes its own handler
        /// and means to keep using it after this client is disposed must pass false.
        /// </summary>
        public IdentityManagementClient(
            IIdentityManagementClientSettings settings,
            HttpMessageHandler messageHandler,
            bool disposeHandle = true)
        {
            if (settings == null)
            {
                throw new ArgumentNullException(nameof(settings));
            }

            if (string.IsNullOrWhiteSpace(settings.ServiceUrl))
            {
                // nameof(settings.ServiceUrl) evaluates to just "ServiceUrl", so the exception
                // names the property and not the settings object.
                throw new ArgumentNullException(nameof(settings.ServiceUrl));
            }

            Uri temp;

            // Only absolute URIs pass. A relative value such as a bare path fails here with an
            // ArgumentException naming ServiceUrl, after the blank check above has already run.
            if (!Uri.TryCreate(settings.ServiceUrl, UriKind.Absolute, out temp))
            {
                throw new ArgumentException(null, nameof(settings.ServiceUrl));
            }

            if (string.IsNullOrWhiteSpace(settings.ClientId))
            {
                throw new ArgumentNullException(nameof(settings.ClientId));
            }

            if (string.IsNullOrWhiteSpace(settings.ClientSecret))
            {
                throw new ArgumentNullException(nameof(settings.ClientSecret));
            }

            if (messageHandler == null)
            {
                throw new ArgumentNullException(nameof(messageHandler));
            }

            // Fields are assigned only after every check has passed, so a throwing constructor
            // never gets this far.
            _athenaServiceUri    = settings.ServiceUrl;
            _athenaClientId      = settings.ClientId;
            _athenaClientSecret  = settings.ClientSecret;
            _messageHandler      = messageHandler;
            _disposeHandle       = disposeHandle;

            // drop last forward slash (as IM controllers expect URI concat to not provide extra '/')
            if (_athenaServiceUri.EndsWith("/"))
            {
                // Removes exactly one character. A URL of 25 characters ending in "/" becomes its
                // first 24; a value ending in "//" keeps one slash, and the built URIs would then
                // contain a double slash.
                _athenaServiceUri = _athenaServiceUri.Substring(0, _athenaServiceUri.Length - 1);
            }
        }

        /// <summary>
        /// Returns the trimmed base URL, not the raw settings value.
        /// </summary>
        public string AthenaServiceUri { get => _athenaServiceUri; }

        /// <summary>
        /// Transaction ID as defined by caller (to be logged by other services and causal chain)
        /// Expected format is [SERVICE]:[IP Address]:[RequestID]
        /// </summary>
        public string TransactionId { get; set; }

        #region Cache

        /// <summary>
        /// Sends GET /cache/{collection}/{key} with Basic credentials. ignoreNotFound keeps its
        /// default of false, so a 404 reaches SendRequestAsync's throw and surfaces as an
        /// ActorServiceException carrying NotFound rather than as an empty ResultModel.
        /// </summary>
        public Task<ResultModel<CacheItemResultModel>> GetCacheItem(
            string collection,
            string key,
            HttpRequestHeaders requestHeaders = null)
        {
            // Null or empty collection and key are rejected because either would leave an empty
            // path segment; whitespace-only values pass this check and are sent.
            if (string.IsNullOrEmpty(collection))
            {
                throw new ArgumentNullException(nameof(collection));
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            // Neither segment is URL encoded, so a key containing '/' or '?' changes the shape of
            // the path.
            var uri = new Uri($"{_athenaServiceUri}/cache/{collection}/{key}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);

            // Do NOT ignore not found, the caller will interpret the result model 

            return SendRequestAsync<CacheItemResultModel>(
                CancellationToken.None,
                requestMessage,
                requestHeaders: requestHeaders);
        }

        /// <summary>
        /// Posts model as a JSON body to the same path that GetCacheItem reads, and returns the
        /// item the service sends back.
        /// </summary>
        public Task<ResultModel<CacheItemResultModel>> SetCacheItem(
            string collection,
            string key,
            SetCacheItemModel model,
            HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(collection))
            {
                throw new ArgumentNullException(nameof(collection));
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            // Same path as the read and delete calls; only the verb and the body differ.
            var uri = new Uri($"{_athenaServiceUri}/cache/{collection}/{key}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            return SendRequestAsync<CacheItemResultModel>(
                CancellationToken.None,
                requestMessage,
                model,
                requestHeaders: requestHeaders);
        }

        /// <summary>
        /// Deletes the entry with DELETE on the same path. The bool comes from parsing the response
        /// body, and a 404 is thrown rather than turned into false.
        /// </summary>
        public Task<ResultModel<bool>> RemoveCacheItem(
            string collection,
            string key,
            HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(collection))
            {
                throw new ArgumentNullException(nameof(collection));
            }

            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            var uri = new Uri($"{_athenaServiceUri}/cache/{collection}/{key}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, uri);

            return SendRequestAsync<bool>(
                CancellationToken.None,
                requestMessage,
                requestHeaders: requestHeaders);
        }

        #endregion

        #region Clients

        /// <summary>
        /// Retrieve the client, represented by the bearer token in the Request HttpHeaders
        /// </summary>
        /// <param name="requestHeaders"></param>
        /// <returns></returns>
        public Task<ResultModel<ClientModel>> GetSelfClient(HttpRequestHeaders requestHeaders = null)
        {
            // The path carries no identifier; the request goes out with the Basic credentials set
            // in ApplyRequestHeadersAndPayload, which replace any Authorization header copied from
            // requestHeaders.
            var uri = new Uri($"{_athenaServiceUri}/Clients/self");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);

            return SendRequestAsync<ClientModel>(
                CancellationToken.None,
                requestMessage,
                requestHeaders: requestHeaders);
        }

        /// <summary>
        /// Update the client, represented by the bearer token in the Request HttpHeaders
        /// </summary>
        /// <param name="model"></param>
        /// <param name="requestHeaders"></param>
        /// <returns></returns>
        public Task<ResultModel<UpdateClientResultModel>> UpdateSelfClient(
            UpdateSelfClientModel model,
            HttpRequestHeaders requestHeaders = null)
        {
            // Only null is rejected; a model with every property unset is still serialized and
            // sent as the PUT body.
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }
            var uri = new Uri($"{_athenaServiceUri}/Clients/self");
            var requestMessage = new HttpRequestMessage(HttpMethod.Put, uri);

            return SendRequestAsync<UpdateClientResultModel>(
                CancellationToken.None,
                requestMessage,
                model,
                requestHeaders: requestHeaders);
        }

        /// <summary>
        /// Update the client, represented by the bearer token in the Request HttpHeaders by adding RedirectUris
        /// </summary>
        /// <param name="model"></param>
        /// <param name="requestHeaders"></param>
        /// <returns></returns>
        public Task<ResultModel<UpdateClientResultModel>> AddRedirectUrisSelf(
            AddRedirectUrisSelfModel model,
            HttpRequestHeaders requestHeaders = null)
        {
            // A null model, a null RedirectUris collection and an empty one all raise
            // ArgumentNullException naming model, so at least one URI must be present before any
            // request is built.
            if (model?.RedirectUris == null || !model.RedirectUris.Any())
            {
                throw new ArgumentNullException(nameof(model));
            }

            // POST to a sub-resource of the self client; the model is serialized whole, not just
            // its RedirectUris.
            var uri = new Uri($"{_athenaServiceUri}/Clients/self/redirect_uris");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            return SendRequestAsync<UpdateClientResultModel>(
                CancellationToken.None,
                requestMessage,
                model,
                requestHeaders: requestHeaders);
        }

        #endregion

        #region Customers

        /// <summary>
        /// Overloads without a CancellationToken forward with CancellationToken.None. Such a call
        /// cannot be cancelled by the caller and runs until the handler completes or fails.
        /// </summary>
        public Task<ResultModel<AllCustomersResultModel>> GetAllCustomers(string customerId, int take, string nextToken, HttpRequestHeaders requestHeaders = null)
        {
            return GetAllCustomers(customerId, take, nextToken, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Builds the query only from values that were supplied: strings must be non-empty and take
        /// must be positive. For customerId "c1", take 0 and nextToken "n2" the query becomes
        /// cust_id=c1&amp;nextToken=n2. With nothing supplied Query is empty and the URI has no
        /// query string.
        /// </summary>
        public Task<ResultModel<AllCustomersResultModel>> GetAllCustomers(string customerId, int take, string nextToken, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            var paramList = new List<string>();
            if (!string.IsNullOrEmpty(customerId))
            {
                paramList.Add($"cust_id={customerId}");
            }

            if (take > 0)
            {
                paramList.Add($"take={take}");
            }

            if (!string.IsNullOrEmpty(nextToken))
            {
                paramList.Add($"nextToken={nextToken}");
            }

            // UriBuilder is used so the joined parameter list can be set as Query separately from
            // the path; the values are not passed through HttpUtility.UrlEncode here.
            var uri = new UriBuilder($"{_athenaServiceUri}/customers/all");
            uri.Query = string.Join("&", paramList.ToArray());

            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri.Uri);

            // Positional flags: no body, Basic credentials required, a 404 is not ignored, and no
            // converter.
            return SendRequestAsync<AllCustomersResultModel>(cancellationToken, requestMessage, null, true, false, null, requestHeaders);
        }


        public Task<ResultModel<CustomersResultModel>> GetCustomersByAlias(IEnumerable<CustomerAliasModel> aliases, HttpRequestHeaders requestHeaders = null)
        {
            return GetCustomersByAlias(aliases, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Only null is rejected; an empty sequence is accepted and sent as an empty aliases list.
        /// </summary>
        public Task<ResultModel<CustomersResultModel>> GetCustomersByAlias(IEnumerable<CustomerAliasModel> aliases, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (aliases == null)
            {
                throw new ArgumentNullException(nameof(aliases));
            }

            // An argument that is already an IList is reused as is; any other sequence is
            // enumerated once into a new List, so the query model holds a concrete collection when
            // it is serialized.
            var aliasesList = aliases as IList<CustomerAliasModel> ?? aliases.ToList();
            var customerModel = new CustomerQueryModel
            {
                aliases = aliasesList
            };

            var uri = new Uri($"{_athenaServiceUri}/customers/query");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            // The query goes in a POST body, not in the URL, so alias values need no URL encoding.
            return SendRequestAsync<CustomersResultModel>(cancellationToken, requestMessage, customerModel, true, false, null, requestHeaders);
        }

        public Task<ResultModel<CustomerResultModel>> AddCustomerAlias(string customerId, IEnumerable<CustomerAliasModel> aliases, HttpRequestHeaders requestHeaders = null)
        {
            return AddCustomerAlias(customerId, aliases, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Sends the sequence itself as the JSON array body of a PUT. Unlike the query method, it
        /// is not copied to a list first, so a lazy sequence is enumerated while the body is
        /// serialized.
        /// </summary>
        public Task<ResultModel<CustomerResultModel>> AddCustomerAlias(string customerId, IEnumerable<CustomerAliasModel> aliases, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            // aliases is checked before customerId, so when both are missing the exception names
            // aliases.
            if (aliases == null)
            {
                throw new ArgumentNullException(nameof(aliases));
            }

            if (string.IsNullOrEmpty(customerId))
            {
                throw new ArgumentNullException(nameof(customerId));
            }

            var uri = new Uri($"{_athenaServiceUri}/customers/{customerId}/aliases");
            var requestMessage = new HttpRequestMessage(HttpMethod.Put, uri);

            return SendRequestAsync<CustomerResultModel>(cancellationToken, requestMessage, aliases, requestHeaders: requestHeaders);  
        }


        public Task<ResultModel<CustomerResultModel>> RemoveCustomerAlias(
            string customerId,
            string aliasType,
            string alias,
            HttpRequestHeaders requestHeaders = null)
        {
            return RemoveCustomerAlias(customerId, aliasType, alias, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// All three values must be non-blank, whitespace-only included. The request is a PUT with
        /// no body to .../aliases/{aliasType}/{alias}, and none of the segments is URL encoded.
        /// </summary>
        public Task<ResultModel<CustomerResultModel>> RemoveCustomerAlias(
            string customerId,
            string aliasType,
            string alias,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrWhiteSpace(customerId))
            {
                throw new ArgumentNullException(nameof(customerId));
            }

            if (string.IsNullOrWhiteSpace(aliasType))
            {
                throw new ArgumentNullException(nameof(aliasType));
            }

            if (string.IsNullOrWhiteSpace(alias))
            {
                throw new ArgumentNullException(nameof(alias));
            }
            
            var uri = new Uri($"{_athenaServiceUri}/customers/{customerId}/aliases/{aliasType}/{alias}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Put, uri);

            // No payload is passed, so the message goes out with no content at all.
            return SendRequestAsync<CustomerResultModel>(cancellationToken, requestMessage, requestHeaders: requestHeaders);
        }

        public Task<ResultModel<CustomerResultModel>> AddAuthDomain(string customerId, CustomerAuthDomainModel authDomain, HttpRequestHeaders requestHeaders = null)
        {
            return AddAuthDomain(customerId, authDomain, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Posts authDomain as JSON to the customer's authdomains collection. The model is checked
        /// before the id, so with both missing the exception names authDomain.
        /// </summary>
        public Task<ResultModel<CustomerResultModel>> AddAuthDomain(string customerId, CustomerAuthDomainModel authDomain, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (authDomain == null)
            {
                throw new ArgumentNullException(nameof(authDomain));
            }

            if (string.IsNullOrEmpty(customerId))
            {
                throw new ArgumentNullException(nameof(customerId));
            }

            var uri = new Uri($"{_athenaServiceUri}/customers/{customerId}/authdomains");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            return SendRequestAsync<CustomerResultModel>(cancellationToken, requestMessage, authDomain, requestHeaders: requestHeaders);
        }

        public Task<ResultModel<CustomerResultModel>> UpdateAuthDomain(string customerId, string name, string product, CustomerUpdateAuthDomainModel authDomain, HttpRequestHeaders requestHeaders = null)
        {
            return UpdateAuthDomain(customerId, name, product, authDomain, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// The domain to change is picked by name and product in the query string, while the new
        /// values travel in the JSON body. For name "d1" and product "p" the URI ends in
        /// authdomains?name=d1&amp;product=p. Neither value is encoded, so an '&amp;' inside one
        /// splits the query.
        /// </summary>
        public Task<ResultModel<CustomerResultModel>> UpdateAuthDomain(string customerId, string name, string product,
            CustomerUpdateAuthDomainModel authDomain, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(customerId))
            {
                throw new ArgumentNullException(nameof(customerId));
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (string.IsNullOrEmpty(product))
            {
                throw new ArgumentNullException(nameof(product));
            }

            if (authDomain == null)
            {
                throw new ArgumentNullException(nameof(authDomain));
            }

            var uri = new Uri($"{_athenaServiceUri}/customers/{customerId}/authdomains?name={name}&product={product}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Put, uri);

            return SendRequestAsync<CustomerResultModel>(cancellationToken, requestMessage, authDomain, requestHeaders: requestHeaders);
        }

        public Task<ResultModel<CustomerResultModel>> RemoveAuthDomain(string customerId, string authDomainName, string product, HttpRequestHeaders requestHeaders = null)
        {
            return RemoveAuthDomain(customerId, authDomainName, product, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// The domain name is a path segment and product a query value. An empty product yields
        /// "?product=" with nothing after it, because only null is rejected.
        /// </summary>
        public Task<ResultModel<CustomerResultModel>> RemoveAuthDomain(string customerId, string authDomainName, string product, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(authDomainName))
            {
                throw new ArgumentNullException(nameof(authDomainName));
            }

            if (product == null) // Allow empty string
            {
                throw new ArgumentNullException(nameof(product));
            }

            if (string.IsNullOrEmpty(customerId))
            {
                throw new ArgumentNullException(nameof(customerId));
            }

            var uri = new Uri($"{_athenaServiceUri}/customers/{customerId}/authdomains/{authDomainName}?product={product}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, uri);

            // No body; Basic credentials; a 404 throws.
            return SendRequestAsync<CustomerResultModel>(cancellationToken, requestMessage, null, true, false, null, requestHeaders);

        }

        public Task<ResultModel<CustomerResultModel>> CreateCustomer(CustomerCreateModel model, HttpRequestHeaders requestHeaders = null)
        {
            return CreateCustomer(model, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Null model is rejected; the call sends POST /customers with the model as JSON.
        /// </summary>
        public Task<ResultModel<CustomerResultModel>> CreateCustomer(CustomerCreateModel model, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            var uri = new Uri($"{_athenaServiceUri}/customers");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            return SendRequestAsync<CustomerResultModel>(cancellationToken, requestMessage, model, true, false, null, requestHeaders);
        }

        public Task<ResultModel<bool>> DeleteCustomer(string customerId, HttpRequestHeaders requestHeaders = null)
        {
            return DeleteCustomer(customerId, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Deletes by id. A 404 raises ActorServiceException because ignoreNotFound is false; the
        /// bool comes from the body on success.
        /// </summary>
        public Task<ResultModel<bool>> DeleteCustomer(string customerId, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(customerId))
            {
                throw new ArgumentNullException(nameof(customerId));
            }

            var uri = new Uri($"{_athenaServiceUri}/customers/{customerId}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, uri);

            return SendRequestAsync<bool>(cancellationToken, requestMessage, null, true, false, null, requestHeaders);
        }

        public Task<ResultModel<CustomerResultModel>> GetCustomerByAuthDomain(string authDomainName, HttpRequestHeaders requestHeaders = null)
        {
            return GetCustomerByAuthDomain(authDomainName, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Looks a customer up by domain name alone, using the auth_domain_name query value.
        /// </summary>
        public Task<ResultModel<CustomerResultModel>> GetCustomerByAuthDomain(string authDomainName, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(authDomainName))
            {
                throw new ArgumentNullException(nameof(authDomainName));
            }
            // Url encode only passed param because Uri will encode the entire Uri and encode the encoded value otherwise
            authDomainName = HttpUtility.UrlEncode(authDomainName);

            var uri = new Uri($"{_athenaServiceUri}/customers?auth_domain_name={authDomainName}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);

            return SendRequestAsync<CustomerResultModel>(cancellationToken, requestMessage, null, true, false, null, requestHeaders);
        }

        public Task<ResultModel<CustomerResultModel>> GetCustomerByAuthDomain(string authDomainName, string product, HttpRequestHeaders requestHeaders = null)
        {
            return GetCustomerByAuthDomain(authDomainName, product, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// product is neither checked nor encoded. A null product is interpolated as nothing,
        /// giving "product=&amp;auth_domain_name=..." in the query.
        /// </summary>
        public Task<ResultModel<CustomerResultModel>> GetCustomerByAuthDomain(string authDomainName, string product, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(authDomainName))
            {
                throw new ArgumentNullException(nameof(authDomainName));
            }

            // Url encode only passed param because Uri will encode the entire Uri and encode the encoded value otherwise
            authDomainName = HttpUtility.UrlEncode(authDomainName);

            var uri = new Uri($"{_athenaServiceUri}/customers?product={product}&auth_domain_name={authDomainName}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);

            return SendRequestAsync<CustomerResultModel>(cancellationToken, requestMessage, null, true, false, null, requestHeaders);
        }

        /// <summary>
        /// Takes product first and authDomainName second, the reverse of the cancellable overload,
        /// and reorders them when forwarding; callers switching overloads must swap arguments.
        /// </summary>
        public Task<ResultModel<bool>> CheckIfAuthDomainExists(string product, string authDomainName, HttpRequestHeaders requestHeaders = null)
        {
            return CheckIfAuthDomainExists(authDomainName, product, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Only null is rejected, so empty strings are sent as empty query values, and neither
        /// value is URL encoded. false for isAuthorizationHeaderRequired means no Basic credentials
        /// are added; any Authorization header must come from requestHeaders. ignoreNotFound is
        /// false, so a 404 throws.
        /// </summary>
        public Task<ResultModel<bool>> CheckIfAuthDomainExists(string authDomainName, string product, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (authDomainName == null)
            {
                throw new ArgumentNullException(nameof(authDomainName));
            }

            if (product == null)
            {
                throw new ArgumentNullException(nameof(product));
            }

            var uri = new Uri($"{_athenaServiceUri}/obrotro/authdomainchecker?product={product}&auth_domain_name={authDomainName}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);

            return SendRequestAsync<bool>(cancellationToken, requestMessage, null, false, false, requestHeaders: requestHeaders);
        }

        #endregion

        #region Principals

        public Task<ResultModel<PrincipalCustomersResultModel>> GetPrincipalCustomers(string subject, HttpRequestHeaders requestHeaders = null)
        {
            return GetPrincipalCustomers(subject, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Passes true for ignoreNotFound, so a 404 returns a ResultModel whose Result is null and
        /// whose ResponseHeaders are set, instead of throwing; callers have to check Result.
        /// </summary>
        public Task<ResultModel<PrincipalCustomersResultModel>> GetPrincipalCustomers(string subject, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(subject))
            {
                throw new ArgumentNullException(nameof(subject));
            }



            // subject is placed in the path without encoding.
            var uri = new Uri($"{_athenaServiceUri}/principals/{subject}/customers");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);

            return SendRequestAsync<PrincipalCustomersResultModel>(cancellationToken, requestMessage, null, true, true, requestHeaders: requestHeaders);
        }

        public Task<ResultModel<AllPrincipalsResultModel>> GetPrincipalsByCustomer(string customerId, int take, string nextToken, HttpRequestHeaders requestHeaders = null)
        {
            return GetPrincipalsByCustomer(customerId, take, nextToken, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Same paging rules as GetAllCustomers, but the customer id is a required path segment.
        /// take of 0 or less and an empty nextToken are left out of the query; with both absent the
        /// URI has no query string.
        /// </summary>
        public Task<ResultModel<AllPrincipalsResultModel>> GetPrincipalsByCustomer(string customerId, int take, string nextToken, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(customerId))
            {
                throw new ArgumentNullException(nameof(customerId));
            }

            var paramList = new List<string>();
            if (take > 0)
            {
                paramList.Add($"take={take}");
            }

            if (!string.IsNullOrEmpty(nextToken))
            {
                paramList.Add($"nextToken={nextToken}");
            }
            var uri = new UriBuilder($"{_athenaServiceUri}/customers/{customerId}/principals");
            uri.Query = string.Join("&", paramList.ToArray());
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri.Uri);

            // A 404 throws here, since the fifth argument is false.
            return SendRequestAsync<AllPrincipalsResultModel>(cancellationToken, requestMessage, null, true, false, requestHeaders: requestHeaders);
        }

        public Task<ResultModel<PrincipalsResultModel>> GetPrincipalsByPrimaryEmail(string email, HttpRequestHeaders requestHeaders = null)
        {
            return GetPrincipalsByPrimaryEmail(email, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// The email is URL encoded before it is put into the query, so characters such as '+' and
        /// '&amp;' reach the service as escapes rather than being read as a space or a separator.
        /// </summary>
        public Task<ResultModel<PrincipalsResultModel>> GetPrincipalsByPrimaryEmail(string email, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(email))
            {
                throw new ArgumentNullException(nameof(email));
            }

            email = HttpUtility.UrlEncode(email);

            var uri = new Uri($"{_athenaServiceUri}/principals?email={email}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);

            return SendRequestAsync<PrincipalsResultModel>(cancellationToken, requestMessage, null, true, false, requestHeaders: requestHeaders);
        }

        public Task<ResultModel<PrincipalsResultModel>> GetPrincipalsByAliases(IEnumerable<PrincipalAliasQueryModel> query, HttpRequestHeaders requestHeaders = null)
        {
            return GetPrincipalsByAliases(query, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Rejects null with ArgumentNullException and an empty sequence with ArgumentException,
        /// both before any request is built. The sequence is materialized once, so the same list is
        /// counted and then serialized.
        /// </summary>
        public Task<ResultModel<PrincipalsResultModel>> GetPrincipalsByAliases(IEnumerable<PrincipalAliasQueryModel> query, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (query == null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            IList<PrincipalAliasQueryModel> queryList = query as IList<PrincipalAliasQueryModel> ?? query.ToList();
            if (queryList.Count == 0)
            {
                throw new ArgumentException(nameof(query));
            }

            var uri = new Uri($"{_athenaServiceUri}/principals/query");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            // The list is the whole body, a JSON array of query models posted to principals/query.
            return SendRequestAsync<PrincipalsResultModel>(cancellationToken, requestMessage, queryList, requestHeaders: requestHeaders);
        }

        /// <summary>
        /// No argument checks: a null or empty sub is interpolated as nothing, giving
        /// principals//mfa. ignoreNotFound is false, so a 404 throws.
        /// </summary>
        public Task<ResultModel<PrincipalMfaResult>> GetPrincipalMfaBySubAsync(string sub, CancellationToken cancellationToken = default(CancellationToken), HttpRequestHeaders requestHeaders = null)
        {
            var uri = new Uri($"{_athenaServiceUri}/principals/{sub}/mfa");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);

            return SendRequestAsync<PrincipalMfaResult>(cancellationToken, requestMessage, requestHeaders:requestHeaders);
        }

        /// <summary>
        /// type and alias become path segments with no null check and no encoding.
        /// </summary>
        public Task<ResultModel<PrincipalMfaResult>> GetPrincipalMfaByAliasAsync(string type, string alias, CancellationToken cancellationToken = default(CancellationToken), HttpRequestHeaders requestHeaders = null)
        {
            var uri = new Uri($"{_athenaServiceUri}/principals/mfa/aliases/{type}/{alias}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);

            return SendRequestAsync<PrincipalMfaResult>(cancellationToken, requestMessage, requestHeaders: requestHeaders);
        }

        public Task<ResultModel<PrincipalResultModel>> AddPrincipalAlias(string sub, PrincipalAliasModel alias, HttpRequestHeaders requestHeaders = null)
        {
            return AddPrincipalAlias(sub, alias, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Wraps the single alias in a one-element array so the body has the same JSON array shape
        /// that AddPrincipalAliases sends to the same PUT endpoint.
        /// </summary>
        public Task<ResultModel<PrincipalResultModel>> AddPrincipalAlias(string sub, PrincipalAliasModel alias, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(sub))
            {
                throw new ArgumentNullException(nameof(sub));
            }

            if (alias == null)
            {
                throw new ArgumentNullException(nameof(alias));
            }

            var uri = new Uri($"{_athenaServiceUri}/principals/{sub}/aliases");
            var requestMessage = new HttpRequestMessage(HttpMethod.Put, uri);

            return SendRequestAsync<PrincipalResultModel>(cancellationToken, requestMessage, new[] { alias }, requestHeaders: requestHeaders);
        }

        public Task<ResultModel<PrincipalResultModel>> AddPrincipalAliases(string sub, IEnumerable<PrincipalAliasModel> aliases, HttpRequestHeaders requestHeaders = null)
        {
            return AddPrincipalAliases(sub, aliases, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// An empty sequence is not rejected and goes out as an empty JSON array; a lazy sequence
        /// is enumerated during serialization.
        /// </summary>
        public Task<ResultModel<PrincipalResultModel>> AddPrincipalAliases(string sub, IEnumerable<PrincipalAliasModel> aliases, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(sub))
            {
                throw new ArgumentNullException(nameof(sub));
            }

            if (aliases == null)
            {
                throw new ArgumentNullException(nameof(aliases));
            }

            var uri = new Uri($"{_athenaServiceUri}/principals/{sub}/aliases");
            var requestMessage = new HttpRequestMessage(HttpMethod.Put, uri);

            return SendRequestAsync<PrincipalResultModel>(cancellationToken, requestMessage, aliases, requestHeaders: requestHeaders);
        }

        public Task<ResultModel<PrincipalResultModel>> AddPrincipalCustomer(string sub, string customerId, HttpRequestHeaders requestHeaders = null)
        {
            return AddPrincipalCustomer(sub, customerId, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Sends the customer id as a one-element JSON string array, for example ["c1"], in the
        /// body of a PUT to the principal's customers collection.
        /// </summary>
        public Task<ResultModel<PrincipalResultModel>> AddPrincipalCustomer(string sub, string customerId, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(sub))
            {
                throw new ArgumentNullException(nameof(sub));
            }

            if (string.IsNullOrEmpty(customerId))
            {
                throw new ArgumentNullException(nameof(customerId));
            }

            var uri = new Uri($"{_athenaServiceUri}/principals/{sub}/customers");
            var requestMessage = new HttpRequestMessage(HttpMethod.Put, uri);

            return SendRequestAsync<PrincipalResultModel>(cancellationToken, requestMessage, new[] { customerId }, requestHeaders: requestHeaders);
        }

        public Task<ResultModel<PrincipalResultModel>> CreatePrincipal(PrincipalCreateModel model, HttpRequestHeaders requestHeaders = null)
        {
            return CreatePrincipal(model, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Null model is rejected; POST /principals with Basic credentials, and a 404 throws.
        /// </summary>
        public Task<ResultModel<PrincipalResultModel>> CreatePrincipal(PrincipalCreateModel model, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            var uri = new Uri($"{_athenaServiceUri}/principals");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            return SendRequestAsync<PrincipalResultModel>(cancellationToken, requestMessage, model, true, false, null, requestHeaders);
        }

        public Task<ResultModel<PrincipalResultModel>> UpdatePrincipal(string sub, PrincipalUpdateModel model, HttpRequestHeaders requestHeaders = null)
        {
            return UpdatePrincipal(sub, model, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Only model is checked. sub is interpolated unchecked, so a null sub makes the PUT target
        /// /principals/ itself.
        /// </summary>
        public Task<ResultModel<PrincipalResultModel>> UpdatePrincipal(string sub, PrincipalUpdateModel model, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            var uri = new Uri($"{_athenaServiceUri}/principals/{sub}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Put, uri);

            return SendRequestAsync<PrincipalResultModel>(cancellationToken, requestMessage, model, true, false, null, requestHeaders);
        }

        public Task<ResultModel<PrincipalResultModel>> DeletePrincipalAlias(string sub, string type, string alias, HttpRequestHeaders requestHeaders = null)
        {
            return DeletePrincipalAlias(sub, type, alias, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Removes one alias through a bodiless PUT on .../aliases/{type}/{alias}. All three parts
        /// must be non-empty, and none is encoded.
        /// </summary>
        public Task<ResultModel<PrincipalResultModel>> DeletePrincipalAlias(string sub, string type, string alias, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(sub))
            {
                throw new ArgumentNullException(nameof(sub));
            }

            if (string.IsNullOrEmpty(type))
            {
                throw new ArgumentNullException(nameof(type));
            }

            if (string.IsNullOrEmpty(alias))
            {
                throw new ArgumentNullException(nameof(alias));
            }

            var uri = new Uri($"{_athenaServiceUri}/principals/{sub}/aliases/{type}/{alias}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Put, uri);

            return SendRequestAsync<PrincipalResultModel>(cancellationToken, requestMessage, requestHeaders: requestHeaders);
        }

        public Task<ResultModel<PrincipalResultModel>> DeletePrincipalCustomer(string sub, string customerId, HttpRequestHeaders requestHeaders = null)
        {
            return DeletePrincipalCustomer(sub, customerId, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Removes the customer link through a bodiless PUT on the principal's
        /// customers/{customerId} path.
        /// </summary>
        public Task<ResultModel<PrincipalResultModel>> DeletePrincipalCustomer(string sub, string customerId, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(sub))
            {
                throw new ArgumentNullException(nameof(sub));
            }

            if (string.IsNullOrEmpty(customerId))
            {
                throw new ArgumentNullException(nameof(customerId));
            }

            var uri = new Uri($"{_athenaServiceUri}/principals/{sub}/customers/{customerId}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Put, uri);

            return SendRequestAsync<PrincipalResultModel>(cancellationToken, requestMessage, requestHeaders: requestHeaders);
        }

        /// <summary>
        /// DELETE by subject. A 404 throws, since ignoreNotFound is false, and the bool comes from
        /// the response body.
        /// </summary>
        public Task<ResultModel<bool>> DeletePrincipal(
            string sub,
            CancellationToken cancellationToken = default(CancellationToken),
            HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(sub))
            {
                throw new ArgumentNullException(nameof(sub));
            }

            var uri = new Uri($"{_athenaServiceUri}/principals/{sub}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, uri);

            return SendRequestAsync<bool>(cancellationToken, requestMessage, null, true, false, null, requestHeaders);
        }

        /// <summary>
        /// GET by subject with Basic credentials; unlike GetPrincipalCustomers, a 404 here throws.
        /// </summary>
        public Task<ResultModel<GetPrincipalResultModel>> GetPrincipalBySub(
            string sub,
            CancellationToken cancellationToken = default(CancellationToken),
            HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(sub))
            {
                throw new ArgumentNullException(nameof(sub));
            }

            var uri = new Uri($"{_athenaServiceUri}/principals/{sub}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
            return SendRequestAsync<GetPrincipalResultModel>(
                cancellationToken,
                requestMessage,
                null,
                true,
                false,
                null,
                requestHeaders);
        }
        #endregion

        #region ServicePrincipals
        /// <summary>
        /// request?.Id covers a null request and a blank Id with one check. nameof(request.Id) is
        /// resolved at compile time, so the exception names Id even when request itself is null.
        /// This and the other service-principal calls pass true for ignoreNotFound, so a 404 yields
        /// a ResultModel with Result at its default.
        /// </summary>
        public Task<ResultModel<CreateServicePrincipalResponse>> CreateServicePrincipal(
            CreateServicePrincipalRequest request,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrWhiteSpace(request?.Id))
            {
                throw new ArgumentNullException(nameof(request.Id));
            }

            var uri = new Uri($"{_athenaServiceUri}/serviceprincipals");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            return SendRequestAsync<CreateServicePrincipalResponse>(
                cancellationToken,
                requestMessage,
                request,
                true,
                true,
                requestHeaders: requestHeaders);
        }

        /// <summary>
        /// The id must be non-blank and the request non-null; the request is posted as JSON to the
        /// principal's secret/rotate path.
        /// </summary>
        public Task<ResultModel<RotateServicePrincipalSecretResponse>> RotateServicePrincipalSecret(
            string id,
            RotateServicePrincipalSecretRequest request,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            var uri = new Uri($"{_athenaServiceUri}/serviceprincipals/{id}/secret/rotate");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            return SendRequestAsync<RotateServicePrincipalSecretResponse>(
                cancellationToken,
                requestMessage,
                request,
                true,
                true,
                requestHeaders: requestHeaders);
        }

        /// <summary>
        /// request.SecretSlot is read only after the null check and is placed in the path as its
        /// string form; the same request is also sent whole as the JSON body.
        /// </summary>
        public Task<ResultModel<ReplaceServicePrincipalSecretResponse>> ReplaceServicePrincipalSecret(
            string id,
            ReplaceServicePrincipalSecretRequest request,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            var uri = new Uri($"{_athenaServiceUri}/serviceprincipals/{id}/secret/{request.SecretSlot}/replace");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            return SendRequestAsync<ReplaceServicePrincipalSecretResponse>(
                cancellationToken,
                requestMessage,
                request,
                true,
                true,
                requestHeaders: requestHeaders);
        }

        /// <summary>
        /// Deletes the secondary secret. With ignoreNotFound true, a 404 comes back as a
        /// ResultModel whose Result is false, the default for bool, rather than as an exception.
        /// </summary>
        public Task<ResultModel<bool>> DeleteServicePrincipalSecondarySecret(
            string id,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            var uri = new Uri($"{_athenaServiceUri}/serviceprincipals/{id}/secret/secondary");
            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, uri);

            return SendRequestAsync<bool>(
                cancellationToken,
                requestMessage,
                null,
                true,
                true,
                requestHeaders: requestHeaders);
        }

        /// <summary>
        /// Same 404 handling as the secret delete: a missing principal gives Result false, not an
        /// exception.
        /// </summary>
        public Task<ResultModel<bool>> DeleteServicePrincipal(
            string id,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            var uri = new Uri($"{_athenaServiceUri}/serviceprincipals/{id}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, uri);

            return SendRequestAsync<bool>(
                cancellationToken,
                requestMessage,
                null,
                true,
                true,
                requestHeaders: requestHeaders);
        }
        #endregion

        #region UserInfo endpoint

        public Task<ResultModel<ExternalUserInfoModel>> GetUserInfo(
            string bearerToken,
            HttpRequestHeaders requestHeaders = null)
        {
            return GetUserInfo(bearerToken, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Only null is rejected. The Bearer header is set directly on the message before
        /// SendRequestAsync, and it survives because isAuthorizationHeaderRequired is false, so
        /// ApplyRequestHeadersAndPayload does not replace it with Basic credentials.
        /// </summary>
        public Task<ResultModel<ExternalUserInfoModel>> GetUserInfo(
            string bearerToken,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            if (bearerToken == null)
            {
                throw new ArgumentNullException(nameof(bearerToken));
            }

            var uri = new Uri($"{_athenaServiceUri}/core/connect/userinfo");

            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);

            // set passed in bearer token on request headers
            requestMessage.Headers.Authorization =
                new AuthenticationHeaderValue("Bearer", bearerToken);

            // Client credentials are passed as Authorization headers, and there is no option to
            // passbearer token on this endpoint. **Unless** we pass our request headers as well,
            // then have IM dedupe it. But currently not needed.
            return SendRequestAsync<ExternalUserInfoModel>(
                cancellationToken,
                requestMessage,
                isAuthorizationHeaderRequired: false,
                requestHeaders: requestHeaders);
        }

        #endregion

        #region Refresh Token

        public Task<ResultModel<bool>> RefreshTokenInLocalRegionAsync(
            string type,
            string id,
            int expiration,
            HttpRequestHeaders requestHeaders = null)
        {
            return RefreshTokenInLocalRegionAsync(type, id, expiration, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// None of type, id or expiration is checked. For type "t", id "i" and expiration 3600 the
        /// URI is .../tokens/t/i/?expiration=3600, keeping the slash before the query. The PUT has
        /// no body, and a 404 returns a ResultModel with Result false.
        /// </summary>
        public Task<ResultModel<bool>> RefreshTokenInLocalRegionAsync(
            string type,
            string id,
            int expiration,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            var uri = new Uri($"{_athenaServiceUri}/tokens/{type}/{id}/?expiration={expiration}");

            var requestMessage = new HttpRequestMessage(HttpMethod.Put, uri);

            return SendRequestAsync<bool>(cancellationToken, requestMessage, null, true, true, requestHeaders: requestHeaders);
        }
        #endregion

        #region Tokens

        public Task<ResultModel<RemoteTokenModel>> GetTokenInLocalRegionAsync(
            string type,
            string id,
            HttpRequestHeaders requestHeaders = null)
        {
            return GetTokenInLocalRegionAsync(type, id, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Reads one token by type and id from a path ending in a slash; a 404 gives a ResultModel
        /// with a null Result.
        /// </summary>
        public Task<ResultModel<RemoteTokenModel>> GetTokenInLocalRegionAsync(
            string type,
            string id,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            Uri uri = new Uri($"{_athenaServiceUri}/tokens/{type}/{id}/");
            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
            return SendRequestAsync<RemoteTokenModel>(cancellationToken, requestMessage, null, true, true, requestHeaders: requestHeaders);
        }

        public Task<ResultModel<bool>> DeleteTokenInLocalRegionAsync(
            string type,
            string id,
            HttpRequestHeaders requestHeaders = null)
        {
            return DeleteTokenInLocalRegionAsync(type, id, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// DELETE on the same path GetTokenInLocalRegionAsync reads; a 404 gives Result false
        /// instead of an exception.
        /// </summary>
        public Task<ResultModel<bool>> DeleteTokenInLocalRegionAsync(
            string type,
            string id,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            Uri uri = new Uri($"{_athenaServiceUri}/tokens/{type}/{id}/");
            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Delete, uri);
            return SendRequestAsync<bool>(cancellationToken, requestMessage, null, true, true, requestHeaders: requestHeaders);
        }

        public Task<ResultModel<TokenListResult>> GetTokensInLocalRegionAsync(
            string sub,
            string type,
            HttpRequestHeaders requestHeaders = null)
        {
            return GetTokensInLocalRegionAsync(sub, type, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Unlike the other token calls, ignoreNotFound keeps its default of false here, so a 404
        /// raises ActorServiceException.
        /// </summary>
        public Task<ResultModel<TokenListResult>> GetTokensInLocalRegionAsync(
            string sub,
            string type,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            Uri uri = new Uri($"{_athenaServiceUri}/tokens/subjects/{sub}/{type}/");
            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
            return SendRequestAsync<TokenListResult>(cancellationToken, requestMessage, requestHeaders: requestHeaders);
        }

        public Task<ResultModel<bool>> DeleteTokensInLocalRegionAsync(
            string sub,
            string clientid,
            string type,
            HttpRequestHeaders requestHeaders = null)
        {
            return DeleteTokensInLocalRegionAsync(sub, clientid, type, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Deletes tokens of one type for a subject and client id; none of the three segments is
        /// checked or encoded, so a null one leaves an empty segment.
        /// </summary>
        public Task<ResultModel<bool>> DeleteTokensInLocalRegionAsync(
            string sub,
            string clientid,
            string type,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            Uri uri = new Uri($"{_athenaServiceUri}/tokens/subjects/{sub}/{clientid}/{type}/");
            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Delete, uri);
            return SendRequestAsync<bool>(cancellationToken, requestMessage, null, true, true, requestHeaders: requestHeaders);
        }
        #endregion

        #region Profiles

        public Task<ResultModel<ProfileListResult>> GetClaimsInLocalRegionAsync(
            string sub,
            string clientid,
            HttpRequestHeaders requestHeaders = null)
        {
            return GetClaimsInLocalRegionAsync(sub, clientid, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Passes CustomClaimConverter, which SendRequestAsync uses only when deserializing the
        /// response. A 404 yields a ResultModel with a null Result.
        /// </summary>
        public Task<ResultModel<ProfileListResult>> GetClaimsInLocalRegionAsync(
            string sub,
            string clientid,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            Uri uri = new Uri($"{_athenaServiceUri}/profiles/{sub}/{clientid}/");
            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
            return SendRequestAsync<ProfileListResult>(cancellationToken, requestMessage, null, true, true, new CustomClaimConverter(), requestHeaders: requestHeaders);
        }

        public Task<ResultModel<ProfileListResult>> SetClaimsInLocalRegionAsync(
            string sub,
            string clientid,
            ProfilesUpdateModel model,
            HttpRequestHeaders requestHeaders = null)
        {
            return SetClaimsInLocalRegionAsync(sub, clientid, model, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// The converter affects only the response. The model is serialized by
        /// ApplyRequestHeadersAndPayload with default settings. Arguments are positional here, so
        /// requestHeaders fills the last slot after the converter.
        /// </summary>
        public Task<ResultModel<ProfileListResult>> SetClaimsInLocalRegionAsync(
            string sub,
            string clientid,
            ProfilesUpdateModel model,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            Uri uri = new Uri($"{_athenaServiceUri}/profiles/{sub}/{clientid}/");
            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Put, uri);
            return SendRequestAsync<ProfileListResult>(cancellationToken, requestMessage, model, true, true, new CustomClaimConverter(), requestHeaders);
        }
        #endregion

        #region SessionTokens

        /// <summary>
        /// T is string, so the response body is parsed as JSON into a string rather than returned
        /// as raw text. With ignoreNotFound true, an unknown key returns a ResultModel whose Result
        /// is null.
        /// </summary>
        public Task<ResultModel<string>> GetSessionTokenInRemoteRegionAsync(
            string key,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            Uri uri = new Uri($"{_athenaServiceUri}/sessiontokens/{key}");
            HttpRequestMessage requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);
            return SendRequestAsync<string>(cancellationToken, requestMessage, null, true, true, requestHeaders: requestHeaders);
        }

        #endregion

        #region ClientIpRanges

        /// <summary>
        /// Creates a cipclient
        /// </summary>
        /// <param name="model">CreateCipClientModel</param>
        /// <param name="requestHeaders">Http request headers</param>
        /// <returns>ResultModel<CipClientResult></returns>
        public Task<ResultModel<CipClientResult>> CreateCipClient(
            CreateCipClientModel model,
            HttpRequestHeaders requestHeaders = null)
        {
            return CreateCipClient(model, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Creates a cipclient
        /// </summary>
        /// <param name="model">CreateCipClientModel</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="requestHeaders">Http request headers</param>
        /// <returns>ResultModel<CipClientResult></returns>
        public Task<ResultModel<CipClientResult>> CreateCipClient(
            CreateCipClientModel model,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            // model is not checked. A null model means no body is attached, because
            // ApplyRequestHeadersAndPayload skips content when payload is null.
            var uri = new Uri($"{_athenaServiceUri}/cipclients");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            return SendRequestAsync<CipClientResult>(cancellationToken, requestMessage, model, true, false, null, requestHeaders);
        }

        /// <summary>
        /// Deletes a cipclient
        /// </summary>
        /// <param name="id">CIP Client Id</param>
        /// <param name="requestHeaders">Http request headers</param>
        /// <returns>ResultModel<bool></returns>
        public Task<ResultModel<bool>> DeleteCipClient(
            string id,
            HttpRequestHeaders requestHeaders = null)
        {
            return DeleteCipClient(id, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Deletes a cipclient
        /// </summary>
        /// <param name="id">CIP Client Id</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="requestHeaders">Http request headers</param>
        /// <returns>ResultModel<bool></returns>
        public Task<ResultModel<bool>> DeleteCipClient(
            string id,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            // Null or empty id is rejected before the DELETE is built; a 404 throws.
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            var uri = new Uri($"{_athenaServiceUri}/cipclients/{id}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, uri);

            return SendRequestAsync<bool>(cancellationToken, requestMessage, null, true, false, null, requestHeaders);
        }

        /// <summary>
        /// Tests a cip client
        /// </summary>
        /// <param name="id">CIP Client Id</param>
        /// <param name="requestHeaders">Http request headers</param>
        /// <returns>ResultModel<CipClientTestModel></returns>
        public Task<ResultModel<CipClientTestResult>> TestCipClient(
            string id,
            HttpRequestHeaders requestHeaders = null)
        {
            return TestCipClient(id, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Tests a cip client
        /// </summary>
        /// <param name="id">CIP Client Id</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="requestHeaders">Http request headers</param>
        /// <returns>ResultModel<bool></returns>
        public Task<ResultModel<CipClientTestResult>> TestCipClient(
            string id,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            if (string.IsNullOrEmpty(id))
            {
                throw new ArgumentNullException(nameof(id));
            }

            // Posts with no body; only the id in the path says which client to test.
            var uri = new Uri($"{_athenaServiceUri}/cipclients/{id}/tests");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            return SendRequestAsync<CipClientTestResult>(cancellationToken, requestMessage, null, true, false, null, requestHeaders);
        }
        #endregion

        /// <summary>
        /// Get authentication devices for an Principal SID
        /// </summary>
        /// <param name="oid">Unique principal Id</param>
        /// <param name="requestHeaders">Http request headers</param>
        /// <returns>ResultModel<AuthenticationDevices></returns>
        public Task<ResultModel<AuthenticationDevices>> GetAuthenticationDevices(
            string oid,
            HttpRequestHeaders requestHeaders = null)
        {
            return GetAuthenticationDevices(oid, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Get authentication devices for an Principal SID
        /// </summary>
        /// <param name="oid">Unique principal Id</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="requestHeaders">Http request headers</param>
        /// <returns>ResultModel<AuthenticationDevices></returns>
        public Task<ResultModel<AuthenticationDevices>> GetAuthenticationDevices(
            string oid,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            // oid is passed through HttpUtility.UrlEncode before it becomes a path segment; a 404
            // throws.
            if (string.IsNullOrEmpty(oid))
            {
                throw new ArgumentNullException(nameof(oid));
            }

            var uri = new Uri($"{_athenaServiceUri}/authenticationdevices/{HttpUtility.UrlEncode(oid)}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Get, uri);

            return SendRequestAsync<AuthenticationDevices>(cancellationToken, requestMessage, null, true, false, null, requestHeaders);
        }

        /// <summary>
        /// Delete single or all Authentication devices for the Principal Sid
        /// </summary>
        /// <param name="oid">Unique principal Id</param>
        /// <param name="deviceName">Device name</param>
        /// <param name="requestHeaders">Http request headers</param>
        /// <returns>ResultModel<bool></returns>
        public Task<ResultModel<bool>> DeleteAuthenticationDevice(
            string oid,
            string deviceName = "",
            HttpRequestHeaders requestHeaders = null)
        {
            return DeleteAuthenticationDevice(oid, deviceName, CancellationToken.None, requestHeaders);
        }

        /// <summary>
        /// Delete single or all Authentication devices for the Principal Sid
        /// </summary>
        /// <param name="oid">Unique principal Id</param>
        /// <param name="deviceName">Device name</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="requestHeaders">Http request headers</param>
        /// <returns>ResultModel<bool></returns>
        public Task<ResultModel<bool>> DeleteAuthenticationDevice(
            string oid,
            string deviceName,
            CancellationToken cancellationToken,
            HttpRequestHeaders requestHeaders = null)
        {
            // deviceName is neither checked nor encoded. The shorter overload's default of ""
            // still produces "?deviceName=" with an empty value, while oid is encoded.
            if (string.IsNullOrEmpty(oid))
            {
                throw new ArgumentNullException(nameof(oid));
            }

            var uri = new Uri($"{_athenaServiceUri}/authenticationdevices/{HttpUtility.UrlEncode(oid)}?deviceName={deviceName}");
            var requestMessage = new HttpRequestMessage(HttpMethod.Delete, uri);

            return SendRequestAsync<bool>(cancellationToken, requestMessage, null, true, false, null, requestHeaders);
        }

        /// <summary>
        /// Store Okta secrets (API token and client secret).  This should be a one time operation for onboarding a new client.
        /// </summary>
        /// <param name="request">StoreSecretsRequest</param>
        /// <returns>ResultModel<StoreSecretsResult></returns>
        public Task<ResultModel<StoreSecretsResult>> StoreOktaSecrets(StoreSecretsRequest request, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            // Checks request first, then that api_token and client_secret are non-blank. Each
            // exception names only the property, for example api_token.
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (string.IsNullOrWhiteSpace(request.api_token))
            {
                throw new ArgumentNullException(nameof(request.api_token));
            }

            if (string.IsNullOrWhiteSpace(request.client_secret))
            {
                throw new ArgumentNullException(nameof(request.client_secret));
            }

            var uri = new Uri($"{_athenaServiceUri}/idp/okta/configuration");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            // Both secrets go in the JSON body of a POST with Basic credentials; a 404 throws.
            return SendRequestAsync<StoreSecretsResult>(cancellationToken, requestMessage, request, requestHeaders: requestHeaders);
        }

        #region NTRadius

        /// <summary>
        /// Requires a request with a non-empty CustomerId; context and requestHeaders are both
        /// optional.
        /// </summary>
        public Task<ResultModel<bool>> TestRadiusConnectivity(
            RadiusServerTestRequest request,
            ObrotroRequestContext context = null,
            CancellationToken cancellationToken = default, 
            HttpRequestHeaders requestHeaders = null)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }
            if (string.IsNullOrEmpty(request.CustomerId))
            {
                throw new ArgumentNullException(nameof(request.CustomerId));
            }

            var uri = new Uri($"{_athenaServiceUri}/idp/adradius/testconnectivity");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            // When a context is given, its region session id and session id are added to the
            // message as the two session headers before SendRequestAsync runs.
            // ApplyRequestHeadersAndPayload then adds caller headers to the same collection.
            // Without a context neither header is sent.
            if(context != null)
            {
                requestMessage.Headers.Add(RegionSessionIdHeader, context.RegionSessionId);
                requestMessage.Headers.Add(AthenaSessionIdHeader, context.SessionId.ToString());
            }

            // The test request is sent as JSON and the bool is parsed from the response; a 404
            // throws.
            return SendRequestAsync<bool>(
                cancellationToken,
                requestMessage,
                request,
                requestHeaders: requestHeaders);
        }

        public Task<ResultModel<StoreRadiusSecretResult>> StoreRadiusSecret(
            StoreRadiusSecretRequest request,
            ObrotroRequestContext context = null,
            CancellationToken cancellationToken = default(CancellationToken),
            HttpRequestHeaders requestHeaders = null)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // The exception names the literal string "request.ServerSecret", not a nameof result.
            if (string.IsNullOrEmpty(request.ServerSecret))
            {
                throw new ArgumentNullException("request.ServerSecret");
            }

            var uri = new Uri($"{_athenaServiceUri}/idp/adradius/configuration");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            // Same optional session headers as the connectivity test.
            if (context != null)
            {
                requestMessage.Headers.Add(RegionSessionIdHeader, context.RegionSessionId);
                requestMessage.Headers.Add(AthenaSessionIdHeader, context.SessionId.ToString());
            }

            return SendRequestAsync<StoreRadiusSecretResult>(
                cancellationToken,
                requestMessage,
                request,
                requestHeaders: requestHeaders);
        }

        public Task<ResultModel<ReplaceRadiusSecretResult>> ReplaceRadiusSecret(
            ReplaceRadiusSecretRequest request,
            ObrotroRequestContext context = null,
            CancellationToken cancellationToken = default(CancellationToken),
            HttpRequestHeaders requestHeaders = null)
        {
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            // The new secret is checked before the old secret's key; both must be non-empty.
            if (string.IsNullOrEmpty(request.NewServerSecret))
            {
                throw new ArgumentNullException("request.NewServerSecret");
            }

            if (string.IsNullOrEmpty(request.OldServerSecretKey))
            {
                throw new ArgumentNullException("request.OldServerSecretKey");
            }

            var uri = new Uri($"{_athenaServiceUri}/idp/adradius/configuration/replace");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            if (context != null)
            {
                requestMessage.Headers.Add(RegionSessionIdHeader, context.RegionSessionId);
                requestMessage.Headers.Add(AthenaSessionIdHeader, context.SessionId.ToString());
            }

            return SendRequestAsync<ReplaceRadiusSecretResult>(
                cancellationToken,
                requestMessage,
                request,
                requestHeaders: requestHeaders);
        }

        #endregion

        /// <summary>
        /// Store Google secrets (service account principal ID and private key).  This should be a one time operation for onboarding a new client.
        /// </summary>
        /// <param name="request">GoogleStoreSecretsRequest</param>
        /// <returns>ResultModel<GoogleStoreSecretsResult></returns>
        public Task<ResultModel<GoogleStoreSecretsResult>> StoreGoogleSecrets(GoogleStoreSecretsRequest request, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            // Beyond the null request, only the private key is checked; other fields of the
            // request are sent as given.
            if (request == null)
            {
                throw new ArgumentNullException(nameof(request));
            }

            if (string.IsNullOrWhiteSpace(request.ServiceAccountPrivateKey))
            {
                throw new ArgumentNullException(nameof(request.ServiceAccountPrivateKey));
            }

            var uri = new Uri($"{_athenaServiceUri}/idp/google/configuration");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            return SendRequestAsync<GoogleStoreSecretsResult>(cancellationToken, requestMessage, request, requestHeaders: requestHeaders);
        }

        /// <summary>
        /// Retrieves a token - currently supports password grant type
        /// </summary>
        /// <param name="username">the username</param>
        /// <param name="password">the password</param>
        /// <param name="scope">what access are you requesting, get these scopes by performing "test connectivity" on your IDP</param>
        /// <param name="context">ObrotroRequestContext</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>ResultModel<TokenResponseModel></returns>
        public Task<ResultModel<TokenResponseModel>> GetTokenByUsernameAndPassword(string username, string password, string scope, string acrValues = null, ObrotroRequestContext context = null, CancellationToken cancellationToken = default(CancellationToken), HttpRequestHeaders requestHeaders = null)
        {
            // username, password and scope must all be non-empty; acrValues, context and
            // requestHeaders are optional.
            if (string.IsNullOrEmpty(username))
            {
                throw new ArgumentNullException(nameof(username));
            }

            if (string.IsNullOrEmpty(password))
            {
                throw new ArgumentNullException(nameof(password));
            }

            if (string.IsNullOrEmpty(scope))
            {
                throw new ArgumentNullException(nameof(scope));
            }

            Uri uri = new Uri($"{_athenaServiceUri}/core/connect/token");

            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            // Optional session headers, added exactly as in the Radius calls.
            if (context != null)
            {
                requestMessage.Headers.Add(RegionSessionIdHeader, context.RegionSessionId);
                requestMessage.Headers.Add(AthenaSessionIdHeader, context.SessionId.ToString());
            }

            // Authorization header uses basic auth directly via the Client credentials
            var contentList = new Dictionary<string, string>()
                {
                    { "username", username },
                    { "password", password },
                    { "scope", scope },
                    { "grant_type", "password" },
                    { "client_id", _athenaClientId }
                };

            // acr_values is added only when supplied, so an empty string leaves it out of the
            // form.
            if (!string.IsNullOrEmpty(acrValues))
            {
                contentList.Add("acr_values", acrValues); // for MFA
            }

            // Content is set here instead of being passed as payload. Because payload stays null,
            // ApplyRequestHeadersAndPayload leaves this application/x-www-form-urlencoded body in
            // place and only adds headers and Basic credentials.
            requestMessage.Content = new FormUrlEncodedContent(contentList);

            // isAuthorizationHeaderRequired keeps its default of true, so the client secret
            // travels only in the Basic header while client_id also appears in the form.
            return SendRequestAsync<TokenResponseModel>(cancellationToken, requestMessage, requestHeaders: requestHeaders);
        }

        /// <summary>
        /// Creates an application client (IM only knows apps different)
        /// 
        /// Note: This is not to be confused with Client, which represents PA, StoreFront, etc
        /// </summary>
        /// <param name="appClientsCreateRequest"></param>
        /// <returns></returns>
        public Task<ResultModel<AppClientsCreateResponse>> CreateAppClient(AppClientsCreateRequest appClientsCreateRequest, HttpRequestHeaders requestHeaders = null)
        {
            // Only null is rejected; the request has no cancellation because
            // CancellationToken.None is passed below.
            if (appClientsCreateRequest == null)
            {
                throw new ArgumentNullException(nameof(appClientsCreateRequest));
            }

            Uri uri = new Uri($"{_athenaServiceUri}/appclients");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            // Client credentials are passed as Authorization headers, so AuthN support additional auth
            return SendRequestAsync<AppClientsCreateResponse>(CancellationToken.None, requestMessage, appClientsCreateRequest, requestHeaders: requestHeaders);
        }

        #region Sessions

        public Task<ResultModel<bool>> InvalidateSessions(InvalidateSessionsModel model, HttpRequestHeaders requestHeaders = null)
        {
            return InvalidateSessions(model, CancellationToken.None, requestHeaders);
        }

        public Task<ResultModel<bool>> InvalidateSessions(InvalidateSessionsModel model, CancellationToken cancellationToken, HttpRequestHeaders requestHeaders = null)
        {
            // Null model is rejected; the model is the JSON body of the POST.
            if (model == null)
            {
                throw new ArgumentNullException(nameof(model));
            }

            // The '$' in "$invalidate" is a literal path character; interpolation only acts on the
            // braces.
            var uri = new Uri($"{_athenaServiceUri}/sessions/$invalidate");
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri);

            return SendRequestAsync<bool>(cancellationToken, requestMessage, model, requestHeaders: requestHeaders);
        }

        #endregion

        /// <summary>
        /// Repeat calls return at once because of _disposed. Only the handler is released, and only
        /// when owned. The request methods do not check _disposed.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            if (_disposeHandle)
            {
                _messageHandler.Dispose();
            }

            _disposed = true;
        }

        /// <summary>
        /// Shared send path for every endpoint. Headers, credentials and body are applied before
        /// the try block, so exceptions raised there propagate unwrapped. Inside it,
        /// TaskCanceledException and ActorServiceException pass through unchanged. Any other
        /// failure, including a network error or a success body that fails to deserialize, becomes
        /// an ActorServiceException with ServiceUnavailable, whose message is the exception type
        /// name, " - " and the exception's text.
        /// </summary>
        private async Task<ResultModel<T>> SendRequestAsync<T>(
            CancellationToken cancellationToken,
            HttpRequestMessage requestMessage,
            object payload = null,
            bool isAuthorizationHeaderRequired = true,
            bool ignoreNotFound = false,
            JsonConverter converter = null,
            HttpRequestHeaders requestHeaders = null)
        {
            ApplyRequestHeadersAndPayload(requestMessage, requestHeaders, isAuthorizationHeaderRequired, payload);

            try
            {
                // A new HttpClient per call over the shared handler. disposeHandler false keeps
                // the handler alive when this client is disposed, so the handler can serve later
                // calls.
                using (var client = new HttpClient(_messageHandler, false))
                {
                    // TransactionId is read at send time, so setting it affects every later call
                    // on this instance. It goes on the client's default headers, which here apply
                    // to this one request only because the client lives for a single call.
                    if (!string.IsNullOrWhiteSpace(TransactionId))
                    {
                        client.DefaultRequestHeaders.Add(TransactionIdHeader, TransactionId);
                    }

                    // Disposing the message also disposes its content, so each message built by
                    // the public methods is sent once and cannot be reused.
                    using (requestMessage)
                    {
                        using (var response = await client.SendAsync(requestMessage, cancellationToken).ConfigureAwait(false))
                        {
                            // The body is read as text before the status is checked, so it can be
                            // parsed on success or carried in the exception on failure.
                            string responseString = response.Content != null
                                ? await response.Content.ReadAsStringAsync().ConfigureAwait(false)
                                : null;
                            if (response.IsSuccessStatusCode)
                            {
                                // No content gives default(T); otherwise Newtonsoft parses the
                                // text, using the converter when one was given.
                                var result = responseString == null ? default(T)
                                            : converter == null ? JsonConvert.DeserializeObject<T>(responseString)
                                            : JsonConvert.DeserializeObject<T>(responseString, converter);
                                
                                // A null result, for example a reference type parsed from a body
                                // that is the JSON literal null, makes the method return null
                                // itself rather than a ResultModel. A bool false is not null and
                                // is wrapped normally.
                                if (result == null)
                                {
                                    return null;
                                }

                                // Response headers are kept on the result so callers can read
                                // values the service returns there.
                                return new ResultModel<T>
                                {
                                    Result = result,
                                    ResponseHeaders = response.Headers
                                };
                            }

                            // Reached only on a non-success status. With ignoreNotFound, a 404
                            // becomes a ResultModel whose Result is left at default(T), with the
                            // response headers kept. Any other status, or a 404 without the flag,
                            // throws below.
                            if (ignoreNotFound && response.StatusCode == HttpStatusCode.NotFound)
                            {
                                var result = new ResultModel<T>
                                {
                                    ResponseHeaders = response.Headers
                                };

                                return result;
                            }

                            // Carries the status code, reason phrase and raw body, so a 409, for
                            // example, reaches the caller with the service's error text intact.
                            throw new ActorServiceException(response.StatusCode, response.ReasonPhrase, responseString);
                        }
                    }
                }
            }
            catch (TaskCanceledException)
            {
                // Cancellation is rethrown as is, so callers see a TaskCanceledException and not a
                // ServiceUnavailable error.
                throw;
            }
            catch (ActorServiceException)
            {
                // Rethrown unchanged so the status from a non-success response is not replaced by
                // ServiceUnavailable in the catch-all below.
                throw;
            }
            catch (Exception ex)
            {
                // The original exception is kept as the inner exception.
                throw new ActorServiceException(System.Net.HttpStatusCode.ServiceUnavailable, "ServiceUnavailable", ex.GetType().Name + " - " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Works in a fixed order: caller headers first, then Basic credentials, then the JSON
        /// body. Because the Authorization property is set after the caller's headers are copied,
        /// any Authorization header in requestHeaders is replaced whenever credentials are
        /// required.
        /// </summary>
        private void ApplyRequestHeadersAndPayload(HttpRequestMessage requestMessage, HttpRequestHeaders requestHeaders = null,  bool isAuthorizationHeaderRequired = true, object payload = null)
        {
            if (requestHeaders != null)
            {
                // Copies only the first value of each header, so any further values of a
                // multi-valued header are dropped.
                requestHeaders.ToList()
                    .ForEach(requestHeader => requestMessage.Headers.Add(requestHeader.Key, requestHeader.Value.FirstOrDefault()));
            }             
            
            if (isAuthorizationHeaderRequired)
            {
                // The Basic credential is base64 of the UTF-8 string "id:secret"; for id "a" and
                // secret "b" the header value is YTpi.
                var authorization = Convert.ToBase64String(Encoding.UTF8.GetBytes(_athenaClientId + ":" + _athenaClientSecret));
                requestMessage.Headers.Authorization = new AuthenticationHeaderValue("Basic", authorization);
            }

            // A null payload leaves any content already on the message untouched, which is how the
            // password-grant form survives. A non-null payload replaces it with UTF-8 JSON
            // labelled application/json.
            if (payload != null)
            {
                var json = JsonConvert.SerializeObject(payload);
                requestMessage.Content = new StringContent(json, Encoding.UTF8, "application/json");
            }
        }
    }
}
