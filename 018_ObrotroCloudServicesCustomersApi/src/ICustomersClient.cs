/*
 * Declares the asynchronous client contract for customer records, universal customers, logos,
 * compliance refresh, delete requests and org-id change requests. Every member returns a Task.
 * Many write calls come in pairs: a plain form returns the result type, and a WithSession form
 * returns the same type wrapped in ExtendedResponse<T> and takes an optional
 * sessionConsistencyToken. Several reads take that token directly instead. Because the interface
 * extends IDisposable, whoever owns an implementation must dispose it.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Customers.ApiClient.Models;
using Obrotro.CloudServices.Customers.ApiClient.Models.Customers;
using CustomerInformationModel = Obrotro.CloudServices.Core.ApiClient.Models.Customers.CustomerInformationModel;
using OnboardingModel = Obrotro.CloudServices.Core.ApiClient.GetOnboardingModel;
using Obrotro.CloudServices.Customers.ApiClient.Models.CustomerRequests;
using Obrotro.CloudServices.Customers.ApiClient.Models.DeleteRequests;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;

namespace Obrotro.CloudServices.Customers.ApiClient
{
    /// <summary>
    /// Extending IDisposable lets a using block own any implementation and release it when the
    /// block ends.
    /// </summary>
    public interface ICustomersClient: IDisposable
    {
        /// <summary>
        /// ignoreNotFound defaults to false, so callers must opt in to it. sessionConsistencyToken
        /// is the last parameter and defaults to null, so older call sites compile unchanged
        /// without it.
        /// </summary>
        Task<GetCustomerModel> GetCustomerAsync(string id, bool ignoreNotFound = false, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        Task<GetCustomerModel> GetCustomerByOrgIdAsync(string orgId, bool ignoreNotFound = false, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        /// <summary>
        /// The two overloads differ only in taking one string or a string array of ids. Passing
        /// null for ids matches both overloads, so callers must cast it to pick one.
        /// </summary>
        Task<GetCustomersModel> LookUpCustomersAsync(string ids, string serviceProfile = null, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        Task<GetCustomersModel> LookUpCustomersAsync(string[] ids, string serviceProfile = null, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        /// <summary>
        /// filter defaults to null, so GetCustomersAsync() is a valid call with no criteria
        /// supplied.
        /// </summary>
        Task<GetCustomersModel> GetCustomersAsync(CustomerFilter filter = null, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        Task<GetCustomersModel> GetCurrentCustomersAsync(CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        /// <summary>
        /// The plain form returns a bare bool, and the session form on the next line returns
        /// ExtendedResponse&lt;bool&gt;. options is optional in both.
        /// </summary>
        Task<bool> DeleteCustomerAsync(string id, CustomerDeleteOptions options = null, CancellationToken cancellationToken = default);
        Task<ExtendedResponse<bool>> DeleteCustomerWithSessionAsync(string id, CustomerDeleteOptions options = null, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        Task OnboardCustomersAsync(CancellationToken cancellationToken = default);
        Task<CustomerRetryResultModel> RetryCustomerOnboardingAsync(string customerId, CancellationToken cancellationToken = default);
        Task<ExtendedResponse<CustomerRetryResultModel>> RetryCustomerOnboardingWithSessionAsync(string customerId, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        Task<CustomerRetryResultModel> RetryDeleteAsync(string continuationToken, CancellationToken cancellationToken = default);
        Task<ExtendedResponse<CustomerRetryResultModel>> RetryDeleteWithSessionAsync(string continuationToken, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        Task<bool> RetryCustomerDeleteAsync(string customerId, CancellationToken cancellationToken = default);
        Task<ExtendedResponse<bool>> RetryCustomerDeleteWithSessionAsync(string customerId, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        Task<CustomerCreateResult> CreateCustomerFromOnboardingAsync(OnboardingModel onboarding, CancellationToken cancellationToken = default);
        Task<ExtendedResponse<CustomerCreateResult>> CreateCustomerFromOnboardingWithSessionAsync(OnboardingModel onboarding, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        /// <summary>
        /// embargoed is a nullable bool that defaults to null, so callers can leave it unset
        /// instead of choosing true or false.
        /// </summary>
        Task<CustomerCreateResult> CreateCustomerAsync(CustomerCreateModel customer, bool? embargoed = null, CancellationToken cancellationToken = default);
        Task<ExtendedResponse<CustomerCreateResult>> CreateCustomerWithSessionAsync(CustomerCreateModel customer, bool? embargoed = null, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        Task<CustomerInformationModel> GetCustomerInformationByIdAsync(string id, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        /// <summary>
        /// UpdateB2Status and UpdateCustomerB2Status take the same arguments. The first returns the
        /// status model, and the second returns the whole GetCustomerModel.
        /// </summary>
        Task<CustomerB2LicensingStatusModel> UpdateB2Status(string id, CustomerB2LicensingStatusModel b2Status, CancellationToken cancellationToken = default);
        Task<ExtendedResponse<CustomerB2LicensingStatusModel>> UpdateB2StatusWithSession(string id, CustomerB2LicensingStatusModel b2Status, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        Task<GetCustomerModel> UpdateCustomerB2Status(string id, CustomerB2LicensingStatusModel b2Status, CancellationToken cancellationToken = default);
        Task<ExtendedResponse<GetCustomerModel>> UpdateCustomerB2StatusWithSession(string id, CustomerB2LicensingStatusModel b2Status, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);

        Task<GetCustomerModel> UpdateCustomerDetailsAsync(string id, CustomerDetailsUpdateModel update, CancellationToken cancellationToken = default);
        Task<ExtendedResponse<GetCustomerModel>> UpdateCustomerDetailsWithSessionAsync(string id, CustomerDetailsUpdateModel update, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        Task<GetCustomerModel> UpdateCustomerAsync(string customerId, CustomerUpdateModel customerUpdateModel, CancellationToken cancellationToken = default);
        Task<ExtendedResponse<GetCustomerModel>> UpdateCustomerWithSessionAsync(string customerId, CustomerUpdateModel customerUpdateModel, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        /// <summary>
        /// This call has no WithSession twin, but it still accepts a sessionConsistencyToken like
        /// the reads above.
        /// </summary>
        Task<CustomPropertyResultModel> GetCustomerCustomPropertyValue(string property, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);

        Task<bool> UpdateCustomerLogoUrl(LogoUpdateModel model, CancellationToken cancellationToken = default);
        Task<ExtendedResponse<bool>> UpdateCustomerLogoUrlWithSession(LogoUpdateModel model, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        /// <summary>
        /// The map pairs string keys with ServiceOnboardingState values. That enum includes
        /// Undefined at int.MaxValue alongside the ordinary states 0 to 5.
        /// </summary>
        Task<GetCustomerModel> UpdateCustomerServiceStates(string id, IDictionary<string, ServiceOnboardingState> map, CancellationToken cancellationToken = default);
        Task<ExtendedResponse<GetCustomerModel>> UpdateCustomerServiceStatesWithSession(string id, IDictionary<string, ServiceOnboardingState> map, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        Task DeleteCustomerServiceData(DeleteCustomerServiceDataRequest request, CancellationToken cancellationToken = default);
        Task<UniversalCustomerModel> CreateUniversalCustomerAsync(UniversalCustomerModel customer, CancellationToken cancellationToken = default);
        /// <summary>
        /// Any call to this member raises a compiler warning whose message names
        /// GetUniversalCustomersByOrgIdsAsync as the replacement.
        /// </summary>
        [Obsolete("Replaced by GetUniversalCustomersByOrgIdsAsync")]
        Task<UniversalCustomerModel> GetUniversalCustomerByOrgIdAsync(string orgId, bool ignoreNotFound = false, CancellationToken cancellationToken = default);
        /// <summary>
        /// The paged form takes a nextToken, null by default, and returns a PagedResult.
        /// GetAllUniversalCustomersByOrgIdsAsync on the next line takes no token and returns a
        /// plain array.
        /// </summary>
        Task<PagedResult<UniversalCustomerModel>> GetUniversalCustomersByOrgIdsAsync(string orgIds, string nextToken = null, CancellationToken cancellationToken = default);
        Task<UniversalCustomerModel[]> GetAllUniversalCustomersByOrgIdsAsync(string orgIds, CancellationToken cancellationToken = default);
        Task<int> GetUniversalCustomersCountAsync(CancellationToken cancellationToken = default);
        Task<UniversalCustomerModel> GetUniversalCustomer(string id, CancellationToken cancellationToken = default);
        Task<bool> DeleteUniversalCustomerAsync(string id, CancellationToken cancellationToken = default);
        Task<CustomerRefreshResult> RefreshCompliance(CancellationToken cancellationToken = default);
        Task RefreshComplianceById(string id, CancellationToken cancellationToken = default);
        Task<bool> ResetCompliance(CancellationToken cancellationToken = default);
        /// <summary>
        /// These logo members are explicit overload pairs with no default token. DeleteLogoAsync()
        /// binds to the parameterless overload, and DeleteLogoAsync(token) binds to the other.
        /// </summary>
        Task<bool> DeleteLogoAsync();
        Task<bool> DeleteLogoAsync(CancellationToken cancellationToken);
        Task<bool> UploadLogoAsync();
        Task<bool> UploadLogoAsync(CancellationToken cancellationToken);
        Task<bool> UpdateLogoAsync(LogoUpdateModel model);
        Task<bool> UpdateLogoAsync(LogoUpdateModel model, CancellationToken cancellationToken);
        Task<string> GetLogoAsync(string id);
        Task<string> GetLogoAsync(string id, CancellationToken cancellationToken);
        Task<DeleteRequestModel> CreateDeleteRequestAsync(DeleteRequestCreateModel deleteRequest, CancellationToken cancellationToken = default);
        Task<CanceledDeleteRequestModel> CancelDeleteRequestViaConsoleAsync(DeleteRequestCancelModel deleteRequest, CancellationToken cancellationToken = default);
        Task<CanceledDeleteRequestModel> CancelDeleteRequestViaDashboardAsync(DeleteRequestCancelModel deleteRequest, CancellationToken cancellationToken = default);
        Task<bool> ApproveDeleteRequestAsync(CancellationToken cancellationToken = default);
        /// <summary>
        /// cancellationToken has no default here or on the next line, so callers must pass one, for
        /// example CancellationToken.None.
        /// </summary>
        Task<DeleteRequestsModel> GetDeleteRequestsAsync(CancellationToken cancellationToken);
        Task<DeleteRequestModel> GetDeleteRequestAsync(string requestId, CancellationToken cancellationToken);
        Task<bool> DeleteDeleteRequestAsync(string deleteRequestId, CancellationToken cancellationToken = default);
        Task<DeleteRequestEligibilityModel> IsEligibleAsync(string customerId, CancellationToken cancellationToken = default);
        /// <summary>
        /// Interface members are public by default, so the explicit public modifier on these five
        /// members changes nothing.
        /// </summary>
        public Task<OrgIdChangeRequest> CreateOrgIdChangeRequestAsync(OrgIdChangeCreateRequest orgIdChangeRequest, CancellationToken cancellationToken = default);
        public Task<OrgIdChangeRequest> GetOrgIdChangeRequestByIdAsync(string requestId, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        /// <summary>
        /// requestStatus is a nullable CustomerRequestStatus that defaults to null, so callers can
        /// omit the status filter.
        /// </summary>
        public Task<OrgIdChangeRequestsList> GetCustomerOrgIdChangeRequestsAsync(CustomerRequestStatus? requestStatus = null, CancellationToken cancellationToken = default, string sessionConsistencyToken = null);
        public Task<bool> DeleteOrgIdChangeRequestByIdAsync(string requestId, CancellationToken cancellationToken = default);
        public Task<bool> ProcessOrgIdChangeRequestAsync(string requestId, CancellationToken cancellationToken = default);
        /// <summary>
        /// PingAsync accepts no cancellation token.
        /// </summary>
        Task<bool> PingAsync();
    }
}
