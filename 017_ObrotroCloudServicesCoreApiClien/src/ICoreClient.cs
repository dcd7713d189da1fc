/*
 * Declares the asynchronous contract callers use to reach the core cloud-services API. It covers
 * service profiles, programs, onboarding, package templates, batch and trial packages,
 * entitlements, service states, customers and their administrators, products, resource providers,
 * trial surveys, orders, logos, email templates and compliance. Most operations come as a pair:
 * one overload without a CancellationToken and one with it. A few exist only in the token form.
 * Members named WithSession wrap their result in ExtendedResponse<T>, and several reads and writes
 * take an optional sessionConsistencyToken, which is reachable only through their token overloads.
 */
using Obrotro.CloudServices.Core.ApiClient.Models;
using Obrotro.CloudServices.Core.ApiClient.Models.Administrators;
using Obrotro.CloudServices.Core.ApiClient.Models.BatchPackages;
using Obrotro.CloudServices.Core.ApiClient.Models.Customers;
using Obrotro.CloudServices.Core.ApiClient.Models.EmailTemplate;
using Obrotro.CloudServices.Core.ApiClient.Models.Entitlements;
using Obrotro.CloudServices.Core.ApiClient.Models.Logo;
using Obrotro.CloudServices.Core.ApiClient.Models.Orders;
using Obrotro.CloudServices.Core.ApiClient.Models.Programs;
using Obrotro.CloudServices.Core.ApiClient.Models.ResourceProviders;
using Obrotro.CloudServices.Core.ApiClient.Models.ServiceProfiles;
using Obrotro.CloudServices.Core.ApiClient.Models.TrialPackages;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Newtonsoft.Json;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Core.ApiClient
{
    /// <summary>
    /// The interface extends IDisposable, so whoever creates or resolves a client owns its
    /// disposal, usually through a using block or a container scope.
    /// </summary>
    public interface ICoreClient : IDisposable
    {
        /// <summary>
        /// userEmail defaults to null. Interface defaults are compiled into each call site, so
        /// GetServiceProfileAsync("p") made through ICoreClient passes null whatever default an
        /// implementing class declares.
        /// </summary>
        Task<ServiceProfileResultModel> GetServiceProfileAsync(string name, string userEmail = null);

        /// <summary>
        /// The token precedes userEmail so that the optional argument stays last.
        /// GetServiceProfileAsync("p", token) binds here, while GetServiceProfileAsync("p",
        /// someEmail) binds to the overload above.
        /// </summary>
        Task<ServiceProfileResultModel> GetServiceProfileAsync(string name, CancellationToken cancellationToken, string userEmail = null);

        /// <summary>
        /// Both flags default to true, so GetProgramsAsync() is the same call as
        /// GetProgramsAsync(true, true).
        /// </summary>
        Task<ProgramsModel> GetProgramsAsync(bool memberships = true, bool maintenance = true);

        /// <summary>
        /// Both flags are required here, so GetProgramsAsync(token) does not compile. A caller who
        /// wants cancellation must spell out both flag values.
        /// </summary>
        Task<ProgramsModel> GetProgramsAsync(bool memberships, bool maintenance, CancellationToken cancellationToken);

        Task<GetOnboardingModel> CreateOnboardingByOrgIdAsync(OnboardingByOrgIdModel onboarding);

        Task<GetOnboardingModel> CreateOnboardingByOrgIdAsync(OnboardingByOrgIdModel onboarding, CancellationToken cancellationToken);

        /// <summary>
        /// This form takes no finish flag. The value assumed for it is not fixed by this contract,
        /// so use the next overload when finish matters.
        /// </summary>
        Task<GetOnboardingModel> CreateOnboardingAsync(CreateOnboardingModel onboarding);

        Task<GetOnboardingModel> CreateOnboardingAsync(CreateOnboardingModel onboarding, bool finish);

        Task<GetOnboardingModel> CreateOnboardingAsync(CreateOnboardingModel onboarding, bool finish, CancellationToken cancellationToken);

        /// <summary>
        /// Returns the same GetOnboardingModel as CreateOnboardingAsync, but wrapped in
        /// ExtendedResponse&lt;T&gt;, so callers read the model through the wrapper.
        /// </summary>
        Task<ExtendedResponse<GetOnboardingModel>> CreateOnboardingWithSessionAsync(CreateOnboardingModel onboarding, bool finish);

        Task<ExtendedResponse<GetOnboardingModel>> CreateOnboardingWithSessionAsync(CreateOnboardingModel onboarding, bool finish, CancellationToken cancellationToken);

        Task<AdministratorPrincipalCustomers> GetPrincipalCustomersAsync(string sub, CancellationToken cancellationToken);

        Task<AdministratorPrincipalCustomers> GetPrincipalCustomersAsync(string sub);

        Task<GetOnboardingModel> GetOnboardingAsync(string id);

        Task<GetOnboardingModel> GetOnboardingAsync(string id, CancellationToken cancellationToken);

        Task<OnboardingConfigModel> GetOnboardingConfigAsync();

        Task<OnboardingConfigModel> GetOnboardingConfigAsync(CancellationToken cancellationToken);

        Task<GetOnboardingModel> UpdateOnboardingAsync(string id, UpdateOnboardingModel onboardingUpdate);

        Task<GetOnboardingModel> UpdateOnboardingAsync(string id, UpdateOnboardingModel onboardingUpdate, bool finish);

        Task<GetOnboardingModel> UpdateOnboardingAsync(string id, UpdateOnboardingModel onboardingUpdate, bool finish, CancellationToken cancellationToken);

        Task<GetOnboardingModel> ResendEmailAsync(string id);

        Task<GetOnboardingModel> ResendEmailAsync(string id, CancellationToken cancellationToken);

        /// <summary>
        /// ExpirePendingOnboarding exists only with a token and lacks the Async suffix, yet it
        /// returns a Task. A failure inside it reaches the caller only when that Task is awaited or
        /// observed.
        /// </summary>
        Task ExpirePendingOnboarding(CancellationToken cancellationToken);

        Task<TrialPackageResultModel> CreatePackageTemplateAsync(TrialPackageCreateModel package);

        Task<TrialPackageResultModel> CreatePackageTemplateAsync(TrialPackageCreateModel package, CancellationToken cancellationToken);

        Task<TrialPackagesResultModel> GetAllPackageTemplatesAsync();

        Task<TrialPackagesResultModel> GetAllPackageTemplatesAsync(CancellationToken cancellationToken);

        Task<TrialPackageResultModel> GetPackageTemplateAsync(string packageSku);

        Task<TrialPackageResultModel> GetPackageTemplateAsync(string packageSku, CancellationToken cancellationToken);

        Task<TrialPackageResultModel> UpdatePackageTemplateAsync(string packageSku, TrialPackageUpdateModel update);

        Task<TrialPackageResultModel> UpdatePackageTemplateAsync(string packageSku, TrialPackageUpdateModel update, CancellationToken cancellationToken);

        /// <summary>
        /// Returns a bool, whereas DeleteTrialPackageAsync returns a bare Task. Only this delete
        /// gives the caller a value to branch on.
        /// </summary>
        Task<bool> DeletePackageTemplateAsync(string packageSku);

        Task<bool> DeletePackageTemplateAsync(string packageSku, CancellationToken cancellationToken);

        Task<PackageResultModel> CreatePackageAsync(PackageCreateModel package);

        Task<PackageResultModel> CreatePackageAsync(PackageCreateModel package, CancellationToken cancellationToken);

        Task<PackageResultModel> GetPackageAsync(string id);

        Task<PackageResultModel> GetPackageAsync(string id, CancellationToken cancellationToken);

        Task<PackagesResultModel> GetAllPackagesAsync();

        Task<PackagesResultModel> GetAllPackagesAsync(CancellationToken cancellationToken);

        Task<BatchPackageCollection> SearchPackagesAsync(EntitlementFilter filter);

        Task<BatchPackageCollection> SearchPackagesAsync(EntitlementFilter filter, CancellationToken cancellationToken);

        Task<BatchPackageModel> FindPackageByIdAsync(string id);

        Task<BatchPackageModel> FindPackageByIdAsync(string id, CancellationToken cancellationToken);

        Task<EntitlementResultModel> CreateEntitlementAsync(EntitlementCreateModel entitlement);

        Task<EntitlementResultModel> CreateEntitlementAsync(EntitlementCreateModel entitlement, CancellationToken cancellationToken);

        Task<EntitlementResultModel> CreateAdminTrialEntitlementAsync(TrialEntitlementCreateModel entitlement);

        Task<EntitlementResultModel> CreateAdminTrialEntitlementAsync(TrialEntitlementCreateModel entitlement, CancellationToken cancellationToken);

        Task<EntitlementResultModel> GetEntitlementAsync(string id);

        Task<EntitlementResultModel> GetEntitlementAsync(string id, CancellationToken cancellationToken);

        /// <summary>
        /// This filtered overload has no token form. The nearest member taking both a filter and a
        /// token is GetEntitlementsBatchAsync, which returns BatchEntitlementCollection instead of
        /// EntitlementsResultModel.
        /// </summary>
        Task<EntitlementsResultModel> GetAllEntitlementsAsync(EntitlementFilter filter);

        /// <summary>
        /// GetAllEntitlementsAsync(null) binds to the filter overload above, because
        /// CancellationToken is a struct and cannot take null.
        /// </summary>
        Task<EntitlementsResultModel> GetAllEntitlementsAsync();

        Task<EntitlementsResultModel> GetAllEntitlementsAsync(CancellationToken cancellationToken);

        Task<EntitlementsResultModel> GetAllEntitlementsWithEventsAsync(string serviceName);

        Task<EntitlementsResultModel> GetAllEntitlementsWithEventsAsync(string serviceName, CancellationToken cancellationToken);

        Task<BatchEntitlementCollection> GetEntitlementsBatchAsync(EntitlementFilter filter);

        Task<BatchEntitlementCollection> GetEntitlementsBatchAsync(EntitlementFilter filter, CancellationToken cancellationToken);

        Task<BatchEntitlementCollection> GetTrialPackageEntitlementsBatchAsync(EntitlementFilter filter);

        Task<BatchEntitlementCollection> GetTrialPackageEntitlementsBatchAsync(EntitlementFilter filter, CancellationToken cancellationToken);

        Task<BatchEntitlementCollection> GetTrialPackageEntitlementsAsync(string id);

        Task<BatchEntitlementCollection> GetTrialPackageEntitlementsAsync(string id, CancellationToken cancellationToken);

        Task<BatchEntitlementCollection> UpdateTrialPackageEntitlementAsync(string id, EntitlementUpdateTrialPackageModel model);

        Task<BatchEntitlementCollection> UpdateTrialPackageEntitlementAsync(string id, EntitlementUpdateTrialPackageModel model, CancellationToken cancellationToken);

        Task<TrialPackageResultModel> CreateTrialPackageAsync(TrialPackageCreateModel model);

        Task<TrialPackageResultModel> CreateTrialPackageAsync(TrialPackageCreateModel model, CancellationToken cancellationToken);

        Task<TrialPackagesResultModel> GetTrialPackagesAsync();

        Task<TrialPackagesResultModel> GetTrialPackagesAsync(CancellationToken cancellationToken);

        Task<TrialPackageResultModel> GetTrialPackageAsync(string packageSku);

        Task<TrialPackageResultModel> GetTrialPackageAsync(string packageSku, CancellationToken cancellationToken);

        Task<TrialPackageResultModel> UpdateTrialPackageAsync(string packageSku, TrialPackageUpdateModel model);

        Task<TrialPackageResultModel> UpdateTrialPackageAsync(string packageSku, TrialPackageUpdateModel model, CancellationToken cancellationToken);

        Task DeleteTrialPackageAsync(string packageSku);

        Task DeleteTrialPackageAsync(string packageSku, CancellationToken cancellationToken);

        Task<EntitlementResultModel> UpdateEntitlementAsync(string id, EntitlementUpdateModel model);

        Task<EntitlementResultModel> UpdateEntitlementAsync(string id, EntitlementUpdateModel model, CancellationToken cancellationToken);

        Task RefreshEntitlementsAsync();

        Task RefreshEntitlementsAsync(CancellationToken cancellationToken);

        Task ProcessStoredEntitlementsAsync(string service);

        Task ProcessStoredEntitlementsAsync(string service, CancellationToken cancellationToken);

        /// <summary>
        /// RefreshAllEntitlements lacks the Async suffix but still returns
        /// Task&lt;EntitlementRefreshResultModel&gt;, so it must be awaited like the rest.
        /// </summary>
        Task<EntitlementRefreshResultModel> RefreshAllEntitlements(EntitlementRefreshRequestModel model);

        Task<EntitlementRefreshResultModel> RefreshAllEntitlements(EntitlementRefreshRequestModel model, CancellationToken cancellationToken);

        Task<TrialNotificationsResults> GetTrialNotificationsAsync();

        Task<TrialNotificationsResults> GetTrialNotificationsAsync(CancellationToken cancellationToken);

        Task SendTrialNotificationsAsync();

        Task SendTrialNotificationsAsync(CancellationToken cancellationToken);

        /// <summary>
        /// SendExpirationNotificationsAsync, ExpireProductionEntitlementsAsync and
        /// CleanUpEntitlementEventsAsync have no token-free overload. Only the last lets the token
        /// be omitted, through a default value.
        /// </summary>
        Task SendExpirationNotificationsAsync(string id, CancellationToken cancellationToken);

        Task<EntitlementsResultModel> RetryEntitlementsAsync();

        Task<EntitlementsResultModel> RetryEntitlementsAsync(CancellationToken cancellationToken);

        Task ExpireEntitlementsAsync();

        Task ExpireEntitlementsAsync(CancellationToken cancellationToken);

        Task ExpireProductionEntitlementsAsync(CancellationToken cancellationToken);

        /// <summary>
        /// default(CancellationToken) equals CancellationToken.None, which can never be cancelled.
        /// CleanUpEntitlementEventsAsync() therefore gives the caller no way to stop it.
        /// </summary>
        Task CleanUpEntitlementEventsAsync(CancellationToken cancellationToken = default(CancellationToken));

        Task<ServiceStateResultModel> GetServiceStateAsync(string serviceName);

        Task<ServiceStateResultModel> GetServiceStateAsync(string serviceName, CancellationToken cancellationToken);

        Task<ServiceStatesResultModel> GetServiceStatesAsync();

        Task<ServiceStatesResultModel> GetServiceStatesAsync(CancellationToken cancellationToken);

        Task<CustomersServicesStateModel> GetCustomersServiceStatesAsync(string[] customers);

        Task<CustomersServicesStateModel> GetCustomersServiceStatesAsync(string[] customers, CancellationToken cancellationToken);

        /// <summary>
        /// The one-argument form supplies no onboarding value. The two- and three-argument forms
        /// add an onboarding string, and the last of them adds a token.
        /// </summary>
        Task<GetVanityUrlModel> GetVanityUrlAsync(string id);

        Task<GetVanityUrlModel> GetVanityUrlAsync(string id, string onboarding);

        Task<GetVanityUrlModel> GetVanityUrlAsync(string id, string onboarding, CancellationToken cancellationToken);

        /// <summary>
        /// ignoreNotFound defaults to false. GetCustomerAsync("c1", true) binds here, while
        /// GetCustomerAsync("c1", token, true) binds to the next overload.
        /// </summary>
        Task<GetCustomerModel> GetCustomerAsync(string id, bool ignoreNotFound = false);

        /// <summary>
        /// The session token is reachable only through this overload, and it comes after
        /// ignoreNotFound. Passing it therefore requires stating the flag, as in
        /// GetCustomerAsync("c1", token, false, sessionToken).
        /// </summary>
        Task<GetCustomerModel> GetCustomerAsync(string id, CancellationToken cancellationToken, bool ignoreNotFound = false, string sessionConsistencyToken = null);

        Task<GetCustomerModel> GetCustomerByOrgIdAsync(string orgId, bool ignoreNotFound = false);

        Task<GetCustomerModel> GetCustomerByOrgIdAsync(string orgId, CancellationToken cancellationToken, bool ignoreNotFound = false, string sessionConsistencyToken = null);

        /// <summary>
        /// Exists only with a token, unlike GetCustomerByOrgIdAsync, and it takes no
        /// sessionConsistencyToken.
        /// </summary>
        Task<UniversalCustomerModel> GetUniversalCustomerByOrgIdAsync(string orgId, CancellationToken cancellationToken, bool ignoreNotFound = false);

        /// <summary>
        /// Identifiers are passed as one array, and the sessionConsistencyToken is again available
        /// only on the token overload.
        /// </summary>
        Task<GetCustomersModel> LookUpCustomersAsync(string[] ids);

        Task<GetCustomersModel> LookUpCustomersAsync(string[] ids, CancellationToken cancellationToken, string sessionConsistencyToken = null);

        Task<GetCustomersModel> GetCustomersAsync();

        Task<GetCustomersModel> GetCustomersAsync(CancellationToken cancellationToken);

        /// <summary>
        /// GetCustomersAsync(null) binds to this filter overload rather than the token one, since a
        /// struct parameter cannot accept null.
        /// </summary>
        Task<GetCustomersModel> GetCustomersAsync(CustomerFilter filter);

        Task<GetCustomersModel> GetCustomersAsync(CustomerFilter filter, CancellationToken cancellationToken, string sessionConsistencyToken = null);

        Task<GetCustomersModel> GetCurrentCustomersAsync(RequestSettings requestSettings);

        Task<GetCustomersModel> GetCurrentCustomersAsync(RequestSettings requestSettings, CancellationToken cancellationToken, string sessionConsistencyToken = null);

        Task<GetCustomerModel> GetCustomerByOrderIdAsync(string orderId);

        Task<GetCustomerModel> GetCustomerByOrderIdAsync(string orderId, CancellationToken cancellationToken);

        /// <summary>
        /// UpdateCustomerAsync has two families told apart only by model type. CustomerUpdateModel
        /// returns CustomerModel, while UpdateCustomerModel returns GetCustomerModel.
        /// UpdateCustomerAsync("c1", null) is ambiguous and fails to compile, so a null model needs
        /// a cast.
        /// </summary>
        Task<CustomerModel> UpdateCustomerAsync(string customerId, CustomerUpdateModel customerUpdateModel);

        Task<CustomerModel> UpdateCustomerAsync(string customerId, CustomerUpdateModel customerUpdateModel, CancellationToken cancellationToken);

        /// <summary>
        /// This WithSession member wraps the CustomerModel result, not GetCustomerModel. It belongs
        /// to the CustomerUpdateModel family.
        /// </summary>
        Task<ExtendedResponse<CustomerModel>> UpdateCustomerWithSessionAsync(string customerId, CustomerUpdateModel customerUpdateModel, CancellationToken cancellationToken, string sessionConsistencyToken = null);

        Task<GetCustomerModel> UpdateCustomerAsync(string id, UpdateCustomerModel update);

        Task<GetCustomerModel> UpdateCustomerAsync(string id, UpdateCustomerModel update, CancellationToken cancellationToken);

        /// <summary>
        /// force defaults to false here, but it is required on the token overload.
        /// DeleteCustomerAsync("c1", token) fails to compile because neither overload accepts that
        /// pair.
        /// </summary>
        Task<bool> DeleteCustomerAsync(string id, bool force = false);

        Task<bool> DeleteCustomerAsync(string id, CancellationToken cancellationToken, bool force);

        Task<ExtendedResponse<bool>> DeleteCustomerWithSessionAsync(string id, CancellationToken cancellationToken, bool force, string sessionConsistencyToken = null);

        /// <summary>
        /// The parameterless form and its token twin take no customer. The per-customer variant has
        /// only a token form.
        /// </summary>
        Task<OnboardingRetryResultModel> RetryCustomerOnboardingAsync();

        Task<OnboardingRetryResultModel> RetryCustomerOnboardingAsync(CancellationToken cancellationToken);

        Task<ExtendedResponse<OnboardingRetryResultModel>> RetryCustomerOnboardingWithSessionAsync(CancellationToken cancellationToken, string sessionConsistencyToken = null);

        Task<OnboardingRetryResultModel> RetryCustomerOnboardingAsync(string customer, CancellationToken cancellationToken);

        Task<ExtendedResponse<OnboardingRetryResultModel>> RetryCustomerOnboardingWithSessionAsync(string customer, CancellationToken cancellationToken, string sessionConsistencyToken = null);

        Task<AdministratorCreateResult> CreateCustomerAdminAsync(AdministratorCreateModel admin);

        Task<AdministratorCreateResult> CreateCustomerAdminAsync(AdministratorCreateModel admin, CancellationToken cancellationToken);

        Task<AdministratorDeleteModel> DeleteCustomerAdminAsync(AdministratorDeleteModel admin);

        Task<AdministratorDeleteModel> DeleteCustomerAdminAsync(AdministratorDeleteModel admin, CancellationToken cancellationToken);

        Task<CustomerCreateResult> CreateCustomerAsync(CustomerCreateModel customer);

        Task<CustomerCreateResult> CreateCustomerAsync(CustomerCreateModel customer, CancellationToken cancellationToken);

        /// <summary>
        /// Unlike the other WithSession members, this one takes no sessionConsistencyToken. It only
        /// returns its result wrapped in ExtendedResponse&lt;T&gt;.
        /// </summary>
        Task<ExtendedResponse<CustomerCreateResult>> CreateCustomerWithSessionAsync(CustomerCreateModel customer, CancellationToken cancellationToken);

        Task<CustomerInformationModel> GetCustomerInformationByIdAsync(string id, CancellationToken cancellationToken, string sessionConsistencyToken = null);

        /// <summary>
        /// UpdateB2Status lacks the Async suffix and returns the same model type it is given.
        /// </summary>
        Task<CustomerB2LicensingStatusModel> UpdateB2Status(string id, CustomerB2LicensingStatusModel b2Status);

        Task<CustomerB2LicensingStatusModel> UpdateB2Status(string id, CustomerB2LicensingStatusModel b2Status, CancellationToken cancellationToken);

        Task<ExtendedResponse<CustomerB2LicensingStatusModel>> UpdateB2StatusWithSession(string id, CustomerB2LicensingStatusModel b2Status, CancellationToken cancellationToken, string sessionConsistencyToken = null);

        Task<GetCustomerModel> UpdateCustomerDetailsAsync(string id, CustomerDetailsUpdateModel update);

        Task<GetCustomerModel> UpdateCustomerDetailsAsync(string id, CustomerDetailsUpdateModel update, CancellationToken cancellationToken);

        Task<ExtendedResponse<GetCustomerModel>> UpdateCustomerDetailsWithSessionAsync(string id, CustomerDetailsUpdateModel update, CancellationToken cancellationToken, string sessionConsistencyToken = null);

        /// <summary>
        /// Exists only with a token and takes a property name but no customer identifier.
        /// </summary>
        Task<CustomPropertyResultModel> GetCustomerCustomPropertyValue(string property, CancellationToken cancellationToken, string sessionConsistencyToken = null);

        Task OnboardCustomersAsync();

        Task OnboardCustomersAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Customer-delete retries report through OnboardingRetryResultModel, the same type as
        /// onboarding retries, so code handling either result can share that type.
        /// </summary>
        Task<OnboardingRetryResultModel> RetryCustomerDeleteAsync();

        Task<OnboardingRetryResultModel> RetryCustomerDeleteAsync(CancellationToken cancellationToken);

        Task<OnboardingRetryResultModel> RetryCustomerDeleteAsync(string customer);

        Task<OnboardingRetryResultModel> RetryCustomerDeleteAsync(string customer, CancellationToken cancellationToken);

        /// <summary>
        /// serviceProfile defaults to null. On the token overload it follows the token, as in
        /// AddProductAsync(product, token, "profile").
        /// </summary>
        Task<ProductResultModel> AddProductAsync(ProductCreateModel product, string serviceProfile = null);

        Task<ProductResultModel> AddProductAsync(ProductCreateModel product, CancellationToken cancellationToken, string serviceProfile = null);

        Task<ProductsResultModel> GetProductsAsync();

        Task<ProductsResultModel> GetProductsAsync(CancellationToken cancellationToken);

        Task<ProductResultModel> GetProductAsync(string productSku, bool ignoreNotFound = false);

        Task<ProductResultModel> GetProductAsync(string productSku, CancellationToken cancellationToken, bool ignoreNotFound = false);

        Task<ProductResultModel> UpdateProductAsync(string productSku, ProductUpdateModel productUpdate);

        Task<ProductResultModel> UpdateProductAsync(string productSku, ProductUpdateModel productUpdate, CancellationToken cancellationToken);

        /// <summary>
        /// Returns a bare Task, so unlike DeletePackageTemplateAsync there is no bool to inspect.
        /// Failure can show only through the Task.
        /// </summary>
        Task DeleteProductAsync(string productSku, string serviceProfile = null);

        Task DeleteProductAsync(string productSku, CancellationToken cancellationToken, string serviceProfile = null);

        /// <summary>
        /// DeleteProductionTrial lacks the Async suffix but returns a Task that must be awaited.
        /// </summary>
        Task DeleteProductionTrial(string id);

        Task DeleteProductionTrial(string id, CancellationToken cancellationToken);

        /// <summary>
        /// take and next default to 0 and null, so GetServiceProfilesAsync() is the same call as
        /// GetServiceProfilesAsync(0, null, null).
        /// </summary>
        Task<ServiceProfilesResultModel> GetServiceProfilesAsync(int take = 0, string next = null, string userEmail = null);

        /// <summary>
        /// The token comes first so that all three optional parameters can follow it.
        /// GetServiceProfilesAsync(token, 10) sets take to 10 and leaves next and userEmail null.
        /// </summary>
        Task<ServiceProfilesResultModel> GetServiceProfilesAsync(CancellationToken cancellationToken, int take = 0, string next = null, string userEmail = null);

        /// <summary>
        /// userEmail is required here, unlike on the list overloads, and only a token form exists.
        /// </summary>
        Task<ServiceProfileNamesResultModel> GetServiceProfileNamesAsync(CancellationToken cancellationToken, string userEmail);

        Task<ServiceProfileResultModel> CreateServiceProfileAsync(ServiceProfileCreateModel model);

        Task<ServiceProfileResultModel> CreateServiceProfileAsync(ServiceProfileCreateModel model, CancellationToken cancellationToken);

        Task<EditServiceProfileResultModel> UpdateServiceProfileAsync(string name, EditServiceProfileModel model);

        Task<EditServiceProfileResultModel> UpdateServiceProfileAsync(string name, EditServiceProfileModel model, CancellationToken cancellationToken);

        Task<ResourceProviderProfileResult> UpdateResourceProviderProfileAsync(string name, string service, ResourceProviderProfileUpdateModel update);

        Task<ResourceProviderProfileResult> UpdateResourceProviderProfileAsync(string name, string service, ResourceProviderProfileUpdateModel update, CancellationToken cancellationToken);

        /// <summary>
        /// Adding, deleting and user-management calls for service profiles exist only with a token.
        /// AddServiceProfileUsersAsync takes all addresses as one array, while
        /// DeleteServiceProfileUserAsync takes a single address.
        /// </summary>
        Task<ResourceProviderProfileResult> AddResourceProviderProfileAsync(string name, ResourceProviderProfileCreateModel update, CancellationToken cancellationToken);

        Task DeleteResourceProviderProfileAsync(string name, string service, CancellationToken cancellationToken);

        Task AddServiceProfileUsersAsync(string name, string[] userEmails, CancellationToken cancellationToken);

        Task DeleteServiceProfileUserAsync(string name, string userEmail, CancellationToken cancellationToken);

        /// <summary>
        /// ignoreNotFound defaults to false. On the token overload it follows the token, the same
        /// order as GetCustomerAsync.
        /// </summary>
        Task DeleteServiceProfileAsync(string name, bool ignoreNotFound = false);

        Task DeleteServiceProfileAsync(string name, CancellationToken cancellationToken, bool ignoreNotFound = false);

        Task<ServiceProfileCustomersModel> GetServiceProfileCustomersAsync(string name);

        Task<ServiceProfileCustomersModel> GetServiceProfileCustomersAsync(string name, CancellationToken cancellationToken);

        Task<ServiceProfileProductsModel> GetServiceProfileProductsAsync(string name);

        Task<ServiceProfileProductsModel> GetServiceProfileProductsAsync(string name, CancellationToken cancellationToken);

        /// <summary>
        /// The default profile is keyed by deploymentName, not by profile name, and its update
        /// returns a bare Task.
        /// </summary>
        Task<DefaultServiceProfileModel> GetDefaultServiceProfileAsync(string deploymentName, bool ignoreNotFound = false);

        Task<DefaultServiceProfileModel> GetDefaultServiceProfileAsync(string deploymentName, CancellationToken cancellationToken, bool ignoreNotFound = false);

        Task UpdateDefaultServiceProfileAsync(string deploymentName, DefaultServiceProfileUpdateModel update);

        Task UpdateDefaultServiceProfileAsync(string deploymentName, DefaultServiceProfileUpdateModel update, CancellationToken cancellationToken);

        Task<ResourceProvidersList> GetResourceProvidersAsync();

        Task<ResourceProvidersList> GetResourceProvidersAsync(CancellationToken cancellationToken);

        Task<ResourceProviderServiceModel> GetResourceProviderAsync(string providerName);

        /// <summary>
        /// Here ignoreNotFound comes before the token and has no default, the reverse of
        /// GetCustomerAsync. GetResourceProviderAsync("rp", true, token) is correct, while ("rp",
        /// token, true) does not compile.
        /// </summary>
        Task<ResourceProviderServiceModel> GetResourceProviderAsync(string providerName, bool ignoreNotFound, CancellationToken cancellationToken);

        Task<ResourceProviderServiceModel> GetResourceProviderAsync(string providerName, CancellationToken cancellationToken);

        Task<TrialSurveyResultModel> CreateTrialSurveyAsync(TrialSurveyCreateModel survey);

        Task<TrialSurveyResultModel> CreateTrialSurveyAsync(TrialSurveyCreateModel survey, CancellationToken cancellationToken);

        Task<TrialSurveyResultCollection> GetTrialSurveysAsync();

        Task<TrialSurveyResultCollection> GetTrialSurveysAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Same flag pattern as GetCustomerAsync: optional, false by default, and placed after the
        /// token on the second overload.
        /// </summary>
        Task<TrialSurveyResultModel> GetTrialSurveyAsync(string serviceName, bool ignoreNotFound = false);

        Task<TrialSurveyResultModel> GetTrialSurveyAsync(string serviceName, CancellationToken cancellationToken, bool ignoreNotFound = false);

        Task<TrialSurveyResultModel> UpdateTrialSurveyAsync(string serviceName, TrialSurveyUpdateModel survey);

        Task<TrialSurveyResultModel> UpdateTrialSurveyAsync(string serviceName, TrialSurveyUpdateModel survey, CancellationToken cancellationToken);

        /// <summary>
        /// Deleting a survey returns a bare Task and offers no ignoreNotFound flag, unlike reading
        /// one.
        /// </summary>
        Task DeleteTrialSurveyAsync(string serviceName);

        Task DeleteTrialSurveyAsync(string serviceName, CancellationToken cancellationToken);

        /// <summary>
        /// Both order listings exist only with a token and take no customer argument.
        /// </summary>
        Task<OrdersPlacedResultModel> GetCustomerOrdersPlacedAsync(CancellationToken cancellationToken);

        Task<OrdersPlacedResultModel> GetCustomerAllOrdersAsync(CancellationToken cancellationToken);

        Task<EntitlementsResultModel> GetOrderEntitlementsAsync(string orderId, CancellationToken cancellationToken);

        Task<OrderResultModel> CreateOrderAsync(OrderCreateModel order);

        Task<OrderResultModel> CreateOrderAsync(OrderCreateModel order, CancellationToken cancellationToken);

        /// <summary>
        /// ProcessOrderAsync, CreateOrderAsync and CreateBlackBoxOrderAsync share OrderCreateModel
        /// and OrderResultModel. They are told apart only by method name, and ProcessOrderAsync has
        /// only a token form.
        /// </summary>
        Task<OrderResultModel> ProcessOrderAsync(OrderCreateModel order, CancellationToken cancellationToken);

        Task<OrderResultModel> CreateBlackBoxOrderAsync(OrderCreateModel order);

        Task<OrderResultModel> CreateBlackBoxOrderAsync(OrderCreateModel order, CancellationToken cancellationToken);

        /// <summary>
        /// orgId and orderId are both strings, so swapping them still compiles. Callers must keep
        /// the order themselves.
        /// </summary>
        Task<OrderResultModel> UpdateOrderAsync(string orgId, string orderId, OrderUpdateModel update);

        Task<OrderResultModel> UpdateOrderAsync(string orgId, string orderId, OrderUpdateModel update, CancellationToken cancellationToken);

        /// <summary>
        /// force has no default here, and the member exists only with a token. It lacks the Async
        /// suffix while returning Task&lt;OrderNotificationResultModel&gt;.
        /// </summary>
        Task<OrderNotificationResultModel> SendOrderEmails(OrderNotificationTriggerModel order, string orderId, bool force, CancellationToken cancellationToken);

        /// <summary>
        /// DeleteLogoAsync and UploadLogoAsync take no identifier or payload. GetLogoAsync takes an
        /// id and yields a string.
        /// </summary>
        Task<bool> DeleteLogoAsync();

        Task<bool> DeleteLogoAsync(CancellationToken cancellationToken);

        Task<bool> UploadLogoAsync();

        Task<bool> UploadLogoAsync(CancellationToken cancellationToken);

        Task<bool> UpdateLogoAsync(LogoUpdateModel model);

        Task<bool> UpdateLogoAsync(LogoUpdateModel model, CancellationToken cancellationToken);

        Task<string> GetLogoAsync(string id);

        Task<string> GetLogoAsync(string id, CancellationToken cancellationToken);

        /// <summary>
        /// Has no token overload, so this request cannot be cancelled by the caller.
        /// </summary>
        Task<EmailTemplateResponseModel> GetEmailTemplateAsync(string templateName, string locale);

        /// <summary>
        /// RefreshCompliance and ResetCompliance lack the Async suffix. The first yields
        /// CustomerRefreshResult and the second only a bool.
        /// </summary>
        Task<CustomerRefreshResult> RefreshCompliance();

        Task<CustomerRefreshResult> RefreshCompliance(CancellationToken cancellationToken);

        Task<bool> ResetCompliance();

        Task<bool> ResetCompliance(CancellationToken cancellationToken);

        Task<bool> DeleteEntitlementsAsync(string customerId);

        Task<bool> DeleteEntitlementsAsync(string customerId, CancellationToken cancellationToken);

        /// <summary>
        /// rpCustomerContext defaults to ResourceProviderCustomerContext.UseCustomerContext. The
        /// token overload requires it, so GetResourceProvidersForServiceProfileAsync("p", token)
        /// does not compile.
        /// </summary>
        Task<ResourceProvidersList> GetResourceProvidersForServiceProfileAsync(string name, ResourceProviderCustomerContext rpCustomerContext = ResourceProviderCustomerContext.UseCustomerContext);

        Task<ResourceProvidersList> GetResourceProvidersForServiceProfileAsync(string name, ResourceProviderCustomerContext rpCustomerContext, CancellationToken cancellationToken);

        /// <summary>
        /// Returns ServiceProfileNamesResultModel, the same type as GetServiceProfileNamesAsync, so
        /// both results can be handled alike.
        /// </summary>
        Task<ServiceProfileNamesResultModel> GetServiceProfileForCustomerAsync(string customerId);

        Task<ServiceProfileNamesResultModel> GetServiceProfileForCustomerAsync(string customerId, CancellationToken cancellationToken);

        /// <summary>
        /// Adding and removing a customer both report a bool, taking the profile name first and the
        /// customer id second. Both are strings, so their order is not checked by the compiler.
        /// </summary>
        Task<bool> AddCustomerToServiceProfileAsync(string name, string customerId);

        Task<bool> AddCustomerToServiceProfileAsync(string name, string customerId, CancellationToken cancellationToken);

        Task<bool> RemoveCustomerFromServiceProfileAsync(string name, string customerId);

        Task<bool> RemoveCustomerFromServiceProfileAsync(string name, string customerId, CancellationToken cancellationToken);

        Task OnboardedCustomerByEntitlementsAsync();

        Task OnboardedCustomerByEntitlementsAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Only this notification call takes a model argument. The trial and expiration senders are
        /// driven by no argument or by an id.
        /// </summary>
        Task SendInactivityNotificationAsync(InactivityNotificationModel notification);

        Task SendInactivityNotificationAsync(InactivityNotificationModel notification, CancellationToken cancellationToken);
    }
}
