using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.Customers.ApiClient.Models;
using Obrotro.CloudServices.Customers.ApiClient.Models.Customers;
using CustomerInformationModel = Obrotro.CloudServices.Core.ApiClient.Models.Customers.CustomerInformationModel;
using OnboardingModel = Obrotro.CloudServices.Core.ApiClient.GetOnboardingModel;
using Obrotro.CloudServices.Customers.ApiClient.Models.CustomerRequests;
using Obrotro.CloudServices.Customers.ApiClient.Models.DeleteRequests;
using Obrotro.CloudServices.Customers.ApiClient.Models.DeleteRequests.Exceptions;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using System.ComponentModel;
using System.Text.Json;

namespace Obrotro.CloudServices.Customers.ApiClient
{
    /// <summary>
    /// Client of Customers system. Wraps the REST conversation.
    /// </summary>
    [Localizable(false)]
    public class CustomersClient : ServiceClient<CustomersClient>, ICustomersClient, IDisposable
    {
        private readonly ClientExWrapper<CustomersClient> _wrapper;

        private const string BaseCustomersUri = "customers";
        private const string BaseCustomerLookupUri = "customers/lookup";
        private const string CustomerOnboardingRetryUri = "customers/retry/{0}";
        private const string DeleteRetryUri = "customers/retry";
        private const string CustomerDeleteRetryUri = "customers/retry/{0}";
        private const string OnboardCustomersUri = "customers/onboard";
        private const string ComplianceRefreshUri = "customers/compliance/refresh";
        private const string ComplianceResetUri = "customers/compliance/refresh/reset";
        private const string B2StatusUri = "customers/{0}/b2status";
        private const string CustomerDetailsUri = "customers/{0}/details";
        private const string CustomerCustomProperty = "customproperty/{0}";
        private const string BaseLogoUri = "logo";
        private const string CustomerDeleteRequestsUri = "deleteRequests";
        private const string CustomerDeleteRequestsApproveUri = "deleteRequests/approve";
        private const string CustomerDeleteRequestsViaDashboardUri = "deleteRequests/dashboardcancel";
        private const string CustomerDeleteRequestsViaConsoleUri = "deleteRequests/consolecancel";
        private const string CustomerDeleteRequestsIsEligibleUri = "deleteRequests/iseligible/{0}";
        private const string OrgIdChangeRequestsBaseUri = "orgIdChangeRequests";

        private const string BasePingUri = "ping";

        private const string ConsistencyTokenHeader = "Obrotro-ConsistencyToken";

        private const string UnknownMessage = "Unknown";

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomersClient" /> class.
        /// </summary>
        /// <param name="uri">Base uri of Tenant Service URL</param>
        public CustomersClient(string uri)
            : base(uri)
        {
            // The wrapper is given this client, so its calls go through this same instance and its
            // HTTP configuration.
            _wrapper = new ClientExWrapper<CustomersClient>(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomersClient" /> class.
        /// </summary>
        /// <param name="client">Maintains its own HttpClient instance</param>
        public CustomersClient(HttpClient client)
            : base(client)
        {
            _wrapper = new ClientExWrapper<CustomersClient>(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomersClient" /> class, as the <see cref="CustomersClientFactory" /> does.
        /// </summary>
        /// <param name="serviceUri">Base uri of Tenant Service URL</param>
        /// <param name="settings">Bearer token, service key, headers, retry count and timeout</param>
        /// <param name="handler">The message handler, or null for a new one</param>
        /// <param name="disposeHandler">Whether disposing the client disposes the handler</param>
        public CustomersClient(Uri serviceUri, RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, settings, handler, disposeHandler)
        {
            _wrapper = new ClientExWrapper<CustomersClient>(this);
        }

        /// <summary>
        /// Calls the Ping endpoint on Customer Service
        /// </summary>
        public async Task<bool> PingAsync()
        {
            var request = ServiceRequest.Get(BasePingUri).Build();
            return await _wrapper.AsValue<bool>(request).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a new customer, via raw <see cref="OnboardingModel"/>.
        /// </summary>
        /// <param name="onboarding">Onboarding model</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>New customer id</returns>
        public async Task<CustomerCreateResult> CreateCustomerFromOnboardingAsync(OnboardingModel onboarding, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The overloads without a session token send no consistency token and return only the
            // Response part of the extended result.
            return (await CreateCustomerFromOnboardingWithSessionAsync(onboarding, cancellationToken, null).ConfigureAwait(false)).Response;
        }

        /// <summary>
        /// Creates a new customer, via raw <see cref="OnboardingModel"/>.
        /// </summary>
        /// <param name="onboarding">Onboarding model</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="sessionConsistencyToken">Session-level consistency token</param>
        /// <returns>New <see cref="ExtendedResponse{TResponse}">customer\id response</see></returns>
        public async Task<ExtendedResponse<CustomerCreateResult>> CreateCustomerFromOnboardingWithSessionAsync(OnboardingModel onboarding, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            ThrowIfNull(onboarding, "customer");

            var uri = UriHelper.BuildUri("customers/onboarding");
            var request = ServiceRequest.Post(uri)
                .WithBodyAsJson(onboarding)
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            return await _wrapper.AsJsonWithToken<CustomerCreateResult>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a new customer, via <see cref="CustomerCreateModel"/>.
        /// </summary>
        /// <param name="customer">Customer model</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>New customer id</returns>
        public async Task<CustomerCreateResult> CreateCustomerAsync(CustomerCreateModel customer, bool? embargoed = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await CreateCustomerWithSessionAsync(customer, embargoed, cancellationToken, null).ConfigureAwait(false)).Response;
        }

        /// <summary>
        /// Creates a new customer, via <see cref="CustomerCreateModel"/>.
        /// </summary>
        /// <param name="customer">Customer model</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="sessionConsistencyToken">Session-level consistency token</param>
        /// <returns>New <see cref="ExtendedResponse{TResponse}">customer\id response</see></returns>
        public async Task<ExtendedResponse<CustomerCreateResult>> CreateCustomerWithSessionAsync(CustomerCreateModel customer, bool? embargoed = null, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            ThrowIfNull(customer, "customer");

            // The embargoed flag is only added to the query when it has a value. bool.ToString
            // produces "True" or "False", with a leading capital letter.
            var uri = embargoed == null
                ? UriHelper.BuildUri(BaseCustomersUri)
                : UriHelper.BuildUri(BaseCustomersUri, Pairing.Of("embargoed", embargoed.ToString()));
            var request = ServiceRequest.Post(uri)
                .WithBodyAsJson(customer)
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            return await _wrapper.AsJsonWithToken<CustomerCreateResult>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets multiple customers' data, with basic filters.
        /// </summary>
        /// <param name="filter">The data filter</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <param name="sessionConsistencyToken">Session-level consistency token</param>
        /// <returns>The response of customer list</returns>
        public async Task<GetCustomersModel> GetCustomersAsync(CustomerFilter filter = null, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            // A null filter is treated as CustomerFilter.None, so the request always goes out and
            // only contains whatever parameters None supplies.
            if (filter == null)
                filter = CustomerFilter.None;

            var builder = ServiceRequest.Get(BaseCustomersUri).WithConsistencyToken(sessionConsistencyToken);
            foreach (var kv in filter.ToParameters())
                builder.WithQuery(kv.Key, kv.Value);

            var request = builder.Build();
            return await _wrapper.AsJson<GetCustomersModel>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets matching customers' data, with given a comma-separated list of ids.
        /// </summary>
        /// <param name="ids">Comma-separated ids</param>
        /// <param name="serviceProfile">Service profile ID</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <param name="sessionConsistencyToken">Session-level consistency token</param>
        /// <returns>The response of customer list</returns>
        public async Task<GetCustomersModel> LookUpCustomersAsync(string ids, string serviceProfile = null, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            ThrowIfNullOrEmpty(ids, "ids");

            var builder = ServiceRequest.Get(BaseCustomerLookupUri).WithQuery("ids", ids).WithConsistencyToken(sessionConsistencyToken);
            if (serviceProfile != null)
                builder.WithQuery("serviceprofile", serviceProfile);

            var request = builder.Build();
            return await _wrapper.AsJson<GetCustomersModel>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Returns matching customers when a batch of customer ids needs to be passed in
        /// </summary>
        /// <param name="ids">Array of customers ids</param>
        /// <param name="serviceProfile">Optional parameter of service profile ID</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        public async Task<GetCustomersModel> LookUpCustomersAsync(string[] ids, string serviceProfile = null, CancellationToken cancellationToken = default(CancellationToken),
            string sessionConsistencyToken = null)
        {
            ThrowIfNull(ids, "ids");
            // An empty array is rejected here so that Partition never yields zero groups. With
            // zero groups, WhenAll would finish at once with an empty result and no request would
            // be made.
            ThrowIfInvalid(ids.Length < 1, "ids", "At least one customer id should be specified for customer lookup.");
            // Each id is checked up front because the ids are joined with commas. A null or empty
            // id would otherwise produce an empty slot, such as "a,,b", in one of the lookup
            // requests.
            ThrowIfInvalid(ids.Any(string.IsNullOrEmpty), "ids", "One or more customer ids specified were null or empty.");

            // Ids are sent in groups of 15 per lookup call, and all groups run at once through
            // Task.WhenAll. Example: 40 ids give three calls of 15, 15 and 10 ids. If any single
            // call fails, the awaited WhenAll throws and no merged result is returned.
            var customers = (await Task.WhenAll(Partition(ids, 15)
                .Select(x => LookUpCustomersAsync(string.Join(",", x), serviceProfile, cancellationToken, sessionConsistencyToken)))
                .ConfigureAwait(false)).ToList();
            // The merged result has no paging cursor, so NextToken is always an empty string.
            // Count is the sum of the per-call counts, and Items keeps the order of the groups:
            // ids 1-15 first, then 16-30, and so on.
            return new GetCustomersModel {
                Count = customers.Sum(x => x.Count),
                Items = customers.SelectMany(x => x.Items).ToList(),
                NextToken = String.Empty
            };
        }


        /// <summary>
        /// Gets a customer's data, by the customer's given OrgId.
        /// </summary>
        /// <param name="orgId">Requested OrgId</param>
        /// <param name="ignoreNotFound">If true, return null if HTTP 404 is received. Otherwise throw what it raises.</param>
        /// <param name="sessionConsistencyToken">Session-level consistency token</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <returns>The response of a customer get request</returns>
        [Obsolete("Deprecating soon. Switch to use GetCustomersAsync() with orgId.")]
        public async Task<GetCustomerModel> GetCustomerByOrgIdAsync(string orgId, bool ignoreNotFound = false, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            ThrowIfNull(orgId, "orgId");

            // The org id is URL-encoded and placed directly in the path as "orgId=...". It is not
            // sent as a query parameter.
            var uri = UriHelper.BuildUri($"customers/orgId={WebUtility.UrlEncode(orgId)}");
            var request = ServiceRequest.Get(uri)
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            return await _wrapper.AsJson<GetCustomerModel>(request, ignoreNotFound, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets a customer's information, by the customer's given id.
        /// </summary>
        /// <param name="id">Requested Id</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <param name="sessionConsistencyToken">Session-level consistency token</param>
        /// <returns>The response of a customer get request</returns>
        public async Task<CustomerInformationModel> GetCustomerInformationByIdAsync(string id, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            ThrowIfNull(id, "id");

            var uri = UriHelper.BuildUri($"customers/information/{id}");
            var request = ServiceRequest.Get(uri)
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            return await ReturnJson<CustomerInformationModel>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the current customers information, by the customer's id calulated from the service URI.
        /// </summary>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <param name="sessionConsistencyToken">Session-level consistency token</param>
        /// <returns>The response of a customer get request</returns>
        public async Task<GetCustomersModel> GetCurrentCustomersAsync(CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            var uri = UriHelper.BuildUri($"customers/current");
            var request = ServiceRequest.Get(uri)
               .WithConsistencyToken(sessionConsistencyToken)
               .Build();

            return await ReturnJson<GetCustomersModel>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets a customer's data.
        /// </summary>
        /// <param name="id">Customer id</param>
        /// <param name="ignoreNotFound">If true, return null if HTTP 404 is received. Otherwise throw what it raises.</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <returns>The response of a customer get request</returns>
        public async Task<GetCustomerModel> GetCustomerAsync(string id, bool ignoreNotFound = false, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            ThrowIfNullOrEmpty(id, "id");

            var request = ServiceRequest.Get(ItemUri(BaseCustomersUri, id))
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();
            return await _wrapper.AsJson<GetCustomerModel>(request, ignoreNotFound, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Get custom properties of the customer
        /// </summary>
        public async Task<CustomPropertyResultModel> GetCustomerCustomPropertyValue(string property, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            ThrowIfNullOrEmpty(property, "property");

            var request = ServiceRequest.Get(string.Format(CustomerCustomProperty, property))
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            // Passing false means a 404 is not ignored and is raised to the caller.
            return await _wrapper.AsJson<CustomPropertyResultModel>(request, false, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes a specific customer and its related data.
        /// If localOnly is set to true, validation will be performed on def service only to confirm ready-for-deletion status.
        /// If localOnly is set to false, validation will be performed on multiple services using control-plane.
        /// logOnly determines if delete operation has true-for-effect or is simply meant for logging.
        /// </summary>
        /// <param name="id">Customer id</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        public async Task<bool> DeleteCustomerAsync(string id, CustomerDeleteOptions options = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await DeleteCustomerWithSessionAsync(id, options, cancellationToken, null).ConfigureAwait(false)).Response;
        }

        /// <summary>
        /// Deletes a specific customer and its related data.
        /// If localOnly is set to true, validation will be performed on def service only to confirm ready-for-deletion status.
        /// If localOnly is set to false, validation will be performed on multiple services using control-plane.
        /// logOnly determines if delete operation has true-for-effect or is simply meant for logging.
        /// </summary>
        /// <param name="id">Customer id</param>
        /// <param name="cancellationToken">Cancellation Token</param>
        /// <param name="sessionConsistencyToken">Session-level consistency token</param>
        public async Task<ExtendedResponse<bool>> DeleteCustomerWithSessionAsync(string id, CustomerDeleteOptions options = null, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            ThrowIfNullOrEmpty(id, "id");
            // When no options are given, CustomerDeleteOptions.Sample supplies the force,
            // localOnly, logOnly and onboardingFailed query values. All four are always sent.
            if (options == null)
                options = CustomerDeleteOptions.Sample;

            var uri = UriHelper.BuildUri($"customers/{id}");
            var request = ServiceRequest.Delete(uri)
                .WithQuery("force", options.Force)
                .WithQuery("localOnly", options.LocalOnly)
                .WithQuery("logOnly", options.LogOnly)
                .WithQuery("onboardingFailed", options.OnboardingFailed)
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            return await _wrapper.AsJsonWithToken<bool>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Notifies or deletes inactive customers
        /// </summary>
        /// <param name="cancellationToken">The cancellation indicator</param>
        public async Task<CustomerRefreshResult> NotifyOrDeleteCustomersAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = UriHelper.BuildUri("customers/$deleteInactive");
            var request = ServiceRequest.Put(uri).Build();
            return await ReturnJson<CustomerRefreshResult>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Triggers onboarding process for customers for whom onboarding has been triggered but not completed yet.
        /// </summary>
        /// <param name="cancellationToken">The cancellation indicator</param>
        public async Task OnboardCustomersAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = ServiceRequest.Put(OnboardCustomersUri).Build();
            await ReturnDiscard(request, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Triggers onboarding process for customers for whom onboarding has been triggered but not completed yet.
        /// </summary>
        /// <param name="customerId">Customers GUID</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        public async Task<CustomerRetryResultModel> RetryCustomerOnboardingAsync(string customerId, CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await RetryCustomerOnboardingWithSessionAsync(customerId, cancellationToken).ConfigureAwait(false)).Response;
        }

        /// <summary>
        /// Triggers onboarding process for customers for whom onboarding has been triggered but not completed yet.
        /// </summary>
        /// <param name="customerId">Customers GUID</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <param name="sessionConsistencyToken">Session-level consistency token</param>
        public async Task<ExtendedResponse<CustomerRetryResultModel>> RetryCustomerOnboardingWithSessionAsync(string customerId, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            // The customer id is inserted into the path as is. It is not null-checked or encoded
            // here, so a null id produces the path "customers/retry/".
            var request = ServiceRequest.Put($"customers/retry/{customerId}")
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();
            return await _wrapper.AsJsonWithToken<CustomerRetryResultModel>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Triggers continuation of any previously halted delete customer requests
        /// </summary>
        /// <param name="continuationToken">Optional continuation token to filter pending customer delete requests</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        public async Task<CustomerRetryResultModel> RetryDeleteAsync(string continuationToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await RetryDeleteWithSessionAsync(continuationToken, cancellationToken).ConfigureAwait(false)).Response;
        }

        /// <summary>
        /// Triggers continuation of any previously halted delete customer requests
        /// </summary>
        /// <param name="continuationToken">Optional continuation token to filter pending customer delete requests</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <param name="sessionConsistencyToken">Session-level consistency token</param>
        public async Task<ExtendedResponse<CustomerRetryResultModel>> RetryDeleteWithSessionAsync(string continuationToken, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            var builder = ServiceRequest.Delete(DeleteRetryUri)
                .WithConsistencyToken(sessionConsistencyToken);

            // A token that is null, empty or only whitespace is left out, so the retry is not
            // filtered by token.
            if (!string.IsNullOrWhiteSpace(continuationToken))
            {
                builder.WithQuery("token", continuationToken);
            }

            var request = builder.Build();

            return await _wrapper.AsJsonWithToken<CustomerRetryResultModel>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Triggers continuation of any on-going delete of a specific customer 
        /// </summary>
        /// <param name="customerId">Customer id</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        public async Task<bool> RetryCustomerDeleteAsync(string customerId, CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await RetryCustomerDeleteWithSessionAsync(customerId, cancellationToken).ConfigureAwait(false)).Response;
        }

        /// <summary>
        /// Triggers continuation of any on-going delete of a specific customer 
        /// </summary>
        /// <param name="customerId">Customer id</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <param name="sessionConsistencyToken">Session-level consistency token</param>
        public async Task<ExtendedResponse<bool>> RetryCustomerDeleteWithSessionAsync(string customerId, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            var request = ServiceRequest.Delete($"customers/retry/{customerId}")
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            return await _wrapper.AsJsonWithToken<bool>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Refreshes all customer information
        /// </summary>
        /// <param name="cancellationToken">The cancellation indicator</param>
        public async Task<CustomerRefreshResult> RefreshCompliance(CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = ServiceRequest.Post(ComplianceRefreshUri).Build();
            return await ReturnJson<CustomerRefreshResult>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Refreshes specific customer information
        /// </summary>
        /// <param name="id">Customer id</param>
        public async Task RefreshComplianceById(string id, CancellationToken cancellationToken = default(CancellationToken))
        {
            ThrowIfNullOrEmpty(id, "id");

            var request = ServiceRequest.Post(ItemUri(ComplianceRefreshUri, id)).Build();
            await ReturnDiscard(request, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Resets compliance failure information for all customers
        /// </summary>
        public async Task<bool> ResetCompliance(CancellationToken cancellationToken = default(CancellationToken))
        {
            var request = ServiceRequest.Post(ComplianceResetUri).Build();
            return await ReturnAs<bool>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Updates B2 status information for a specific customer
        /// </summary>
        /// <param name="id">Customer id</param>
        /// <param name="b2Status">B2 Data</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        public async Task<CustomerB2LicensingStatusModel> UpdateB2Status(string id, CustomerB2LicensingStatusModel b2Status, CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await UpdateB2StatusWithSession(id, b2Status, cancellationToken).ConfigureAwait(false)).Response;
        }

        /// <summary>
        /// Updates B2 status information for a specific customer
        /// </summary>
        /// <param name="id">Customer id</param>
        /// <param name="b2Status">B2 Data</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <param name="sessionConsistencyToken">Session-level consistency token</param>
        public async Task<ExtendedResponse<CustomerB2LicensingStatusModel>> UpdateB2StatusWithSession(string id, CustomerB2LicensingStatusModel b2Status, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            var uri = string.Format(B2StatusUri, id);
            var request = ServiceRequest.Put(uri).WithBodyAsJson(b2Status)
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            return await _wrapper.AsJsonWithToken<CustomerB2LicensingStatusModel>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Updates b2 status information a customer.
        /// </summary>
        /// <param name="id">Customer id</param>
        /// <param name="b2Status">b2 Data</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <returns>Customer Response Model</returns>
        public async Task<GetCustomerModel> UpdateCustomerB2Status(string id, CustomerB2LicensingStatusModel b2Status, CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await UpdateCustomerB2StatusWithSession(id, b2Status, cancellationToken).ConfigureAwait(false)).Response;
        }

        /// <summary>
        /// Updates b2 status information a customer.
        /// </summary>
        /// <param name="id">Customer id</param>
        /// <param name="b2Status">b2 Data</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <param name="sessionConsistencyToken">Session-level consistency token</param>
        public async Task<ExtendedResponse<GetCustomerModel>> UpdateCustomerB2StatusWithSession(string id, CustomerB2LicensingStatusModel b2Status, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            var uri = string.Format(B2StatusUri, id);
            var request = ServiceRequest.Put(uri).WithBodyAsJson(b2Status)
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            return await _wrapper.AsJsonWithToken<GetCustomerModel>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Update customer details
        /// </summary>
        /// <param name="id">Tenant ID</param>
        /// <param name="update">Model containing information to be updated</param>
        public async Task<GetCustomerModel> UpdateCustomerDetailsAsync(string id, CustomerDetailsUpdateModel update, CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await UpdateCustomerDetailsWithSessionAsync(id, update, cancellationToken).ConfigureAwait(false)).Response;
        }

        /// <summary>
        /// Update customer details
        /// </summary>
        /// <param name="id">Tenant ID</param>
        /// <param name="update">Model containing information to be updated</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <param name="sessionConsistencyToken">Session-level consistency token</param>
        /// <returns>Customer Response Model</returns>
        public async Task<ExtendedResponse<GetCustomerModel>> UpdateCustomerDetailsWithSessionAsync(string id, CustomerDetailsUpdateModel update, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            var uri = string.Format(CustomerDetailsUri, id);
            var request = ServiceRequest.Put(uri)
                .WithBodyAsJson(update)
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            return await _wrapper.AsJsonWithToken<GetCustomerModel>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Update a customer.
        /// </summary>
        /// <param name="customerId">The ID of the customer to update</param>
        /// <param name="customerUpdateModel">Customer details</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <returns>Customer Response Model</returns>
        public async Task<GetCustomerModel> UpdateCustomerAsync(string customerId, CustomerUpdateModel customerUpdateModel, CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await UpdateCustomerWithSessionAsync(customerId, customerUpdateModel, cancellationToken).ConfigureAwait(false)).Response;
        }

        /// <summary>
        /// Update a customer.
        /// </summary>
        /// <param name="customerId">The ID of the customer to update</param>
        /// <param name="customerUpdateModel">Customer details</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <param name="sessionConsistencyToken">Session-level consistency token</param>
        /// <returns>Customer Response Model</returns>
        public async Task<ExtendedResponse<GetCustomerModel>> UpdateCustomerWithSessionAsync(string customerId, CustomerUpdateModel customerUpdateModel, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            ThrowIfNull(customerId, "customer");
            ThrowIfNull(customerUpdateModel, "customerUpdateModel");

            var request = ServiceRequest.Put("customers/" + customerId)
                .WithBodyAsJson(customerUpdateModel)
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            return await _wrapper.AsJsonWithToken<GetCustomerModel>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Update customer logo url, it will be used when someone visits login page of a CustomLoginUrl. 
        /// The Model has information about customer id. 
        /// And CustomLoginUrl to update will be decided by xd profile inside user token.
        /// </summary>
        /// <param name="model">Contains Customerid and logo Url</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        public async Task<bool> UpdateCustomerLogoUrl(LogoUpdateModel model, CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await UpdateCustomerLogoUrlWithSession(model, cancellationToken).ConfigureAwait(false)).Response;
        }

        /// <summary>
        /// Update customer logo url, it will be used when someone visits login page of a CustomLoginUrl. 
        /// The Model has information about customer id. 
        /// And CustomLoginUrl to update will be decided by xd profile inside user token.
        /// </summary>
        /// <param name="model">Contains Customerid and logo Url</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <param name="sessionConsistencyToken">Session-level consistency token</param>
        public async Task<ExtendedResponse<bool>> UpdateCustomerLogoUrlWithSession(LogoUpdateModel model, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            ThrowIfNull(model, "LogoUpdateModel");

            var uri = UriHelper.BuildUri("customers/logo");
            var request = ServiceRequest.Put(uri)
                .WithBodyAsJson(model)
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            return await _wrapper.AsJsonWithToken<bool>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Force update all customer services from a service delta map.
        /// </summary>
        /// <param name="id">Customer ID</param>
        /// <param name="map">Mapping of service names to service onboarding states</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        public async Task<GetCustomerModel> UpdateCustomerServiceStates(string id, IDictionary<string, ServiceOnboardingState> map, CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await UpdateCustomerServiceStatesWithSession(id, map, cancellationToken).ConfigureAwait(false)).Response;
        }

        /// <summary>
        /// Force update all customer services from a service delta map.
        /// </summary>
        /// <param name="id">Customer ID</param>
        /// <param name="map">Mapping of service names to service onboarding states</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <param name="sessionConsistencyToken">Session-level consistency token</param>
        public async Task<ExtendedResponse<GetCustomerModel>> UpdateCustomerServiceStatesWithSession(string id, IDictionary<string, ServiceOnboardingState> map, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            ThrowIfNullOrEmpty(id, "id");
            ThrowIfNull(map, "map");
            // An empty map is rejected before any request is sent.
            ThrowIfInvalid(!map.Any(), "map", "Cannot be empty");

            var uri = UriHelper.BuildUri("customers/" + id + "/serviceonboardingstatus");
            var request = ServiceRequest.Put(uri)
                .WithBodyAsJson(map)
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            return await _wrapper.AsJsonWithToken<GetCustomerModel>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes all data for a given customer and service.
        /// </summary>
        /// <param name="request">DTO of request details</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        public async Task DeleteCustomerServiceData(DeleteCustomerServiceDataRequest request, CancellationToken cancellationToken = default(CancellationToken))
        {
            ThrowIfNull(request, "request");
            ThrowIfNullOrEmpty(request.ServiceName, "ServiceName");

            var uri = UriHelper.BuildUri("customers/$delete");
            var serviceRequest = ServiceRequest.Post(uri).WithBodyAsJson(request).Build();

            await _wrapper.AsDiscard(serviceRequest, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Create customer for UCR. 
        /// Requires X-Client header info in order to control who can send the request.
        /// Configurable through config file.
        /// </summary>
        /// <param name="customer">Customer create model</param>
        public async Task<UniversalCustomerModel> CreateUniversalCustomerAsync(UniversalCustomerModel customer, CancellationToken cancellationToken = new CancellationToken())
        {
            ThrowIfNull(customer, "UniversalCustomer");

            var uri = UriHelper.BuildUri("customers/universal");
            var request = ServiceRequest.Post(uri).WithBodyAsJson(customer).Build();

            // Passing true ignores a 404 on create. Following the ignoreNotFound behaviour of the
            // other calls, that case returns null instead of throwing.
            return await _wrapper.AsJson<UniversalCustomerModel>(request, true, token: cancellationToken).ConfigureAwait(false);
        }

        [Obsolete("Replaced by GetUniversalCustomersByOrgIdsAsync")]
        public async Task<UniversalCustomerModel> GetUniversalCustomerByOrgIdAsync(string orgId, bool ignoreNotFound = false, CancellationToken cancellationToken = default(CancellationToken))
        {
            ThrowIfNull(orgId, "orgId");

            var request = ServiceRequest
                .Get("customers/universal")
                .WithQuery("orgId", orgId)
                .Build();

            return await _wrapper.AsJson<UniversalCustomerModel>(request, ignoreNotFound, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets matching universal customers' data, with given a comma-separated, or single value list of orgIds.
        /// </summary>
        /// <param name="orgIds">Comma-separated or single-valued list of orgIds</param>
        /// <param name="nextToken">Pagination/Cursor token for previous universalCustomer list call</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <returns>The response of universal customer list</returns>
        public async Task<PagedResult<UniversalCustomerModel>> GetUniversalCustomersByOrgIdsAsync(string orgIds, string nextToken = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            ThrowIfNullOrEmpty(orgIds, "orgIds");

            var builder = ServiceRequest.Get(UriHelper.BuildUri("customers/universal"))
            .WithQuery("orgIds", orgIds);
            // A null nextToken leaves the query parameter out entirely. An empty string is still
            // sent as an empty token value.
            if (nextToken != null)
            {
                builder.WithQuery("nextToken", nextToken);
            }

            var request = builder.Build();

            return await _wrapper.AsJson<PagedResult<UniversalCustomerModel>>(request, token: cancellationToken).ConfigureAwait(false);
        }
        public async Task<UniversalCustomerModel[]> GetAllUniversalCustomersByOrgIdsAsync(string orgIds, CancellationToken cancellationToken = default(CancellationToken))
        {
            ThrowIfNullOrEmpty(orgIds, "orgIds");

            // Pages are fetched one after another, each call passing the cursor returned by the
            // previous page. The loop stops when the cursor comes back null, empty or whitespace.
            string nextToken = null;
            var universalCustomers = new List<UniversalCustomerModel>();
            do
            {
                var result = await GetUniversalCustomersByOrgIdsAsync(orgIds, nextToken, cancellationToken).ConfigureAwait(false);
                nextToken = result.NextToken;
                // Items from every page are appended in the order they are received. If a page
                // returns a null Items list, AddRange throws.
                universalCustomers.AddRange(result.Items);
            }
            while (!String.IsNullOrWhiteSpace(nextToken));

            return universalCustomers.ToArray();
        }

        /// <summary>
        /// Gets the total count of universal customers.
        /// </summary>
        /// <param name="cancellationToken">The cancellation indicator</param>
        /// <returns>total universal customer count</returns>
        public async Task<int> GetUniversalCustomersCountAsync(CancellationToken cancellationToken = default(CancellationToken))
        {

            var uri = UriHelper.BuildUri("customers/universal/total");
            var request = ServiceRequest.Get(uri).Build();

            return await _wrapper.AsValue<int>(request, token: cancellationToken).ConfigureAwait(false);
        }

        public async Task<UniversalCustomerModel> GetUniversalCustomer(string id, CancellationToken cancellationToken = default(CancellationToken))
        {
            ThrowIfNullOrEmpty(id, "id");

            var uri = UriHelper.BuildUri("customers/universal/" + id);
            var request = ServiceRequest.Get(uri).Build();

            return await ReturnJson<UniversalCustomerModel>(request, token: cancellationToken).ConfigureAwait(false);
        }

        public async Task<bool> DeleteUniversalCustomerAsync(string id, CancellationToken cancellationToken = default(CancellationToken))
        {
            ThrowIfNullOrEmpty(id, "id");

            var uri = UriHelper.BuildUri("customers/universal/" + id);
            var request = ServiceRequest.Delete(uri).Build();

            return await _wrapper.AsValue<bool>(request, token: cancellationToken).ConfigureAwait(false);
        }

        public Task<bool> DeleteLogoAsync()
        {
            return DeleteLogoAsync(CancellationToken.None);
        }

        public async Task<bool> DeleteLogoAsync(CancellationToken cancellationToken)
        {
            var request = ServiceRequest.Delete(BaseLogoUri).Build();
            return await ReturnAs<bool>(request, token: cancellationToken).ConfigureAwait(false);
        }

        public Task<bool> UploadLogoAsync()
        {
            return UploadLogoAsync(CancellationToken.None);
        }

        public async Task<bool> UploadLogoAsync(CancellationToken cancellationToken)
        {
            var request = ServiceRequest.Post(BaseLogoUri).Build();
            return await ReturnAs<bool>(request, token: cancellationToken).ConfigureAwait(false);
        }

        public Task<bool> UpdateLogoAsync(LogoUpdateModel model)
        {
            return UpdateLogoAsync(model, CancellationToken.None);
        }

        public async Task<bool> UpdateLogoAsync(LogoUpdateModel model, CancellationToken cancellationToken)
        {
            return (await UpdateLogoWithSessionAsync(model, cancellationToken).ConfigureAwait(false)).Response;
        }

        public async Task<ExtendedResponse<bool>> UpdateLogoWithSessionAsync(LogoUpdateModel model, CancellationToken cancellationToken, string sessionConsistencyToken = null)
        {
            ThrowIfNull(model, "model");

            var request = ServiceRequest.Put(BaseLogoUri)
                .WithBodyAsJson(model)
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            return await _wrapper.AsJsonWithToken<bool>(request, token: cancellationToken).ConfigureAwait(false);
        }

        public Task<string> GetLogoAsync(string id)
        {
            return GetLogoAsync(id, CancellationToken.None);
        }

        public async Task<string> GetLogoAsync(string id, CancellationToken cancellationToken)
        {
            var uri = UriHelper.BuildUri("logo/" + id);
            var request = ServiceRequest.Get(uri).Build();

            return await _wrapper.AsValue<string>(request, token: cancellationToken).ConfigureAwait(false);
        }


        /// <summary>
        /// Creates a delete request.
        /// </summary>
        /// <param name="deleteRequest">The delete request.</param>
        /// <param name="cancellationToken">The cancellation indicator</param>
        public async Task<DeleteRequestModel> CreateDeleteRequestAsync(DeleteRequestCreateModel deleteRequest, CancellationToken cancellationToken = default(CancellationToken))
        {
            ThrowIfNull(deleteRequest, "deleteRequest");

            try
            {
                var uri = UriHelper.BuildUri(CustomerDeleteRequestsUri);
                var request = ServiceRequest.Post(uri).WithBodyAsJson(deleteRequest).Build();
                // The raw response is disposed once this block exits. GetDeleteRequestResponse
                // must therefore finish reading the content before the return completes.
                using var response = await ReturnRaw(request, cancellationToken).ConfigureAwait(false);
                return await GetDeleteRequestResponse<DeleteRequestModel>(response).ConfigureAwait(false);
            }
            catch (CustomerException ex)
            {
                // Every delete-request call maps a CustomerException to a
                // DeleteRequestClientException whose code is "ServiceUnavailable", whatever status
                // the underlying failure had. Callers of these methods therefore only need to
                // catch DeleteRequestClientException for both transport failures and
                // service-reported errors.
                throw new DeleteRequestClientException(HttpStatusCode.ServiceUnavailable.ToString(), ex.Message, null);
            }
        }

        /// <summary>
        /// Cancels an active delete request. 
        /// Meant for use by the Console.
        /// Ownership of token is established after token has been authenticated.
        /// </summary>
        public async Task<CanceledDeleteRequestModel> CancelDeleteRequestViaConsoleAsync(DeleteRequestCancelModel deleteRequest, CancellationToken cancellationToken = default(CancellationToken))
        {
            ThrowIfNull(deleteRequest, "deleteRequest");

            try
            {
                var uri = UriHelper.BuildUri(CustomerDeleteRequestsViaConsoleUri);
                var request = ServiceRequest.Put(uri).WithBodyAsJson(deleteRequest).Build();

                using var response = await ReturnRaw(request, cancellationToken).ConfigureAwait(false);
                return await GetDeleteRequestResponse<CanceledDeleteRequestModel>(response).ConfigureAwait(false);
            }
            catch (CustomerException ex)
            {
                throw new DeleteRequestClientException(HttpStatusCode.ServiceUnavailable.ToString(), ex.Message, null);
            }
        }

        /// <summary>
        /// Cancels an active delete request. 
        /// Meant for use by Signup Dashboard.
        /// Verification of OrgId and request Id is included in request DTO.
        /// </summary>
        public async Task<CanceledDeleteRequestModel> CancelDeleteRequestViaDashboardAsync(DeleteRequestCancelModel deleteRequest, CancellationToken cancellationToken = default(CancellationToken))
        {
            ThrowIfNull(deleteRequest, "deleteRequest");

            try
            {
                var request = ServiceRequest.Put(CustomerDeleteRequestsViaDashboardUri).WithBodyAsJson(deleteRequest).Build();
                // This is the only delete-request call that goes through the wrapper's raw path
                // with ignoreNotFound set to false. The other delete-request calls use ReturnRaw
                // instead.
                using var response = await _wrapper.AsRaw(request, false, cancellationToken).ConfigureAwait(false);
                return await GetDeleteRequestResponse<CanceledDeleteRequestModel>(response).ConfigureAwait(false);
            }
            catch (CustomerException ex)
            {
                throw new DeleteRequestClientException(HttpStatusCode.ServiceUnavailable.ToString(), ex.Message, null);
            }
        }

        /// <summary>
        /// Gets all delete requests.
        /// </summary>
        /// <returns>All delete requests</returns>
        public async Task<DeleteRequestsModel> GetDeleteRequestsAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var uri = UriHelper.BuildUri(CustomerDeleteRequestsUri);
                var request = ServiceRequest.Get(uri).Build();
                using var response = await ReturnRaw(request, cancellationToken).ConfigureAwait(false);
                return await GetDeleteRequestResponse<DeleteRequestsModel>(response).ConfigureAwait(false);
            }
            catch (CustomerException ex)
            {
                throw new DeleteRequestClientException(HttpStatusCode.ServiceUnavailable.ToString(), ex.Message, null);
            }
        }

        /// <summary>
        /// Gets a delete request.
        /// </summary>
        /// <returns>The delete request</returns>
        public async Task<DeleteRequestModel> GetDeleteRequestAsync(string requestId, CancellationToken cancellationToken = default(CancellationToken))
        {
            ThrowIfNullOrEmpty(requestId, "requestId");

            try
            {
                var uri = UriHelper.BuildUri("deleteRequests/" + requestId);
                var request = ServiceRequest.Get(uri).Build();
                using var response = await ReturnRaw(request, cancellationToken).ConfigureAwait(false);
                return await GetDeleteRequestResponse<DeleteRequestModel>(response).ConfigureAwait(false);
            }
            catch (CustomerException ex)
            {
                throw new DeleteRequestClientException(HttpStatusCode.ServiceUnavailable.ToString(), ex.Message, null);
            }
        }

        /// <summary>
        /// Approves new active delete request
        /// </summary>
        /// <returns>True if approved</returns>
        public async Task<bool> ApproveDeleteRequestAsync(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var uri = UriHelper.BuildUri(CustomerDeleteRequestsApproveUri);
                var request = ServiceRequest.Put(uri).Build();

                using var response = await ReturnRaw(request, cancellationToken).ConfigureAwait(false);
                return await GetDeleteRequestResponse<bool>(response).ConfigureAwait(false);
            }
            catch (CustomerException ex)
            {
                throw new DeleteRequestClientException(HttpStatusCode.ServiceUnavailable.ToString(), ex.Message, null);
            }
        }

        /// <summary>
        /// Deletes a delete request.
        /// </summary>
        /// <returns>True if deleted</returns>
        public async Task<bool> DeleteDeleteRequestAsync(string deleteRequestId, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                var uri = UriHelper.BuildUri("deleteRequests/" + deleteRequestId);
                var request = ServiceRequest.Delete(uri).Build();

                using var response = await ReturnRaw(request, cancellationToken).ConfigureAwait(false);
                return await GetDeleteRequestResponse<bool>(response).ConfigureAwait(false);
            }
            catch (CustomerException ex)
            {
                throw new DeleteRequestClientException(HttpStatusCode.ServiceUnavailable.ToString(), ex.Message, null);
            }
        }

        /// <summary>
        /// Delete request eligibility check.
        /// </summary>
        /// <param name="customerId">Customer Id</param>
        /// <returns>True if eligible to create delete request</returns>
        public async Task<DeleteRequestEligibilityModel> IsEligibleAsync(string customerId, CancellationToken cancellationToken = default(CancellationToken))
        {
            ThrowIfNullOrEmpty(customerId, "customerId");

            try
            {
                var uri = UriHelper.BuildUri(string.Format(CustomerDeleteRequestsIsEligibleUri, customerId));
                var request = ServiceRequest.Get(uri).Build();

                using var response = await ReturnRaw(request, cancellationToken).ConfigureAwait(false);
                return await GetDeleteRequestResponse<DeleteRequestEligibilityModel>(response).ConfigureAwait(false);
            }
            catch (CustomerException ex)
            {
                throw new DeleteRequestClientException(HttpStatusCode.ServiceUnavailable.ToString(), ex.Message, null);
            }
        }


        /// <summary>
        /// Reads the body as a string before checking the status, so both the error branch and the
        /// success branch deserialize from the same text.
        /// </summary>
        private async Task<TResponse> GetDeleteRequestResponse<TResponse>(HttpResponseMessage httpResponse)
        {
            var response = await httpResponse.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!httpResponse.IsSuccessStatusCode)
            {
                // On a non-success status, the body is treated as an error model. A body that
                // deserializes to null, such as the JSON literal null, makes both fields fall back
                // to "Unknown". A body that is not valid JSON makes JsonSerializer throw its own
                // exception instead.
                var responseObj = JsonSerializer.Deserialize<DeleteRequestErrorModel>(response, ServiceRequest.JsonOptions);
                throw new DeleteRequestClientException(responseObj?.ErrorCode ?? UnknownMessage, responseObj?.ErrorMessage ?? UnknownMessage, null);
            }

            return JsonSerializer.Deserialize<TResponse>(response, ServiceRequest.JsonOptions);
        }

        #region Org Id Change APIs (v3 API)

        /// <summary>
        /// Creates an org id change request
        /// </summary>
        public async Task<OrgIdChangeRequest> CreateOrgIdChangeRequestAsync(OrgIdChangeCreateRequest orgIdChangeRequest, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Passing the explicit null selects the overload that takes a session token. That
            // overload returns the extended response, whose Response is returned here.
            return (await CreateOrgIdChangeRequestAsync(orgIdChangeRequest, cancellationToken, null)
                .ConfigureAwait(false)).Response;
        }

        /// <summary>
        /// Creates an org id change request
        /// </summary>
        public async Task<ExtendedResponse<OrgIdChangeRequest>> CreateOrgIdChangeRequestAsync(OrgIdChangeCreateRequest orgIdChangeRequest, CancellationToken cancellationToken, string sessionConsistencyToken)
        {
            ThrowIfNull(orgIdChangeRequest, "orgIdChangeRequest");

            var uri = UriHelper.BuildUri(OrgIdChangeRequestsBaseUri);
            var request = ServiceRequest.Post(uri)
                .WithBodyAsJson(orgIdChangeRequest)
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            return await _wrapper.AsJsonWithToken<OrgIdChangeRequest>(request, token: cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Gets an org id change request with a specified requestId
        /// </summary>
        public async Task<OrgIdChangeRequest> GetOrgIdChangeRequestByIdAsync(string requestId,
            CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            ThrowIfNull(requestId, "requestId");

            var uri = UriHelper.BuildUri(OrgIdChangeRequestsBaseUri + "/" + requestId);

            var request = ServiceRequest.Get(uri)
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            return await ReturnJson<OrgIdChangeRequest>(request, token: cancellationToken)
                .ConfigureAwait(false);
        }


        /// <summary>
        /// Gets all org id change requests
        /// </summary>
        public async Task<OrgIdChangeRequestsList> GetCustomerOrgIdChangeRequestsAsync(
            CustomerRequestStatus? requestStatus = null, CancellationToken cancellationToken = default(CancellationToken), string sessionConsistencyToken = null)
        {
            var uri = UriHelper.BuildUri(OrgIdChangeRequestsBaseUri);
            var request = ServiceRequest.Get(uri)
                .WithConsistencyToken(sessionConsistencyToken)
                .WithQueryIfNotNullOrEmpty("requestStatus", requestStatus.ToString())
                .Build();

            return await ReturnJson<OrgIdChangeRequestsList>(request, token: cancellationToken)
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes/Rejects an org id change request with a specified request Id
        /// </summary>
        public async Task<bool> DeleteOrgIdChangeRequestByIdAsync(string requestId,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            return (await DeleteOrgIdChangeRequestByIdAsync(requestId, cancellationToken, null)
                .ConfigureAwait(false)).Response;
        }

        /// <summary>
        /// Deletes an org id change request with a specified request Id
        /// </summary>
        public async Task<ExtendedResponse<bool>> DeleteOrgIdChangeRequestByIdAsync(string requestId,
            CancellationToken cancellationToken, string sessionConsistencyToken)
        {
            ThrowIfNull(requestId, "requestId");

            var uri = UriHelper.BuildUri(OrgIdChangeRequestsBaseUri + "/" + requestId);

            var request = ServiceRequest.Delete(uri)
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            return await _wrapper.AsJsonWithToken<bool>(request, token: cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Processes an org id change request.
        /// </summary>
        public async Task<bool> ProcessOrgIdChangeRequestAsync(string requestId, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The cast to string selects the three-argument overload that takes a session token,
            // rather than this method calling itself.
            return (await ProcessOrgIdChangeRequestAsync(requestId, cancellationToken, (string)null)
                .ConfigureAwait(false)).Response;
        }

        /// <summary>
        /// Process an org id change request.
        /// </summary>
        public async Task<ExtendedResponse<bool>> ProcessOrgIdChangeRequestAsync(string requestId,
            CancellationToken cancellationToken, string sessionConsistencyToken)
        {
            ThrowIfNull(requestId, "requestId");

            var uri = UriHelper.BuildUri(OrgIdChangeRequestsBaseUri + "/" + requestId);

            var request = ServiceRequest.Put(uri)
                .WithConsistencyToken(sessionConsistencyToken)
                .Build();

            return await _wrapper.AsJsonWithToken<bool>(request, token: cancellationToken)
                .ConfigureAwait(false);
        }
        #endregion

        /// <summary>
        /// Splits the source into consecutive slices of at most size items. The last slice holds
        /// the remainder. The source is copied to a list once, so it is enumerated a single time.
        /// </summary>
        private static IEnumerable<IEnumerable<T>> Partition<T>(IEnumerable<T> source, int size)
        {
            var skip = 0;
            var list = source.ToList();
            while (skip < list.Count)
            {
                // Skip and Take are deferred, so each slice is only read when the caller
                // enumerates it. Because it reads from the copied list, later changes to the
                // caller's source do not affect it.
                yield return list.Skip(skip).Take(size);
                skip += size;
            }
        }

        private static string ItemUri(string baseUri, string id)
        {
            return baseUri + "/" + id;
        }
    }
}
