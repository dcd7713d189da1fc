using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.Core.ApiClient.Models;
using Obrotro.CloudServices.Core.ApiClient.Models.Administrators;
using Obrotro.CloudServices.Core.ApiClient.Models.Customers;
using Obrotro.CloudServices.Core.ApiClient.Models.Logo;
using Obrotro.CloudServices.Core.ApiClient.Models.Programs;
using Obrotro.CloudServices.Core.ApiClient.Models.Orders;
using Obrotro.CloudServices.Core.ApiClient.Models.ResourceProviders;
using Obrotro.CloudServices.Core.ApiClient.Models.ServiceProfiles;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.CloudServices.Core.ApiClient.Models.Entitlements;
using Obrotro.CloudServices.Core.ApiClient.Models.BatchPackages;
using Obrotro.CloudServices.Core.ApiClient.Models.TrialPackages;
using Obrotro.CloudServices.Core.ApiClient.Models.EmailTemplate;

namespace Obrotro.CloudServices.Core.ApiClient
{
  /// <summary>
  /// Provides an API client for the Core service.
  /// </summary>
  [Localizable(false)]
  public class CoreClient : ServiceClient, ICoreClient
  {
    private const string AllEntitlementsRefreshUri = "allentitlements/refresh";
    private const string EntitlementsFilter = "entitlements/filter";

    // Order Service
    private const string BaseOrdersUri = "orders";
    private const string BaseProcessOrderUri = "orders/process";
    private const string BaseOrdersPlacedUri = "ordersplaced";
    private const string BaseAllOrdersUri = "orders/all";
    private const string BaseBlackBoxOrdersUri = "blackbox/orders";

    // Package Service
    private const string BasePackagesUri = "packages";

    // Trial Package Service
    private const string BaseTrialPackagesUri = "trialpackages";

    // Entitlement Service
    private const string BaseEntitlementsUri = "entitlements";
    private const string EntitlementsUpdateEndDateUri = "entitlements/enddate";
    private const string BaseEntitlementsWithEventsUri = "entitlements/events";
    private const string BatchEntitlementsUri = "allentitlements";
    private const string BatchTrialEntitlementsUri = "trialpackages/entitlements";
    private const string EntitlementsRefreshUri = "entitlements/refresh";
    private const string EntitlementsProcessUri = "entitlements/process";
    private const string EntitlementsExpireUri = "entitlements/expirationnotifications";
    private const string EntitlementsEventsCleanUpUri = "entitlements/events/cleanup";
    private const string ProductionEntitlementsExpireUri = "entitlements/productionexpirationnotifications";
    private const string EntitlementsTrialNotificationsUri = "entitlements/trialnotifications";
    private const string EntitlementsRetryUri = "entitlements/retry";

    // Service State Service
    private const string BaseServiceStatesUri = "servicestates";

    // Onboarding Service
    private const string BaseOnboardingUri = "onboarding";
    private const string BaseOnboardingByOrgIdUri = "onboarding/orgId";
    private const string BaseOnboardingResendUri = "onboarding/resend";
    private const string BaseOnboardingConfigUri = "onboarding/config";
    private const string ExpirePendingOnboardingUri = "onboarding/expire";

    // Customer Service
    private const string BaseCustomersUri = "customers";
    private const string BaseCustomerLookupUri = "customers/lookup";

    // Vanity URL Service
    private const string BaseVanityUrlUri = "vanityurls";

    // Product Service
    private const string BaseProductsUri = "products";

    // Service Profiles
    private const string BaseServiceProfilesUri = "serviceprofiles";
    private const string BaseServiceProfileNamesUri = "serviceprofilenames";
    private const string BaseServiceProfilesCustomerUri = "serviceprofiles/{0}/customers";
    private const string BaseServiceProfilesProductUri = "serviceprofiles/{0}/products";

    private const string ServiceProfileCustomerUri = "serviceprofiles/customers/{0}";
    private const string AddOrRemoveServiceProfileCustomerUri = "serviceprofiles/{0}/customers/{1}";

    // Customer Onboarding Retry
    private const string CustomerOnboardingRetryUri = "customers/retry";
    /// <summary>
    /// Same path as the onboarding retry. The HTTP verb, DELETE rather than PUT, selects the
    /// operation.
    /// </summary>
    private const string CustomerDeleteRetryUri = "customers/retry";
    private const string OnboardCustomersUri = "customers/onboard";

    // Resource Provider Service
    private const string BaseResourceProvidersUri = "resourceproviders";
    private const string BaseDefaultServiceProfileUri = "defaultserviceprofile";
    private const string BaseResourceProviderProfilesUri = "serviceprofiles/{0}/resourceproviders";
    private const string BaseServiceProfileUsersUri = "serviceprofiles/{0}/users";
    /// <summary>
    /// userEmail is filled in by string.Format without encoding.
    /// </summary>
    private const string DeleteServiceProfilesUserUri = "serviceprofiles/{0}/users?userEmail={1}";
    private const string UpdateResourceProviderProfilesUri = "serviceprofiles/{0}/resourceproviders/{1}";

    // Management Portal Administration Service
    private const string BaseAdministratorsUri = "administrators";
    private const string BaseTrialSurveysUri = "trialsurveys";

    private const string BaseAdminTrialEntitlementsUri = "admintrialentitlements";


    // Product Management Service
    private const string AvailablePackagesUri = "availablepackages";
    private const string AllPackagesUri = "allpackages";
    private const string ComplianceRefreshUri = "customers/compliance/refresh";
    private const string ComplianceResetUri = "customers/compliance/refresh/reset";

    //Programs Service
    private const string ProgramsUri = "programs";

    //Logo service
    private const string BaseLogoUri = "logo";

    //email template service
    private const string EmailTemplateBaseUri = "emailTemplate";

    // B2Statuse
    private const string B2StatusUri = "customers/{0}/b2status";

    // Customer Update with Details
    private const string CustomerDetailsUri = "customers/{0}/details";

    // Customer Order Notifications
    private const string BaseOrderNotificationUri = "orders/{0}/notifications";

    // Customer custom property
    private const string CustomerCustomProperty = "customproperty/{0}";

    // Onboard multiple customers
    private const string OnboardCustomersByEntitlementsUri = "entitlements/onboard";

    // Send Inactivity Notification
    private const string BaseInactivityNotificationUri = "notifications/$inactivity";

    /// <summary>
    /// The header name is used both for outgoing requests and for reading the token back from
    /// responses.
    /// </summary>
    private const string ConsistencyTokenHeader = "Obrotro-ConsistencyToken";

    /// <summary>
    /// Initializes a new instance of the <see cref="CoreClient" /> class.
    /// </summary>
    /// <param name="serviceUri"></param>
    /// <param name="handler"></param>
    /// <param name="disposeHandler"></param>
    /// <exception cref="System.ArgumentException">Service URI is not specified.</exception>
    public CoreClient(Uri serviceUri, HttpMessageHandler handler = null, bool disposeHandler = true)
        : base(serviceUri, handler, disposeHandler)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CoreClient" /> class.
    /// </summary>
    /// <param name="serviceUri"></param>
    /// <param name="parameters"></param>
    /// <param name="handler"></param>
    /// <param name="disposeHandler"></param>
    /// <exception cref="System.ArgumentException">Service URI is not specified.</exception>
    public CoreClient(Uri serviceUri, ServiceKeyParameters parameters, HttpMessageHandler handler = null,
        bool disposeHandler = true)
        : base(serviceUri, parameters, handler, disposeHandler)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CoreClient" /> class.
    /// </summary>
    /// <param name="serviceUri"></param>
    /// <param name="settings"></param>
    /// <param name="handler"></param>
    /// <param name="disposeHandler"></param>
    /// <exception cref="System.ArgumentException">Service URI is not specified.</exception>
    public CoreClient(Uri serviceUri, RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
        : base(serviceUri, settings, handler, disposeHandler)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CoreClient" /> class.
    /// </summary>
    /// <param name="serviceUri"></param>
    /// <param name="handler"></param>
    /// <param name="disposeHandler"></param>
    /// <exception cref="System.ArgumentException">Service URI is not specified.</exception>
    public CoreClient(string serviceUri, HttpMessageHandler handler = null, bool disposeHandler = true)
        : base(serviceUri, handler, disposeHandler)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CoreClient" /> class.
    /// </summary>
    /// <param name="serviceUri"></param>
    /// <param name="parameters"></param>
    /// <param name="handler"></param>
    /// <param name="disposeHandler"></param>
    /// <exception cref="System.ArgumentException">Service URI is not specified.</exception>
    public CoreClient(string serviceUri, ServiceKeyParameters parameters, HttpMessageHandler handler = null,
        bool disposeHandler = true)
        : base(serviceUri, parameters, handler, disposeHandler)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CoreClient" /> class.
    /// </summary>
    /// <param name="serviceUri"></param>
    /// <param name="settings"></param>
    /// <param name="handler"></param>
    /// <param name="disposeHandler"></param>
    /// <exception cref="System.ArgumentException">Service URI is not specified.</exception>
    public CoreClient(string serviceUri, RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
        : base(serviceUri, settings, handler, disposeHandler)
    {
    }

    /// <summary>
    /// Submits an order for provisioning a user onboarding.
    /// </summary>
    /// <param name="onboarding">The identifier for the onboarding.</param>
    /// <returns>The task representing the onboarding that was submitted.</returns>
    public Task<GetOnboardingModel> CreateOnboardingByOrgIdAsync(OnboardingByOrgIdModel onboarding)
    {
      return this.CreateOnboardingByOrgIdAsync(onboarding, CancellationToken.None);
    }

    /// <summary>
    /// Submits an order for provisioning a user onboarding.
    /// </summary>
    /// <param name="onboarding">The identifier for the onboarding.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the onboarding that was submitted.</returns>
    public async Task<GetOnboardingModel> CreateOnboardingByOrgIdAsync(OnboardingByOrgIdModel onboarding,
        CancellationToken cancellationToken)
    {
      // The reported argument name is the onboarding path constant, not the parameter name.
      ThrowIfNull(onboarding, BaseOnboardingUri);

      using (var response = await SendAsync(
                                      () => this.RawPostJsonAsync(cancellationToken, BaseOnboardingByOrgIdUri, onboarding))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<GetOnboardingModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Submits an order for provisioning a user onboarding.
    /// </summary>
    /// <param name="onboarding">The identifier for the onboarding.</param>
    /// <returns>The task representing the onboarding that was submitted.</returns>
    public Task<GetOnboardingModel> CreateOnboardingAsync(CreateOnboardingModel onboarding)
    {
      return this.CreateOnboardingAsync(onboarding, false, CancellationToken.None);
    }

    /// <summary>
    /// Submits an order for provisioning a user onboarding.
    /// </summary>
    /// <param name="onboarding">The identifier for the onboarding.</param>
    /// <param name="finish">The flag indicating whether the Onboarding should be Finished.</param>
    /// <returns>The task representing the onboarding that was submitted.</returns>
    public Task<GetOnboardingModel> CreateOnboardingAsync(CreateOnboardingModel onboarding, bool finish)
    {
      return this.CreateOnboardingAsync(onboarding, finish, CancellationToken.None);
    }

    /// <summary>
    /// Submits an order for provisioning a user onboarding.
    /// </summary>
    /// <param name="onboarding">The identifier for the onboarding.</param>
    /// <param name="finish">The flag indicating whether the Onboarding should be Finished.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the onboarding that was submitted.</returns>
    public async Task<GetOnboardingModel> CreateOnboardingAsync(CreateOnboardingModel onboarding, bool finish,
        CancellationToken cancellationToken)
    {
        ThrowIfNull(onboarding, BaseOnboardingUri);

        // bool.ToString gives "True" or "False", which is lower-cased here so the query carries
        // "true" or "false".
        string finishValue = finish.ToString().ToLowerInvariant();

        using (var response = await SendAsync(
                                        () => this.RawPostJsonAsync(cancellationToken,
                                            BaseOnboardingUri, onboarding, Pairing.Of("finish", finishValue)))
                                    .ConfigureAwait(false))
        {
            return await this.ReadContentAsync<GetOnboardingModel>(response, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Submits an order for provisioning a user onboarding with the session consistency token.
    /// </summary>
    /// <param name="onboarding">The identifier for the onboarding.</param>
    /// <param name="finish">The flag indicating whether the Onboarding should be Finished.</param>
    /// <returns>The task representing the onboarding that was submitted.</returns>
    public Task<ExtendedResponse<GetOnboardingModel>> CreateOnboardingWithSessionAsync(CreateOnboardingModel onboarding, bool finish)
    {
        return this.CreateOnboardingWithSessionAsync(onboarding, finish, CancellationToken.None);
    }

    /// <summary>
    /// Submits an order for provisioning a user onboarding with the session consistency token.
    /// </summary>
    /// <param name="onboarding">The identifier for the onboarding.</param>
    /// <param name="finish">The flag indicating whether the Onboarding should be Finished.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the onboarding that was submitted.</returns>
    public async Task<ExtendedResponse<GetOnboardingModel>> CreateOnboardingWithSessionAsync(CreateOnboardingModel onboarding, bool finish,
        CancellationToken cancellationToken)
    {
        ThrowIfNull(onboarding, BaseOnboardingUri);

        // Same lower-casing as in CreateOnboardingAsync, so both variants send an identical
        // request.
        string finishValue = finish.ToString().ToLowerInvariant();

        using (var response = await SendAsync(
                                        () => this.RawPostJsonAsync(cancellationToken,
                                            BaseOnboardingUri, onboarding, Pairing.Of("finish", finishValue)))
                                    .ConfigureAwait(false))
        {
            return await this.ReadContentWithTokenAsync<GetOnboardingModel>(response, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Retrieves an existing user onboarding.
    /// </summary>
    /// <param name="id">An identifier for the onboarding.</param>
    /// <returns>The task representing the onboarding.</returns>
    public Task<GetOnboardingModel> GetOnboardingAsync(string id)
    {
      return this.GetOnboardingAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// Retrieves an existing user onboarding.
    /// </summary>
    /// <param name="id">An identifier for the onboarding.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the onboarding.</returns>
    public async Task<GetOnboardingModel> GetOnboardingAsync(string id, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(id, nameof(id));

      using (var response = await SendAsync(
                                      () => this.RawGetAsync(cancellationToken, BaseOnboardingUri, Pairing.Of("id", WebUtility.UrlEncode(id))))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<GetOnboardingModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves Onboarding configuration
    /// </summary>
    public Task<OnboardingConfigModel> GetOnboardingConfigAsync()
    {
        return this.GetOnboardingConfigAsync(CancellationToken.None);
    }

    /// <summary>
    /// Retrieves Onboarding configuration
    /// </summary>
    public async Task<OnboardingConfigModel> GetOnboardingConfigAsync(CancellationToken cancellationToken)
    {
        using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, BaseOnboardingConfigUri)).ConfigureAwait(false))
        {
            return await this.ReadContentAsync<OnboardingConfigModel>(response, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Updates an existing user onboarding.
    /// </summary>
    /// <param name="id">An identifier for the onboarding being updated.</param>
    /// <param name="onboardingUpdate">The update for the onboarding being updated.</param>
    /// <returns>The task representing the onboarding that was updated.</returns>
    public Task<GetOnboardingModel> UpdateOnboardingAsync(string id, UpdateOnboardingModel onboardingUpdate)
    {
      return this.UpdateOnboardingAsync(id, onboardingUpdate, false);
    }

    /// <summary>
    /// Updates an existing user onboarding.
    /// </summary>
    /// <param name="id">An identifier for the onboarding being updated.</param>
    /// <param name="onboardingUpdate">The update for the onboarding being updated.</param>
    /// <param name="finish">The flag indicating whether the Onboarding should be Finished.</param>
    /// <returns>The task representing the onboarding that was updated.</returns>
    public Task<GetOnboardingModel> UpdateOnboardingAsync(string id, UpdateOnboardingModel onboardingUpdate, bool finish)
    {
      return this.UpdateOnboardingAsync(id, onboardingUpdate, finish, CancellationToken.None);
    }

    /// <summary>
    /// Updates an existing user onboarding.
    /// </summary>
    /// <param name="id">An identifier for the onboarding being updated.</param>
    /// <param name="onboardingUpdate">The update for the onboarding being updated.</param>
    /// <param name="finish">The flag indicating whether the Onboarding should be Finished.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the onboarding that was updated.</returns>
    public async Task<GetOnboardingModel> UpdateOnboardingAsync(string id, UpdateOnboardingModel onboardingUpdate,
        bool finish, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(id, nameof(id));
      // The parameter name reported here is "update", not the C# parameter name.
      ThrowIfNull(onboardingUpdate, "update");

      // Lower-cased as in the create variant, so the query reads finish=true or finish=false.
      var finishValue = finish.ToString().ToLowerInvariant();

      // The body is the sparse object from ToPartial, not the full model, so fields the caller did
      // not mark as updated are never overwritten.
      using (var response = await SendAsync(
                                      () => this.RawPutJsonAsync(cancellationToken,
                                          BaseOnboardingUri, ToPartial(onboardingUpdate), Pairing.Of("id", WebUtility.UrlEncode(id)), Pairing.Of("finish", finishValue)))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<GetOnboardingModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Deletes a production trial provisioning.
    /// </summary>
    /// <param name="id">An id for an onboarding or Standard onboarding</param>
    public async Task DeleteProductionTrial(string id)
    {
        await this.DeleteProductionTrial(id, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Deletes a production trial provisioning.
    /// </summary>
    /// <param name="id">An id for an onboarding or Standard onboarding</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    public async Task DeleteProductionTrial(string id, CancellationToken cancellationToken)
    {
        ThrowIfNullOrEmpty(id, nameof(id));
        // The path is "servicestates/<id>/productiontrial". The id is not encoded.
        var deleteTrialUri = ItemUri(BaseServiceStatesUri, id) + "/productiontrial";
        using (var response = await SendAsync(
                                                () => this.RawDeleteAsync(cancellationToken, deleteTrialUri))
                                            .ConfigureAwait(false))
        {
            // The boolean body is read and discarded, which still lets a failed read surface to
            // the caller.
            await this.ReadContentAsync<bool>(response, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Resends the email for onboarding that has expired.
    /// </summary>
    /// <param name="id">An identifier for the onboarding being updated.</param>
    /// <returns>The task representing the refreshed onboarding.</returns>
    public Task<GetOnboardingModel> ResendEmailAsync(string id)
    {
      return this.ResendEmailAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// Resends the email for onboarding that has expired.
    /// </summary>
    /// <param name="id">An identifier for the onboarding being updated.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the refreshed onboarding.</returns>
    public async Task<GetOnboardingModel> ResendEmailAsync(string id, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(id, nameof(id));

      // The resend is a PUT with an empty string body. The id is not URL-encoded.
      using (var response = await SendAsync(
                                      () => this.RawPutJsonAsync(
                                          cancellationToken,
                                          ItemUri(BaseOnboardingResendUri, id),
                                          string.Empty))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<GetOnboardingModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Expires the pending onboardings.
    /// </summary>
    public async Task ExpirePendingOnboarding(CancellationToken cancellationToken)
    {
      // The returned response is not disposed. Failures still throw through SendAsync.
      await SendAsync(
                  () => this.RawPutJsonAsync(
                      cancellationToken,
                      ExpirePendingOnboardingUri,
                      string.Empty))
              .ConfigureAwait(false);
    }

    /// <summary>
    /// Builds a sparse JSON body that holds only the fields named in UpdatedKeys. Omitted fields
    /// stay absent rather than being sent as null, so the server changes only what was set. For
    /// example, UpdatedKeys {"Country"} produces { "Country": ... }.
    /// </summary>
    private static dynamic ToPartial(UpdateOnboardingModel update)
    {
      // ExpandoObject serializes as a JSON object whose properties are exactly those assigned,
      // which is what keeps unset fields out of the payload.
      dynamic model = new System.Dynamic.ExpandoObject();

      if (update.UpdatedKeys.Contains("OrgId")) model.OrgId = update.OrgId;
      if (update.UpdatedKeys.Contains("DisplayName")) model.DisplayName = update.DisplayName;
      if (update.UpdatedKeys.Contains("Country")) model.Country = update.Country;
      // Admin is included only when it is marked updated and is non-null. A null Admin marked as
      // updated is therefore left out instead of being cleared on the server.
      if (update.UpdatedKeys.Contains("Admin") && update.Admin != null)
      {
        // The nested admin is partial in the same way, driven by its own UpdatedKeys.
        model.Admin = new System.Dynamic.ExpandoObject();
        if (update.Admin.UpdatedKeys.Contains("PersonId")) model.Admin.PersonId = update.Admin.PersonId;
        if (update.Admin.UpdatedKeys.Contains("Email")) model.Admin.Email = update.Admin.Email;
        if (update.Admin.UpdatedKeys.Contains("FirstName")) model.Admin.FirstName = update.Admin.FirstName;
        if (update.Admin.UpdatedKeys.Contains("LastName")) model.Admin.LastName = update.Admin.LastName;
        if (update.Admin.UpdatedKeys.Contains("DisplayName")) model.Admin.DisplayName = update.Admin.DisplayName;
        if (update.Admin.UpdatedKeys.Contains("CasId")) model.Admin.CasId = update.Admin.CasId;
      }

      return model;
    }

    /// <summary>
    /// Submits an order for provisioning entitlements.
    /// </summary>
    /// <param name="order">The order for entitlements being provisioned.</param>
    /// <returns>The task representing the entitlements that were provisioned.</returns>
    public async Task<OrderResultModel> CreateOrderAsync(OrderCreateModel order)
    {
      return await this.CreateOrderAsync(order, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Submits an order for provisioning entitlements.
    /// </summary>
    /// <param name="order">The order for entitlements being provisioned.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the entitlements that were provisioned.</returns>
    public async Task<OrderResultModel> CreateOrderAsync(OrderCreateModel order, CancellationToken cancellationToken)
    {
      ThrowIfNull(order, nameof(order));

      using (var response = await SendAsync(
                                      () => this.RawPostJsonAsync(cancellationToken, BaseOrdersUri, order))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<OrderResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Submits an order for provisioning entitlements.
    /// </summary>
    /// <param name="order">The order for entitlements being provisioned.</param>
    /// <returns>The task representing the entitlements that were provisioned.</returns>
    public async Task<OrderResultModel> ProcessOrderAsync(OrderCreateModel order)
    {
      return await this.ProcessOrderAsync(order, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Submits an order for provisioning entitlements.
    /// </summary>
    /// <param name="order">The order for entitlements being provisioned.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the entitlements that were provisioned.</returns>
    public async Task<OrderResultModel> ProcessOrderAsync(OrderCreateModel order, CancellationToken cancellationToken)
    {
      ThrowIfNull(order, nameof(order));

      using (var response = await SendAsync(
                                      () => this.RawPostJsonAsync(cancellationToken, BaseProcessOrderUri, order))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<OrderResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Submits an order for provisioning entitlements.
    /// </summary>
    /// <param name="order">The order for entitlements being provisioned.</param>
    /// <returns>The task representing the entitlements that were provisioned.</returns>
    public async Task<OrderResultModel> CreateBlackBoxOrderAsync(OrderCreateModel order)
    {
      return await this.CreateBlackBoxOrderAsync(order, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Submits an order for provisioning entitlements.
    /// </summary>
    /// <param name="order">The order for entitlements being provisioned.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the entitlements that were provisioned.</returns>
    public async Task<OrderResultModel> CreateBlackBoxOrderAsync(OrderCreateModel order, CancellationToken cancellationToken)
    {
        ThrowIfNull(order, nameof(order));

        using (var response = await SendAsync(
                                        () => this.RawPostJsonAsync(cancellationToken, BaseBlackBoxOrdersUri, order))
            .ConfigureAwait(false))
        {
            return await this.ReadContentAsync<OrderResultModel>(response, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Updates an existing user order.
    /// </summary>
    /// <param name="orgId">The organization Id.</param>
    /// <param name="orderId">An identifier for the order being updated.</param>
    /// <param name="update">The update for the order being updated.</param>
    /// <returns>The task representing the order that was updated.</returns>
    public Task<OrderResultModel> UpdateOrderAsync(string orgId, string orderId, OrderUpdateModel update)
    {
        return UpdateOrderAsync(orgId, orderId, update, CancellationToken.None);
    }

    /// <summary>
    /// Updates an existing user order.
    /// </summary>
    /// <param name="orgId">The organization Id.</param>
    /// <param name="orderId">An identifier for the order being updated.</param>
    /// <param name="update">The update for the order being updated.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the order that was updated.</returns>
    public Task<OrderResultModel> UpdateOrderAsync(string orgId, string orderId, OrderUpdateModel update, CancellationToken cancellationToken)
    {
        ThrowIfNullOrEmpty(orgId, nameof(orgId));
        ThrowIfNullOrEmpty(orderId, nameof(orderId));
        ThrowIfNull(update, "update");

        // Org and order ids are concatenated unencoded into "orgs/<org>/orders/<order>".
        return Put<OrderUpdateModel, OrderResultModel>("orgs/" + orgId + "/orders/" + orderId, update, cancellationToken);
    }

    /// <summary>
    /// Get All Customer Orders
    /// </summary>
    /// <returns>Returns all orders placed by the current customer</returns>
    public async Task<OrdersPlacedResultModel> GetCustomerOrdersPlacedAsync()
    {
        return await this.GetCustomerOrdersPlacedAsync(CancellationToken.None).ConfigureAwait(false);
    }


    /// <summary>
    /// Get All Customer Orders
    /// </summary>
    /// <returns>Returns all orders placed by the current customer</returns>
    public async Task<OrdersPlacedResultModel> GetCustomerOrdersPlacedAsync(CancellationToken cancellationToken)
    {
        using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, BaseOrdersPlacedUri)).ConfigureAwait(false))
        {
            return await this.ReadContentAsync<OrdersPlacedResultModel>(response, cancellationToken).ConfigureAwait(false);
        }
    }


    /// <summary>
    /// Get All Customer Orders
    /// </summary>
    /// <returns>Returns all orders belonging to the current customer</returns>
    public async Task<OrdersPlacedResultModel> GetCustomerAllOrdersAsync()
    {
        return await GetCustomerAllOrdersAsync(CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Get All Customer Orders
    /// </summary>
    /// <returns>Returns all orders belonging to the current customer</returns>
    public async Task<OrdersPlacedResultModel> GetCustomerAllOrdersAsync(CancellationToken cancellationToken)
    {
        using (var response =
            await SendAsync(() => this.RawGetAsync(cancellationToken, BaseAllOrdersUri)).ConfigureAwait(false))
        {
            return await this.ReadContentAsync<OrdersPlacedResultModel>(response, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Get all the entitlements associated with the order
    /// </summary>
    /// <param name="orderId">Order ID</param>
    /// <param name="cancellationToken">Cancellation Token</param>
    /// <returns>returns a collection of entitlements</returns>
    public async Task<EntitlementsResultModel> GetOrderEntitlementsAsync(string orderId, CancellationToken cancellationToken)
    {
        ThrowIfNullOrEmpty(orderId, nameof(orderId));
        // The order id is not encoded in this path.
        string path = BaseOrdersUri + "/" + orderId + "/entitlements";
        using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, path)).ConfigureAwait(false))
        {
            return await this.ReadContentAsync<EntitlementsResultModel>(response, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Triggers the email notifications for the given order
    /// </summary>
    /// <param name="order"></param>
    /// <param name="orderId"></param>
    /// <returns></returns>
    public async Task<OrderNotificationResultModel> SendOrderEmails(OrderNotificationTriggerModel order, string orderId, bool force, CancellationToken cancellationToken)
    {
        ThrowIfNull(order, nameof(order));

        // With force set, "?force=true" is appended to the formatted path. Otherwise no query
        // string is added, for example "orders/42/notifications?force=true".
        string uri = force ? string.Format(BaseOrderNotificationUri, orderId) + "?force=true" :
            string.Format(BaseOrderNotificationUri, orderId);

        using (var response = await SendAsync(() => this.RawPostJsonAsync(cancellationToken, uri, order))
            .ConfigureAwait(false))
        {
            return await this.ReadContentAsync<OrderNotificationResultModel>(response, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Advertises a package.
    /// </summary>
    /// <param name="package">The package that is being advertised.</param>
    /// <returns>The task representing the package that was advertised.</returns>
    public async Task<PackageResultModel> CreatePackageAsync(PackageCreateModel package)
    {
      return await this.CreatePackageAsync(package, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Advertises a package.
    /// </summary>
    /// <param name="package">The package that is being advertised.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the package that was advertised.</returns>
    public async Task<PackageResultModel> CreatePackageAsync(PackageCreateModel package,
        CancellationToken cancellationToken)
    {
      ThrowIfNull(package, nameof(package));

      using (var response = await SendAsync(
                                      () => this.RawPostJsonAsync(cancellationToken, BasePackagesUri, package))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<PackageResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves a package that was previously advertised.
    /// </summary>
    /// <param name="id">The identifier for the package being retrieved.</param>
    /// <returns>The task representing the package that was requested.</returns>
    public Task<PackageResultModel> GetPackageAsync(string id)
    {
      return this.GetPackageAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// Retrieves a package that was previously advertised.
    /// </summary>
    /// <param name="id">The identifier for the package being retrieved.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the package that was requested.</returns>
    public async Task<PackageResultModel> GetPackageAsync(string id, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(id, nameof(id));

      using (var response = await SendAsync(
                                      () => this.RawGetAsync(cancellationToken, ItemUri(BasePackagesUri, WebUtility.UrlEncode(id))))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<PackageResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves all packages that were previously advertised.
    /// </summary>
    /// <returns>The task representing the packages that were requested.</returns>
    public Task<PackagesResultModel> GetAllPackagesAsync()
    {
      return this.GetAllPackagesAsync(CancellationToken.None);
    }

    /// <summary>
    /// Retrieves all packages that were previously advertised.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the packages that were requested.</returns>
    public async Task<PackagesResultModel> GetAllPackagesAsync(CancellationToken cancellationToken)
    {
      using (var response = await SendAsync(
                                      () => this.RawGetAsync(cancellationToken, BasePackagesUri))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<PackagesResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Searches the batch packages using the specified filter.
    /// </summary>
    /// <param name="filter">The filter for the request.</param>
    /// <returns>The task representing the packages that were found.</returns>
    public Task<BatchPackageCollection> SearchPackagesAsync(EntitlementFilter filter)
    {
      return this.SearchPackagesAsync(filter, CancellationToken.None);
    }

    /// <summary>
    /// Searches the batch packages using the specified filter.
    /// </summary>
    /// <param name="filter">The filter for the request.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the packages that were found.</returns>
    public Task<BatchPackageCollection> SearchPackagesAsync(EntitlementFilter filter, CancellationToken cancellationToken)
    {
      // A null filter is replaced with EntitlementFilter.None, so ToParameters is never called on
      // null.
      filter = filter ?? EntitlementFilter.None;
      return Get<BatchPackageCollection>(AllPackagesUri, cancellationToken, filter.ToParameters());
    }

    /// <summary>
    /// Retrieves a batch package by its identifier.
    /// </summary>
    /// <param name="id">The identifier for the package.</param>
    /// <returns>The task representing the package that was requested.</returns>
    public Task<BatchPackageModel> FindPackageByIdAsync(string id)
    {
      return this.FindPackageByIdAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// Retrieves a batch package by its identifier.
    /// </summary>
    /// <param name="id">The identifier for the package.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the package that was requested.</returns>
    public Task<BatchPackageModel> FindPackageByIdAsync(string id, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(id, nameof(id));
      // Unlike GetPackageAsync, this id is not URL-encoded.
      return Get<BatchPackageModel>(ItemUri(AllPackagesUri, id), cancellationToken);
    }

    /// <summary>
    /// Creates a trial entitlement as an administrator.
    /// </summary>
    /// <param name="entitlement">The trial entitlement being created.</param>
    /// <returns>The task representing the entitlement that was created.</returns>
    public async Task<EntitlementResultModel> CreateAdminTrialEntitlementAsync(TrialEntitlementCreateModel entitlement)
    {
      return await this.CreateAdminTrialEntitlementAsync(entitlement, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Creates a trial entitlement as an administrator.
    /// </summary>
    /// <param name="entitlement">The trial entitlement being created.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the entitlement that was created.</returns>
    public async Task<EntitlementResultModel> CreateAdminTrialEntitlementAsync(TrialEntitlementCreateModel entitlement,
        CancellationToken cancellationToken)
    {
      ThrowIfNull(entitlement, nameof(entitlement));

      using (var response = await SendAsync(
                                      () => this.RawPostJsonAsync(cancellationToken, BaseAdminTrialEntitlementsUri, entitlement))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<EntitlementResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Creates an entitlement.
    /// </summary>
    /// <param name="entitlement">The entitlement being created.</param>
    /// <returns>The task representing the entitlement that was created.</returns>
    [Obsolete("Use CreateOrderAsync")]
    public async Task<EntitlementResultModel> CreateEntitlementAsync(EntitlementCreateModel entitlement)
    {
      return await this.CreateEntitlementAsync(entitlement, CancellationToken.None);
    }

    /// <summary>
    /// Creates an entitlement.
    /// </summary>
    /// <param name="entitlement">The entitlement being created.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the entitlement that was created.</returns>
    [Obsolete("Use CreateOrderAsync")]
    public async Task<EntitlementResultModel> CreateEntitlementAsync(EntitlementCreateModel entitlement,
        CancellationToken cancellationToken)
    {
      ThrowIfNull(entitlement, nameof(entitlement));

      using (var response = await SendAsync(
                                      () => this.RawPostJsonAsync(cancellationToken, BaseEntitlementsUri, entitlement))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<EntitlementResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves an entitlement.
    /// </summary>
    /// <param name="id">The identifier for the entitlement.</param>
    /// <returns>The task representing the entitlement that was requested.</returns>
    public async Task<EntitlementResultModel> GetEntitlementAsync(string id)
    {
      return await this.GetEntitlementAsync(id, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Retrieves an entitlement.
    /// </summary>
    /// <param name="id">The identifier for the entitlement.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the entitlement that was requested.</returns>
    public async Task<EntitlementResultModel> GetEntitlementAsync(string id, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(id, nameof(id));

      using (var response = await SendAsync(
                                      () => this.RawGetAsync(cancellationToken, ItemUri(BaseEntitlementsUri, WebUtility.UrlEncode(id))))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<EntitlementResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves all entitlements matching the specified filter.
    /// </summary>
    /// <param name="filter">The filter for the request.</param>
    /// <returns>The task representing the entitlements that were requested.</returns>
    public async Task<EntitlementsResultModel> GetAllEntitlementsAsync(EntitlementFilter filter)
    {
      // This overload passes no cancellation token, and the filter is used without a null check.
      using (var response = await SendAsync(
                                      () => this.RawGetAsync(EntitlementsFilter, filter.ToParameters()))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<EntitlementsResultModel>(response, CancellationToken.None).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves all entitlements.
    /// </summary>
    /// <returns>The task representing the entitlements that were requested.</returns>
    public async Task<EntitlementsResultModel> GetAllEntitlementsAsync()
    {
      return await this.GetAllEntitlementsAsync(CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Retrieves all entitlements.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the entitlements that were requested.</returns>
    public async Task<EntitlementsResultModel> GetAllEntitlementsAsync(CancellationToken cancellationToken)
    {
      using (var response = await SendAsync(
                                      () => this.RawGetAsync(cancellationToken, BaseEntitlementsUri))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<EntitlementsResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves all entitlements with events for the specified service.
    /// </summary>
    /// <param name="serviceName">The name of the service.</param>
    /// <returns>The task representing the entitlements that were requested.</returns>
    public async Task<EntitlementsResultModel> GetAllEntitlementsWithEventsAsync(string serviceName)
    {
      return await this.GetAllEntitlementsWithEventsAsync(serviceName, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Retrieves all entitlements with events for the specified service.
    /// </summary>
    /// <param name="serviceName">The name of the service.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the entitlements that were requested.</returns>
    public async Task<EntitlementsResultModel> GetAllEntitlementsWithEventsAsync(string serviceName, CancellationToken cancellationToken)
    {
      // The service name is appended to the query unencoded and without a null check, so a null
      // value sends an empty servicename.
      using (var response = await SendAsync(
                                      () => this.RawGetAsync(cancellationToken, BaseEntitlementsWithEventsUri + "?servicename=" + serviceName))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<EntitlementsResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves a batch of entitlements matching the specified filter.
    /// </summary>
    /// <param name="filter">The filter for the request.</param>
    /// <returns>The task representing the entitlements that were requested.</returns>
    public Task<BatchEntitlementCollection> GetEntitlementsBatchAsync(EntitlementFilter filter)
    {
      // The same null substitution also happens in the overload that is called, so this line is
      // redundant but harmless.
      filter = filter ?? EntitlementFilter.None;
      return this.GetEntitlementsBatchAsync(filter, CancellationToken.None);
    }

    /// <summary>
    /// Retrieves a batch of entitlements matching the specified filter.
    /// </summary>
    /// <param name="filter">The filter for the request.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the entitlements that were requested.</returns>
    public async Task<BatchEntitlementCollection> GetEntitlementsBatchAsync(EntitlementFilter filter, CancellationToken cancellationToken)
    {
      filter = filter ?? EntitlementFilter.None;

      using (var response = await SendAsync(
                                      () => this.RawGetAsync(cancellationToken, BatchEntitlementsUri, filter.ToParameters()))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<BatchEntitlementCollection>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves a batch of trial package entitlements matching the specified filter.
    /// </summary>
    /// <param name="filter">The filter for the request.</param>
    /// <returns>The task representing the entitlements that were requested.</returns>
    public Task<BatchEntitlementCollection> GetTrialPackageEntitlementsBatchAsync(EntitlementFilter filter)
    {
      filter = filter ?? EntitlementFilter.None;
      return this.GetTrialPackageEntitlementsBatchAsync(filter, CancellationToken.None);
    }

    /// <summary>
    /// Retrieves a batch of trial package entitlements matching the specified filter.
    /// </summary>
    /// <param name="filter">The filter for the request.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the entitlements that were requested.</returns>
    public async Task<BatchEntitlementCollection> GetTrialPackageEntitlementsBatchAsync(EntitlementFilter filter, CancellationToken cancellationToken)
    {
      filter = filter ?? EntitlementFilter.None;

      using (var response = await SendAsync(
                                      () => this.RawGetAsync(cancellationToken, BatchTrialEntitlementsUri, filter.ToParameters()))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<BatchEntitlementCollection>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves the trial package entitlements for the specified identifier.
    /// </summary>
    /// <param name="id">The identifier for the trial package entitlements.</param>
    /// <returns>The task representing the entitlements that were requested.</returns>
    public Task<BatchEntitlementCollection> GetTrialPackageEntitlementsAsync(string id)
    {
      return this.GetTrialPackageEntitlementsAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// Retrieves the trial package entitlements for the specified identifier.
    /// </summary>
    /// <param name="id">The identifier for the trial package entitlements.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the entitlements that were requested.</returns>
    public async Task<BatchEntitlementCollection> GetTrialPackageEntitlementsAsync(string id, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(id, nameof(id));

      using (var response = await SendAsync(
                                      () => this.RawGetAsync(cancellationToken, ItemUri(BatchTrialEntitlementsUri, WebUtility.UrlEncode(id))))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<BatchEntitlementCollection>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Updates the trial package entitlements for the specified identifier.
    /// </summary>
    /// <param name="id">The identifier for the trial package entitlements.</param>
    /// <param name="model">The model specifying the update.</param>
    /// <returns>The task representing the entitlements that were updated.</returns>
    public async Task<BatchEntitlementCollection> UpdateTrialPackageEntitlementAsync(string id, EntitlementUpdateTrialPackageModel model)
    {
      return await this.UpdateTrialPackageEntitlementAsync(id, model, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Updates the trial package entitlements for the specified identifier.
    /// </summary>
    /// <param name="id">The identifier for the trial package entitlements.</param>
    /// <param name="model">The model specifying the update.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the entitlements that were updated.</returns>
    public async Task<BatchEntitlementCollection> UpdateTrialPackageEntitlementAsync(string id, EntitlementUpdateTrialPackageModel model,
        CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(id, nameof(id));
      ThrowIfNull(model, nameof(model));

      using (var response = await SendAsync(
                                      () => this.RawPutJsonAsync(cancellationToken, ItemUri(BatchTrialEntitlementsUri, WebUtility.UrlEncode(id)), model))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<BatchEntitlementCollection>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Advertises a trial package.
    /// </summary>
    /// <param name="model">The package that is being advertised.</param>
    /// <returns>The task representing the package that was advertised.</returns>
    public async Task<TrialPackageResultModel> CreateTrialPackageAsync(TrialPackageCreateModel model)
    {
      return await this.CreateTrialPackageAsync(model, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Advertises a trial package.
    /// </summary>
    /// <param name="model">The package that is being advertised.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the package that was advertised.</returns>
    public async Task<TrialPackageResultModel> CreateTrialPackageAsync(TrialPackageCreateModel model,
        CancellationToken cancellationToken)
    {
      ThrowIfNull(model, nameof(model));

      using (
          var response = await
              SendAsync(() => this.RawPostJsonAsync(cancellationToken, BaseTrialPackagesUri, model))
                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<TrialPackageResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves all advertised trial packages.
    /// </summary>
    /// <returns>The task representing the packages that were requested.</returns>
    public Task<TrialPackagesResultModel> GetTrialPackagesAsync()
    {
      return this.GetTrialPackagesAsync(CancellationToken.None);
    }

    /// <summary>
    /// Retrieves all advertised trial packages.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the packages that were requested.</returns>
    public async Task<TrialPackagesResultModel> GetTrialPackagesAsync(CancellationToken cancellationToken)
    {
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, BaseTrialPackagesUri)).ConfigureAwait(false))
      {
        return await this.ReadContentAsync<TrialPackagesResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves a package that was previously advertised.
    /// </summary>
    /// <param name="packageSku">The SKU for the package being retrieved.</param>
    /// <returns>The task representing the package that was requested.</returns>
    public Task<TrialPackageResultModel> GetTrialPackageAsync(string packageSku)
    {
      return this.GetTrialPackageAsync(packageSku, CancellationToken.None);
    }

    /// <summary>
    /// Retrieves a package that was previously advertised.
    /// </summary>
    /// <param name="packageSku">The SKU for the package being retrieved.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the package that was requested.</returns>
    public async Task<TrialPackageResultModel> GetTrialPackageAsync(string packageSku, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(packageSku, nameof(packageSku));

      using (var response = await SendAsync(
                                      () => this.RawGetAsync(cancellationToken, ItemUri(BaseTrialPackagesUri, WebUtility.UrlEncode(packageSku))))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<TrialPackageResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Updates an existing trial package.
    /// </summary>
    /// <param name="packageSku">The SKU for the package being updated.</param>
    /// <param name="model">The model specifying the update.</param>
    /// <returns>The task representing the package that was updated.</returns>
    public Task<TrialPackageResultModel> UpdateTrialPackageAsync(string packageSku, TrialPackageUpdateModel model)
    {
      return this.UpdateTrialPackageAsync(packageSku, model, CancellationToken.None);
    }

    /// <summary>
    /// Updates an existing trial package.
    /// </summary>
    /// <param name="packageSku">The SKU for the package being updated.</param>
    /// <param name="model">The model specifying the update.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the package that was updated.</returns>
    public async Task<TrialPackageResultModel> UpdateTrialPackageAsync(string packageSku, TrialPackageUpdateModel model,
        CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(packageSku, nameof(packageSku));
      ThrowIfNull(model, nameof(model));

      using (
          var response = await
              SendAsync(
                      () => this.RawPutJsonAsync(cancellationToken, ItemUri(BaseTrialPackagesUri, WebUtility.UrlEncode(packageSku)), model))
                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<TrialPackageResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Deletes an existing trial package.
    /// </summary>
    /// <param name="packageSku">The SKU for the package being deleted.</param>
    /// <returns>The task representing the operation.</returns>
    public Task DeleteTrialPackageAsync(string packageSku)
    {
      return this.DeleteTrialPackageAsync(packageSku, CancellationToken.None);
    }

    /// <summary>
    /// Deletes an existing trial package.
    /// </summary>
    /// <param name="packageSku">The SKU for the package being deleted.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the operation.</returns>
    public async Task DeleteTrialPackageAsync(string packageSku, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(packageSku, nameof(packageSku));

      using (
          var response = await
              SendAsync(
                      () => this.RawDeleteAsync(cancellationToken, ItemUri(BaseTrialPackagesUri, WebUtility.UrlEncode(packageSku))))
                  .ConfigureAwait(false))
      {
        // The body is read only so that a malformed response still raises an error.
        await this.ReadContentAsync<bool>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Triggers a batch index operation for the specified id
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    public Task<string> IndexEntitlementBatchAsync(string id)
    {
      return this.IndexEntitlementBatchAsync(id, CancellationToken.None);
    }

    /// <summary>
    /// Triggers a batch index operation for the specified id
    /// </summary>
    /// <param name="id"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async Task<string> IndexEntitlementBatchAsync(string id, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(id, nameof(id));

      // The PUT with an empty body starts indexing. The response body is read as a string.
      using (var response = await SendAsync(
                                      () => this.RawPutJsonAsync(
                                          cancellationToken,
                                          ItemUri(BatchEntitlementsUri, WebUtility.UrlEncode(id)),
                                          string.Empty))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<string>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Updates the specified entitlement
    /// </summary>
    /// <param name="id"></param>
    /// <param name="model"></param>
    /// <returns></returns>
    public async Task<EntitlementResultModel> UpdateEntitlementAsync(string id, EntitlementUpdateModel model)
    {
      return await this.UpdateEntitlementAsync(id, model, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Updates the specified entitlement
    /// </summary>
    /// <param name="id"></param>
    /// <param name="model"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async Task<EntitlementResultModel> UpdateEntitlementAsync(string id, EntitlementUpdateModel model,
        CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(id, nameof(id));
      ThrowIfNull(model, nameof(model));

      using (
          var response = await
              SendAsync(
                      () =>
                          this.RawPutJsonAsync(cancellationToken, ItemUri(BaseEntitlementsUri, WebUtility.UrlEncode(id)), model))
                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<EntitlementResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Triggers a sweep of all entitlements that have been recently changed.
    /// </summary>
    /// <returns>The task representing the operation.</returns>
    public Task RefreshEntitlementsAsync()
    {
      return this.RefreshEntitlementsAsync(CancellationToken.None);
    }

    /// <summary>
    /// Triggers a sweep of all entitlements that have been expired.
    /// </summary>
    /// <returns></returns>
    public Task ExpireEntitlementsAsync()
    {
      return this.ExpireEntitlementsAsync(CancellationToken.None);
    }

    /// <summary>
    /// Triggers a sweep of all entitlements that have been recently changed.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the operation.</returns>
    public async Task RefreshEntitlementsAsync(CancellationToken cancellationToken)
    {
      using (await SendAsync(
                                      () => this.RawPostJsonAsync(cancellationToken, EntitlementsRefreshUri, string.Empty))
                                  .ConfigureAwait(false))
      {
      }
    }

    /// <summary>
    /// Triggers a sweep of all entitlements that have expired.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns></returns>
    public async Task ExpireEntitlementsAsync(CancellationToken cancellationToken)
    {
      using (await SendAsync(
                                      () => this.RawPostJsonAsync(cancellationToken, EntitlementsExpireUri, string.Empty))
                                  .ConfigureAwait(false))
      {
      }
    }

    /// <summary>
    /// Triggers a run of all the stored and failed entitlements for a specific service.
    /// </summary>
    /// <param name="service"></param>
    /// <returns></returns>
    public Task ProcessStoredEntitlementsAsync(string service)
    {
      return this.ProcessStoredEntitlementsAsync(service, CancellationToken.None);
    }

    /// <summary>
    /// Triggers a run of all the stored and failed entitlements for a specific service.
    /// </summary>
    /// <param name="service"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async Task ProcessStoredEntitlementsAsync(string service, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(service, nameof(service));

      using (
          await SendAsync(
                        () =>
                            this.RawPostJsonAsync(cancellationToken, EntitlementsProcessUri + @"/stored/" + service,
                                string.Empty))
                    .ConfigureAwait(false))
      {
      }
    }

    /// <summary>
    ///Triggers a sweep of all the production trials that have expired.
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async Task ExpireProductionEntitlementsAsync(CancellationToken cancellationToken)
    {
      using (
          await SendAsync(() =>
              this.RawPostJsonAsync(cancellationToken, ProductionEntitlementsExpireUri,
                  string.Empty))
              .ConfigureAwait(false))
      {
      }
    }

    /// <summary>
    /// Send expiration notifications for the specified entitlement
    /// </summary>
    public async Task SendExpirationNotificationsAsync(string id, CancellationToken cancellationToken = default)
    {
        ThrowIfNullOrEmpty(id, nameof(id));

        using (await SendAsync(
                                        () => this.RawPostJsonAsync(cancellationToken, EntitlementsExpireUri+"/"+id, string.Empty))
                                    .ConfigureAwait(false))
        {

        }
    }

    /// <summary>
    /// Cleans up the entitlement events that were fired during order processing
    /// </summary>
    public async Task CleanUpEntitlementEventsAsync(CancellationToken cancellationToken = default)
    {
        using (await SendAsync(
                                        () => this.RawPostJsonAsync(cancellationToken, EntitlementsEventsCleanUpUri, string.Empty))
                                    .ConfigureAwait(false))
        {

        }
    }

  /// <summary>
    /// Triggers a sweep of all entitlements that are trial entitlements and sends notifications.
    /// </summary>
    /// <returns>The task representing the operation.</returns>
    public Task<TrialNotificationsResults> GetTrialNotificationsAsync()
    {
      return this.GetTrialNotificationsAsync(CancellationToken.None);
    }

    /// <summary>
    /// Triggers a sweep of all entitlements that are trial entitlements and sends notifications.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the operation.</returns>
    public async Task<TrialNotificationsResults> GetTrialNotificationsAsync(CancellationToken cancellationToken)
    {
      // This GET reads the trial notification results. SendTrialNotificationsAsync posts to the
      // same path.
      using (var response = await SendAsync(
                                      () => this.RawGetAsync(cancellationToken, EntitlementsTrialNotificationsUri))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<TrialNotificationsResults>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Triggers a sweep of all entitlements that are trial entitlements and sends notifications.
    /// </summary>
    /// <returns>The task representing the operation.</returns>
    public Task SendTrialNotificationsAsync()
    {
      return this.SendTrialNotificationsAsync(CancellationToken.None);
    }

    /// <summary>
    /// Triggers a sweep of all entitlements that are trial entitlements and sends notifications.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the operation.</returns>
    public async Task SendTrialNotificationsAsync(CancellationToken cancellationToken)
    {
      using (await SendAsync(
                                      () => this.RawPostJsonAsync(cancellationToken, EntitlementsTrialNotificationsUri, string.Empty))
                                  .ConfigureAwait(false))
      {
      }
    }

    /// <summary>
    /// Retry all failed entitlements.
    /// </summary>
    /// <returns></returns>
    public Task<EntitlementsResultModel> RetryEntitlementsAsync()
    {

      return this.RetryEntitlementsAsync(CancellationToken.None);
    }

    /// <summary>
    /// Retry all failed entitlements.
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async Task<EntitlementsResultModel> RetryEntitlementsAsync(CancellationToken cancellationToken)
    {
      using (var response = await SendAsync(
                                                () => this.RawPostJsonAsync(cancellationToken, EntitlementsRetryUri, string.Empty))
                                            .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<EntitlementsResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves a requested service state.
    /// </summary>
    /// <param name="serviceName">The name for the service.</param>
    /// <returns>The task representing the result.</returns>
    public Task<ServiceStateResultModel> GetServiceStateAsync(string serviceName)
    {
      return this.GetServiceStateAsync(serviceName, CancellationToken.None);
    }

    /// <summary>
    /// Retrieves a requested service state.
    /// </summary>
    /// <param name="serviceName">The name for the service.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result.</returns>
    public async Task<ServiceStateResultModel> GetServiceStateAsync(string serviceName, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(serviceName, nameof(serviceName));

      using (var response = await SendAsync(
                                      () => this.RawGetAsync(cancellationToken, ItemUri(BaseServiceStatesUri, serviceName)))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<ServiceStateResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves a list of services.
    /// </summary>
    /// <returns>The task representing the result.</returns>
    public Task<ServiceStatesResultModel> GetServiceStatesAsync()
    {
      return this.GetServiceStatesAsync(CancellationToken.None);
    }

    /// <summary>
    /// Retrieves a list of services.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result.</returns>
    public async Task<ServiceStatesResultModel> GetServiceStatesAsync(CancellationToken cancellationToken)
    {
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, BaseServiceStatesUri)).ConfigureAwait(false))
      {
        return await this.ReadContentAsync<ServiceStatesResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves a list of services.
    /// </summary>
    /// <returns>The task representing the result.</returns>
    public Task<CustomersServicesStateModel> GetCustomersServiceStatesAsync(string[] customers)
    {
        return this.GetCustomersServiceStatesAsync(customers, CancellationToken.None);
    }

    /// <summary>
    /// Retrieves a list of services.
    /// </summary>
    /// <param name="customers">Names of customers.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result.</returns>
    public async Task<CustomersServicesStateModel> GetCustomersServiceStatesAsync(string[] customers, CancellationToken cancellationToken)
    {
        // A null array throws immediately. The ids are joined with commas into a single "ids"
        // query value.
        var param = new KeyValuePair<string, string>("ids", string.Join(",", customers ?? throw new ArgumentNullException(nameof(customers))));
        using (
            var response = await SendAsync(() => this.RawGetAsync(cancellationToken, BaseServiceStatesUri, param))
                                    .ConfigureAwait(false))
        {
            return await this.ReadContentAsync<CustomersServicesStateModel>(response, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Triggers a sweep of all customers and refreshes the entitlements. 
    /// </summary>
    /// <param name="model">Request model controls how many customers to refresh</param>
    /// <returns>The task representing the operation.</returns>
    public Task <EntitlementRefreshResultModel> RefreshAllEntitlements(EntitlementRefreshRequestModel model)
    {
        return RefreshAllEntitlements(model, System.Threading.CancellationToken.None);
    }

    /// <summary>
    /// Triggers a sweep of all customers and refreshes the entitlements.
    /// </summary>
    /// <param name="model">Request model controls how many customers to refresh</param>
    /// <param name="cancellationToken"></param>
    /// <returns>The task representing the operation.</returns>
    public async Task<EntitlementRefreshResultModel> RefreshAllEntitlements(EntitlementRefreshRequestModel model, CancellationToken cancellationToken)
    {
        if (model == null) {
            throw new ArgumentNullException(nameof(model));
        }

        // Take must be between 0 and 1000 inclusive. Out-of-range values are rejected before any
        // request is sent, so a Take of 1001 throws here.
        if (model.Take < 0 || model.Take > 1000) {
            throw new ArgumentOutOfRangeException(nameof(model.Take), model.Take, @"Take must be between 0 and 1000 inclusive.");
        }

        // The query key is the property name "Take", and its value is formatted with the current
        // culture's integer ToString.
        KeyValuePair<string, string>[] uriParameters = new[] { new KeyValuePair<string, string>(nameof(model.Take), model.Take.ToString()) };

        // The POST has an empty string body. The refresh is driven only by the Take query
        // parameter.
        using (var response = await SendAsync(() => this.RawPostJsonAsync(cancellationToken, AllEntitlementsRefreshUri, string.Empty, uriParameters)).ConfigureAwait(false))
        {
            return await this.ReadContentAsync<EntitlementRefreshResultModel>(response, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Updates the end date of the specified entitlements
    /// </summary>
    /// <param name="model"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    internal async Task<IList<EntitlementResultModel>> UpdateEndDateAsync(EndDateUpdateModel model,
        CancellationToken cancellationToken)
    {
      ThrowIfNull(model, nameof(model));

      using (
          var response = await
              SendAsync(() => this.RawPutJsonAsync(cancellationToken, EntitlementsUpdateEndDateUri, model))
                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<IList<EntitlementResultModel>>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Updates the sync entitlements
    /// </summary>
    /// <param name="model"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    internal async Task<IList<EntitlementResultModel>> UpdateSyncEntitlement(EntitlementUpdateSyncModel model,
        CancellationToken cancellationToken)
    {
        ThrowIfNull(model, nameof(model));

        using (
            var response = await
                SendAsync(() => this.RawPutJsonAsync(cancellationToken, BaseEntitlementsUri, model))
                    .ConfigureAwait(false))
        {
            return await this.ReadContentAsync<IList<EntitlementResultModel>>(response, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Onboarded multiple customers
    /// </summary>
    /// <returns></returns>
    public async Task OnboardedCustomerByEntitlementsAsync()
    {
        await OnboardedCustomerByEntitlementsAsync(CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Onboarded multiple customers
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    public async Task OnboardedCustomerByEntitlementsAsync(CancellationToken cancellationToken)
    {
        // The PUT is sent with no content and with a default key/value pair as its parameter.
        using (await SendAsync(
            () => this.RawPutAsync(cancellationToken, OnboardCustomersByEntitlementsUri, null, new KeyValuePair<string, string>()))
            .ConfigureAwait(false))
        {
        }
    }

    /// <summary>
    /// Creates an available package that will appear in the download page.
    /// </summary>
    /// <param name="package">The package metadata that is being advertised to the user.</param>
    /// <returns>The task representing the package that was requested to be made available to a customer.</returns>
    public Task<TrialPackageResultModel> CreatePackageTemplateAsync(TrialPackageCreateModel package)
    {
        return this.CreatePackageTemplateAsync(package, CancellationToken.None);
    }

    /// <summary>
    /// Creates an available package that will appear in the download page.
    /// </summary>
    /// <param name="package">The package metadata that is being advertised to the user.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the package that was requested to be advertised.</returns>
    public Task<TrialPackageResultModel> CreatePackageTemplateAsync(TrialPackageCreateModel package, CancellationToken cancellationToken)
    {
        ThrowIfNull(package, nameof(package));
        return this.Post<TrialPackageCreateModel, TrialPackageResultModel>(AvailablePackagesUri, package, cancellationToken);
    }

    /// <summary>
    /// Retrieves all available packages for download in the download page.
    /// </summary>
    /// <returns>The task representing the packages that were requested.</returns>
    public Task<TrialPackagesResultModel> GetAllPackageTemplatesAsync()
    {
        return this.GetAllPackageTemplatesAsync(CancellationToken.None);
    }

    /// <summary>
    /// Retrieves all available packages for download in the download page.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the package that was requested.</returns>
    public Task<TrialPackagesResultModel> GetAllPackageTemplatesAsync(CancellationToken cancellationToken)
    {
        return Get<TrialPackagesResultModel>(AvailablePackagesUri, cancellationToken);
    }

    /// <summary>
    /// Retrieves an available package for download in the download page.
    /// </summary>
    /// <param name="packageSku">The package identifier for the package.</param>
    /// <returns>The task representing the package that was requested.</returns>
    public Task<TrialPackageResultModel> GetPackageTemplateAsync(string packageSku)
    {
        return this.GetPackageTemplateAsync(packageSku, CancellationToken.None);
    }

    /// <summary>
    /// Retrieves an available package that was previously advertised.
    /// </summary>
    /// <param name="packageSku">package SKU</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the package that was requested.</returns>
    public Task<TrialPackageResultModel> GetPackageTemplateAsync(string packageSku, CancellationToken cancellationToken)
    {
        ThrowIfNullOrEmpty(packageSku, nameof(packageSku));
        // Template SKUs are used unencoded, unlike the trial package SKUs.
        return Get<TrialPackageResultModel>(ItemUri(AvailablePackagesUri, packageSku), cancellationToken);
    }

    /// <summary>
    /// Updates a package template
    /// </summary>
    /// <param name="packageSku">The SKU for the package being updated.</param>
    /// <param name="update">The update request.</param>
    /// <returns>The task representing the package that was updated.</returns>
    public Task<TrialPackageResultModel> UpdatePackageTemplateAsync(string packageSku, TrialPackageUpdateModel update)
    {
        return UpdatePackageTemplateAsync(packageSku, update, CancellationToken.None);
    }

    /// <summary>
    /// Updates a package template
    /// </summary>
    /// <param name="packageSku">The SKU for the package being updated.</param>
    /// <param name="update">The update request.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the package that was updated.</returns>
    public Task<TrialPackageResultModel> UpdatePackageTemplateAsync(string packageSku, TrialPackageUpdateModel update, CancellationToken cancellationToken)
    {
        ThrowIfNullOrEmpty(packageSku, nameof(packageSku));
        ThrowIfNull(update, nameof(update));
        return Put<TrialPackageUpdateModel, TrialPackageResultModel>(ItemUri(AvailablePackagesUri, packageSku), update, cancellationToken);
    }

    /// <summary>
    /// Deletes an existing package template.
    /// </summary>
    /// <param name="packageSku">The SKU for the package being deleted.</param>
    /// <returns>The task representing the operation.</returns>
    public Task<bool> DeletePackageTemplateAsync(string packageSku)
    {
        return this.DeletePackageTemplateAsync(packageSku, CancellationToken.None);
    }

    /// <summary>
    /// Deletes an existing package template.
    /// </summary>
    /// <param name="packageSku">The SKU for the package being deleted.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the operation.</returns>
    public Task<bool> DeletePackageTemplateAsync(string packageSku, CancellationToken cancellationToken)
    {
        ThrowIfNullOrEmpty(packageSku, nameof(packageSku));
        return Delete<bool>(ItemUri(AvailablePackagesUri, packageSku), cancellationToken);
    }

    /// <summary>
    /// Gets a vanity url corresponding to a vanity url or onboarding id.
    /// </summary>
    /// <remarks>Obsolete. Use GetOnboardingAsync instead.</remarks>
    /// <param name="id">Vanity url or onboarding id</param>
    /// <returns>The task representing the result of the operation.</returns>
    [Obsolete]
    public Task<GetVanityUrlModel> GetVanityUrlAsync(string id)
    {
      return this.GetVanityUrlAsync(id, null, CancellationToken.None);
    }

    /// <summary>
    /// Gets a vanity url corresponding to a vanity url or onboarding id.
    /// </summary>
    /// <remarks>Obsolete. Use GetOnboardingAsync instead.</remarks>
    /// <param name="id">Vanity url or onboarding id</param>
    /// <param name="onboarding">onboarding id</param>
    /// <returns>The task representing the result of the operation.</returns>
    [Obsolete]
    public Task<GetVanityUrlModel> GetVanityUrlAsync(string id, string onboarding)
    {
      return this.GetVanityUrlAsync(id, onboarding, CancellationToken.None);
    }

    /// <summary>
    /// Gets a vanity url corresponding to a vanity url or onboarding id.
    /// </summary>
    /// <remarks>Obsolete. Use GetOnboardingAsync instead.</remarks>
    /// <param name="id">Vanity url or onboarding id</param>
    /// <param name="onboarding">onboarding id</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the operation.</returns>
    [Obsolete]
    public async Task<GetVanityUrlModel> GetVanityUrlAsync(string id, string onboarding, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(id, nameof(id));
      // Vanity ids are not URL-encoded here, and the onboarding parameter is added only when it is
      // non-empty.
      var queryParams = new List<KeyValuePair<string, string>>() { Pairing.Of("id", id) };

      if (!string.IsNullOrEmpty(onboarding))
      {
        queryParams.Add(Pairing.Of("onboarding", onboarding));
      }

      using (
          var response = await
              SendAsync(() => this.RawGetAsync(cancellationToken, BaseVanityUrlUri, queryParams.ToArray()))
                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<GetVanityUrlModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Creates a new customer.
    /// </summary>
    /// <param name="customer">Customer to be created</param>
    /// <returns>The task representing the result of the operation.</returns>
    public Task<CustomerCreateResult> CreateCustomerAsync(CustomerCreateModel customer)
    {
      return this.CreateCustomerAsync(customer, CancellationToken.None);
    }

    /// <summary>
    /// Creates a new customer.
    /// </summary>
    /// <param name="customer">Customer to be created</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<CustomerCreateResult> CreateCustomerAsync(CustomerCreateModel customer, CancellationToken cancellationToken)
    {
      // Delegates to the session variant and drops the consistency token.
      var response = await CreateCustomerWithSessionAsync(customer, cancellationToken).ConfigureAwait(false);
      return response.Response;
    }

    /// <summary>
    /// Creates a new customer.
    /// </summary>
    /// <param name="customer">Customer to be created</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<ExtendedResponse<CustomerCreateResult>> CreateCustomerWithSessionAsync(CustomerCreateModel customer, CancellationToken cancellationToken)
    {
        ThrowIfNull(customer, nameof(customer));

        using (
            var response = await
                SendAsync(() => this.RawPostJsonAsync(cancellationToken, BaseCustomersUri, customer))
                    .ConfigureAwait(false))
        {
            return await this.ReadContentWithTokenAsync<CustomerCreateResult>(response, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Update a customer identified by its id.
    /// </summary>
    /// <param name="customerId">Customer Id</param>
    /// <param name="customerUpdateModel">Customer model to include the data to be updated</param>
    /// <returns>The task representing the result of the operation</returns>
    public Task<CustomerModel> UpdateCustomerAsync(string customerId, CustomerUpdateModel customerUpdateModel)
    {
      return this.UpdateCustomerAsync(customerId, customerUpdateModel, CancellationToken.None);
    }

    /// <summary>
    /// Update a customer identified by its id.
    /// </summary>
    /// <param name="customerId">Customer Id</param>
    /// <param name="customerUpdateModel">Customer model to include the data to be updated</param>
    /// <param name="cancellationToken">The Cancellation token for the request</param>
    /// <returns>The task representing the result of the operation</returns>
    public async Task<CustomerModel> UpdateCustomerAsync(
      string customerId, CustomerUpdateModel customerUpdateModel, CancellationToken cancellationToken)
    {
        var response = await UpdateCustomerWithSessionAsync(customerId, customerUpdateModel, cancellationToken).ConfigureAwait(false);
        return response.Response;
    }

    /// <summary>
    /// Update a customer identified by its id.
    /// </summary>
    /// <param name="customerId">Customer Id</param>
    /// <param name="customerUpdateModel">Customer model to include the data to be updated</param>
    /// <param name="cancellationToken">The Cancellation token for the request</param>
    /// <param name="sessionConsistencyToken">customer session consistency token</param>
    /// <returns>The task representing the result of the operation</returns>
    public async Task<ExtendedResponse<CustomerModel>> UpdateCustomerWithSessionAsync(string customerId, CustomerUpdateModel customerUpdateModel,
      CancellationToken cancellationToken, string sessionConsistencyToken = null)
    {
        // Only null is checked, so an empty id gives "customers/" with no item.
        ThrowIfNull(customerId, "customer");
        ThrowIfNull(customerUpdateModel, nameof(customerUpdateModel));

        // The token applies to this client from here on, not just to this request.
        SetConsistencyToken(sessionConsistencyToken);

        // The id is interpolated unencoded into the path.
        string uri = $"{BaseCustomersUri}/{customerId}";
        using (var response = await SendAsync(() => this.RawPutJsonAsync(cancellationToken, uri, customerUpdateModel))
                                    .ConfigureAwait(false))
        {
            return await this.ReadContentWithTokenAsync<CustomerModel>(response, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Gets a customer.
    /// </summary>
    /// <returns>The task representing the result of the operation.</returns>
    public Task<GetCustomersModel> GetCustomersAsync()
    {
      return this.GetCustomersAsync(CustomerFilter.None, CancellationToken.None);
    }

    /// <summary>
    /// Gets a customer.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public Task<GetCustomersModel> GetCustomersAsync(CancellationToken cancellationToken)
    {
      return this.GetCustomersAsync(CustomerFilter.None, cancellationToken);
    }

    /// <summary>
    /// Gets a customer.
    /// </summary>
    /// <param name="filter">The filter for the request.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public Task<GetCustomersModel> GetCustomersAsync(CustomerFilter filter)
    {
      return this.GetCustomersAsync(filter, CancellationToken.None);
    }

    /// <summary>
    /// Gets a customer using the specified filter.
    /// </summary>
    /// <param name="filter">The filter for the request.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="sessionConsistencyToken">The session consistency token for the request.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<GetCustomersModel> GetCustomersAsync(CustomerFilter filter, CancellationToken cancellationToken, string sessionConsistencyToken = null)
    {
      SetConsistencyToken(sessionConsistencyToken);

      using (var response = await SendAsync(
          () => this.RawGetAsync(cancellationToken, BaseCustomersUri, filter.ToParameters()))
          .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<GetCustomersModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Gets a customer info.
    /// </summary>
    /// <param name="ids">Array of Ids</param>
    /// <returns>The task representing the result of the operation.</returns>
    public Task<GetCustomersModel> LookUpCustomersAsync(string[] ids)
    {
      return this.LookUpCustomersAsync(ids, CancellationToken.None);
    }

    /// <summary>
    /// Gets a customer info.
    /// </summary>
    /// <param name="ids">Array of Ids</param>
    /// <param name="cancellationToken">The cancellation token for the request</param>
    /// <param name="sessionConsistencyToken">The session consistency token for the request</param>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<GetCustomersModel> LookUpCustomersAsync(string[] ids, CancellationToken cancellationToken, string sessionConsistencyToken = null)
    {
      ThrowIfNull(ids, nameof(ids));
      // The request needs at least one id. An empty array would otherwise produce no chunks and an
      // empty result without calling the server.
      ThrowIfInvalid(ids.Length < 1, nameof(ids), "At least one customer id should be specified for customer lookup.");
      // Null or empty ids are rejected up front, because string.Join would turn them into empty
      // entries in the comma-separated list.
      ThrowIfInvalid(ids.Any(string.IsNullOrEmpty), nameof(ids), "One or more customer ids specified were null or empty.");

      // Lookups are sent in chunks of 15 ids and run concurrently, which keeps each query string
      // short. The results are gathered in chunk order.
      var customerResults = (await Task.WhenAll(
          Partition(ids, 15).Select(x =>
                LookUpCustomersCore(x, cancellationToken, sessionConsistencyToken))).ConfigureAwait(false)).ToList();
      // The results are flattened into one model. Count is the sum of the chunk counts. NextToken
      // is always empty because every id has already been queried.
      return new GetCustomersModel
      {
        Count = customerResults.Sum(x => x.Count),
        Items = customerResults.SelectMany(x => x.Items).ToList(),
        NextToken = string.Empty
      };
    }

    /// <summary>
    /// Splits the source into consecutive chunks of up to size items. For example, 40 ids with size
    /// 15 give chunks of 15, 15 and 10. An empty source yields no chunks.
    /// </summary>
    private static IEnumerable<IEnumerable<T>> Partition<T>(IEnumerable<T> source, int size)
    {
      var skip = 0;
      // The source is materialized once, so each Skip/Take does not re-enumerate a lazy source.
      var sourceList = source.ToList();
      while (skip < sourceList.Count)
      {
        // Each chunk is a lazy Skip/Take over the materialized list. It is evaluated when the
        // consumer enumerates it, which here happens inside the string.Join of the lookup.
        yield return sourceList.Skip(skip).Take(size);
        skip += size;
      }
    }

    /// <summary>
    /// Gets a customer by its organization id.
    /// </summary>
    /// <param name="orgId">The organization id.</param>
    /// <param name="ignoreNotFound">Whether a missing customer yields null instead of an error.</param>
    /// <returns>The task representing the customer.</returns>
    public async Task<GetCustomerModel> GetCustomerByOrgIdAsync(string orgId, bool ignoreNotFound = false)
    {
      return await this.GetCustomerByOrgIdAsync(orgId, CancellationToken.None, ignoreNotFound, null).ConfigureAwait(false);
    }

    /// <summary>
    /// Gets a customer by its organization id.
    /// </summary>
    /// <param name="orgId">The organization id.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="ignoreNotFound">Whether a missing customer yields null instead of an error.</param>
    /// <param name="sessionConsistencyToken">The session consistency token for the request.</param>
    /// <returns>The task representing the customer.</returns>
    public async Task<GetCustomerModel> GetCustomerByOrgIdAsync(string orgId, CancellationToken cancellationToken, bool ignoreNotFound = false, string sessionConsistencyToken = null)
    {
      ThrowIfNull(orgId, nameof(orgId));

      SetConsistencyToken(sessionConsistencyToken);

      // The org id is URL-encoded and placed in the path segment as "orgId=<value>", not as a
      // query string.
      var requestUri = UriHelper.BuildUri(BaseCustomersUri + "/orgId=" + WebUtility.UrlEncode(orgId));
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, requestUri), ignoreNotFound)
                                  .ConfigureAwait(false))
      {
        if (response == null)
        {
          return null;
        }

        return await this.ReadContentAsync<GetCustomerModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Gets a universal customer by its organization id.
    /// </summary>
    /// <param name="orgId">The organization id.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="ignoreNotFound">Whether a missing customer yields null instead of an error.</param>
    /// <returns>The task representing the customer.</returns>
    public async Task<UniversalCustomerModel> GetUniversalCustomerByOrgIdAsync(string orgId, CancellationToken cancellationToken, bool ignoreNotFound = false)
    {
      ThrowIfNull(orgId, nameof(orgId));

      // Unlike the lookup above, the universal endpoint takes orgId as a real query string.
      var requestUri = UriHelper.BuildUri(BaseCustomersUri + "/universal?orgId=" + WebUtility.UrlEncode(orgId));
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, requestUri), ignoreNotFound)
                                  .ConfigureAwait(false))
      {
        if (response == null)
        {
          return null;
        }

        return await this.ReadContentAsync<UniversalCustomerModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Gets the customer that placed the specified order.
    /// </summary>
    /// <param name="orderId">The order id.</param>
    /// <returns>The task representing the customer.</returns>
    public Task<GetCustomerModel> GetCustomerByOrderIdAsync(string orderId)
    {
      return this.GetCustomerByOrderIdAsync(orderId, CancellationToken.None);
    }

    /// <summary>
    /// Gets the customer that placed the specified order.
    /// </summary>
    /// <param name="orderId">The order id.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the customer.</returns>
    public async Task<GetCustomerModel> GetCustomerByOrderIdAsync(string orderId, CancellationToken cancellationToken)
    {
      ThrowIfNull(orderId, nameof(orderId));

      // The order id is encoded because it forms part of the path, for example
      // "orders/<id>/customer".
      var requestUri = UriHelper.BuildUri(BaseOrdersUri + "/" + WebUtility.UrlEncode(orderId) + "/customer");
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, requestUri))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<GetCustomerModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Gets the information of a customer.
    /// </summary>
    /// <param name="id">The customer id.</param>
    /// <returns>The task representing the customer information.</returns>
    public async Task<CustomerInformationModel> GetCustomerInformationByIdAsync(string id)
    {
      return await this.GetCustomerInformationByIdAsync(id, CancellationToken.None, null).ConfigureAwait(false);
    }

    /// <summary>
    /// Gets the information of a customer.
    /// </summary>
    /// <param name="id">The customer id.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="sessionConsistencyToken">The session consistency token for the request.</param>
    /// <returns>The task representing the customer information.</returns>
    public async Task<CustomerInformationModel> GetCustomerInformationByIdAsync(string id, CancellationToken cancellationToken, string sessionConsistencyToken = null)
    {
      ThrowIfNull(id, nameof(id));

      SetConsistencyToken(sessionConsistencyToken);

      // The id is appended without encoding, so it is expected to be path-safe already.
      var requestUri = UriHelper.BuildUri(BaseCustomersUri + "/information/" + id);
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, requestUri))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<CustomerInformationModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Gets the customers of the current caller.
    /// </summary>
    /// <returns>The task representing the customers.</returns>
    public async Task<GetCustomersModel> GetCurrentCustomersAsync()
    {
      return await this.GetCurrentCustomersAsync(RequestSettings.Empty, CancellationToken.None, null).ConfigureAwait(false);
    }

    /// <summary>
    /// Gets the customers of the current caller.
    /// </summary>
    /// <param name="requestSettings">The settings for the request.</param>
    /// <returns>The task representing the customers.</returns>
    public async Task<GetCustomersModel> GetCurrentCustomersAsync(RequestSettings requestSettings)
    {
      return await this.GetCurrentCustomersAsync(requestSettings, CancellationToken.None, null).ConfigureAwait(false);
    }

    /// <summary>
    /// Gets the customers of the current caller.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the customers.</returns>
    public async Task<GetCustomersModel> GetCurrentCustomersAsync(CancellationToken cancellationToken)
    {
      return await this.GetCurrentCustomersAsync(RequestSettings.Empty, cancellationToken, null).ConfigureAwait(false);
    }

    /// <summary>
    /// Gets the customers of the current caller.
    /// </summary>
    /// <param name="requestSettings">The settings for the request.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="sessionConsistencyToken">The session consistency token for the request.</param>
    /// <returns>The task representing the customers.</returns>
    public async Task<GetCustomersModel> GetCurrentCustomersAsync(RequestSettings requestSettings, CancellationToken cancellationToken, string sessionConsistencyToken = null)
    {
      var requestUri = UriHelper.BuildUri(BaseCustomersUri + "/current");
      // The token is added only to this request's settings, so the client-wide settings stay
      // untouched, unlike the other session overloads.
      requestSettings = SetConsistencyToken(requestSettings, sessionConsistencyToken);

      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, requestSettings, requestUri))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<GetCustomersModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Gets a customer.
    /// </summary>
    /// <param name="id">The customer id.</param>
    /// <param name="ignoreNotFound">Whether a missing customer yields null instead of an error.</param>
    /// <returns>The task representing the customer.</returns>
    public Task<GetCustomerModel> GetCustomerAsync(string id, bool ignoreNotFound = false)
    {
      return this.GetCustomerAsync(id, CancellationToken.None, ignoreNotFound);
    }

    /// <summary>
    /// Gets a customer.
    /// </summary>
    /// <param name="id">The customer id.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="ignoreNotFound">Whether a missing customer yields null instead of an error.</param>
    /// <returns>The task representing the customer.</returns>
    public async Task<GetCustomerModel> GetCustomerAsync(string id, CancellationToken cancellationToken, bool ignoreNotFound = false)
    {
      ThrowIfNullOrEmpty(id, nameof(id));

      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, ItemUri(BaseCustomersUri, id)), ignoreNotFound)
                                  .ConfigureAwait(false))
      {
        if (response == null)
        {
          return null;
        }

        return await this.ReadContentAsync<GetCustomerModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Gets a customer.
    /// </summary>
    /// <param name="id">The customer id.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="ignoreNotFound">Whether a missing customer yields null instead of an error.</param>
    /// <param name="sessionConsistencyToken">The session consistency token for the request.</param>
    /// <returns>The task representing the customer.</returns>
    public async Task<GetCustomerModel> GetCustomerAsync(string id, CancellationToken cancellationToken, bool ignoreNotFound = false, string sessionConsistencyToken = null)
    {
      ThrowIfNullOrEmpty(id, nameof(id));

      SetConsistencyToken(sessionConsistencyToken);

      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, ItemUri(BaseCustomersUri, id)), ignoreNotFound)
                                  .ConfigureAwait(false))
      {
        if (response == null)
        {
          return null;
        }

        return await this.ReadContentAsync<GetCustomerModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Updates a customer.
    /// </summary>
    /// <param name="id">The customer id.</param>
    /// <param name="update">The update for the customer.</param>
    /// <returns>The task representing the updated customer.</returns>
    public Task<GetCustomerModel> UpdateCustomerAsync(string id, UpdateCustomerModel update)
    {
      return this.UpdateCustomerAsync(id, update, CancellationToken.None);
    }

    /// <summary>
    /// Updates a customer.
    /// </summary>
    /// <param name="id">The customer id.</param>
    /// <param name="update">The update for the customer.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the updated customer.</returns>
    public async Task<GetCustomerModel> UpdateCustomerAsync(string id, UpdateCustomerModel update, CancellationToken cancellationToken)
    {
      // There are no argument checks. A null id gives "customers/", and a null update is sent as
      // is.
      using (var response = await SendAsync(() => this.RawPutJsonAsync(cancellationToken, ItemUri(BaseCustomersUri, id), update))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<GetCustomerModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Deletes a customer.
    /// </summary>
    /// <param name="id">The customer id.</param>
    /// <param name="force">Whether the deletion is forced.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public Task<bool> DeleteCustomerAsync(string id, bool force = false)
    {
      return this.DeleteCustomerAsync(id, CancellationToken.None, force);
    }

    /// <summary>
    /// Deletes a customer.
    /// </summary>
    /// <param name="id">The customer id.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="force">Whether the deletion is forced.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<bool> DeleteCustomerAsync(string id, CancellationToken cancellationToken, bool force = false)
    {
      // Passes a null token. The base method still calls SetConsistencyToken, which sets a null
      // header.
      var response = await DeleteCustomerWithSessionAsync(id, cancellationToken, force, null).ConfigureAwait(false);
      return response.Response;
    }

    /// <summary>
    /// Deletes a customer.
    /// </summary>
    /// <param name="id">The customer id.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="force">Whether the deletion is forced.</param>
    /// <param name="sessionConsistencyToken">The session consistency token for the request.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<ExtendedResponse<bool>> DeleteCustomerWithSessionAsync(string id, CancellationToken cancellationToken, bool force = false, string sessionConsistencyToken = null)
    {
      ThrowIfNullOrEmpty(id, nameof(id));

      // The token goes into the client-wide settings before sending, so it also applies to later
      // calls on this client.
      SetConsistencyToken(sessionConsistencyToken);

      // The flag is formatted with bool.ToString, so the query reads force=True or force=False
      // with a capital letter, unlike the lower-cased finish flag.
      var requestUri = UriHelper.BuildUri(string.Format("{0}/{1}?force={2}", BaseCustomersUri, id, force));
      using (var response = await SendAsync(() => this.RawDeleteAsync(cancellationToken, requestUri))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentWithTokenAsync<bool>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Onboards the pending customers.
    /// </summary>
    /// <returns>The task representing the operation.</returns>
    public async Task OnboardCustomersAsync()
    {
      await this.OnboardCustomersAsync(CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Onboards the pending customers.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the operation.</returns>
    public async Task OnboardCustomersAsync(CancellationToken cancellationToken)
    {
      (await SendAsync(() => this.RawPutAsync(cancellationToken, OnboardCustomersUri, null, new KeyValuePair<string, string>()))
          .ConfigureAwait(false)).Dispose();
    }

    /// <summary>
    /// Retries the failed customer onboardings.
    /// </summary>
    /// <returns>The task representing the result of the retry.</returns>
    public async Task<OnboardingRetryResultModel> RetryCustomerOnboardingAsync()
    {
      return await this.RetryCustomerOnboardingAsync(CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Retries the failed customer onboardings.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the retry.</returns>
    public async Task<OnboardingRetryResultModel> RetryCustomerOnboardingAsync(CancellationToken cancellationToken)
    {
      var response = await RetryCustomerOnboardingWithSessionAsync(cancellationToken, null).ConfigureAwait(false);
      return response.Response;
    }

    /// <summary>
    /// Retries the failed customer onboardings.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="sessionConsistencyToken">The session consistency token for the request.</param>
    /// <returns>The task representing the result of the retry.</returns>
    public async Task<ExtendedResponse<OnboardingRetryResultModel>> RetryCustomerOnboardingWithSessionAsync(CancellationToken cancellationToken, string sessionConsistencyToken = null)
    {
      SetConsistencyToken(sessionConsistencyToken);

      // The empty-string body is serialized as JSON, and the retry covers every failed onboarding.
      using (var response = await SendAsync(() => this.RawPutJsonAsync(cancellationToken, CustomerOnboardingRetryUri, string.Empty))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentWithTokenAsync<OnboardingRetryResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retries the failed onboarding of a customer.
    /// </summary>
    /// <param name="customer">The customer.</param>
    /// <returns>The task representing the result of the retry.</returns>
    public async Task<OnboardingRetryResultModel> RetryCustomerOnboardingAsync(string customer)
    {
      return await this.RetryCustomerOnboardingAsync(customer, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Retries the failed onboarding of a customer.
    /// </summary>
    /// <param name="customer">The customer.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the retry.</returns>
    public async Task<OnboardingRetryResultModel> RetryCustomerOnboardingAsync(string customer, CancellationToken cancellationToken)
    {
      var response = await RetryCustomerOnboardingWithSessionAsync(customer, cancellationToken, null).ConfigureAwait(false);
      return response.Response;
    }

    /// <summary>
    /// Retries the failed onboarding of a customer.
    /// </summary>
    /// <param name="customer">The customer.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="sessionConsistencyToken">The session consistency token for the request.</param>
    /// <returns>The task representing the result of the retry.</returns>
    public async Task<ExtendedResponse<OnboardingRetryResultModel>> RetryCustomerOnboardingWithSessionAsync(string customer, CancellationToken cancellationToken, string sessionConsistencyToken = null)
    {
      SetConsistencyToken(sessionConsistencyToken);

      // A per-customer retry passes the customer, URL-encoded, in the "token" query parameter.
      using (var response = await SendAsync(
                                      () => this.RawPutJsonAsync(cancellationToken, CustomerOnboardingRetryUri, string.Empty, Pairing.Of("token", WebUtility.UrlEncode(customer))))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentWithTokenAsync<OnboardingRetryResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retries the failed customer deletions.
    /// </summary>
    /// <returns>The task representing the result of the retry.</returns>
    public async Task<OnboardingRetryResultModel> RetryCustomerDeleteAsync()
    {
      return await this.RetryCustomerDeleteAsync(CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Retries the failed customer deletions.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the retry.</returns>
    public async Task<OnboardingRetryResultModel> RetryCustomerDeleteAsync(CancellationToken cancellationToken)
    {
      var response = await RetryCustomerDeleteWithSessionAsync(cancellationToken, null).ConfigureAwait(false);
      return response.Response;
    }

    /// <summary>
    /// Retries the failed customer deletions.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="sessionConsistencyToken">The session consistency token for the request.</param>
    /// <returns>The task representing the result of the retry.</returns>
    public async Task<ExtendedResponse<OnboardingRetryResultModel>> RetryCustomerDeleteWithSessionAsync(CancellationToken cancellationToken, string sessionConsistencyToken = null)
    {
      SetConsistencyToken(sessionConsistencyToken);

      // Deletion retries use DELETE against the same "customers/retry" path that onboarding
      // retries reach with PUT.
      using (var response = await SendAsync(() => this.RawDeleteAsync(cancellationToken, CustomerDeleteRetryUri))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentWithTokenAsync<OnboardingRetryResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retries the failed deletion of a customer.
    /// </summary>
    /// <param name="customer">The customer.</param>
    /// <returns>The task representing the result of the retry.</returns>
    public async Task<OnboardingRetryResultModel> RetryCustomerDeleteAsync(string customer)
    {
      return await this.RetryCustomerDeleteAsync(customer, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Retries the failed deletion of a customer.
    /// </summary>
    /// <param name="customer">The customer.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the retry.</returns>
    public async Task<OnboardingRetryResultModel> RetryCustomerDeleteAsync(string customer, CancellationToken cancellationToken)
    {
      var response = await RetryCustomerDeleteWithSessionAsync(customer, cancellationToken, null).ConfigureAwait(false);
      return response.Response;
    }

    /// <summary>
    /// Retries the failed deletion of a customer.
    /// </summary>
    /// <param name="customer">The customer.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="sessionConsistencyToken">The session consistency token for the request.</param>
    /// <returns>The task representing the result of the retry.</returns>
    public async Task<ExtendedResponse<OnboardingRetryResultModel>> RetryCustomerDeleteWithSessionAsync(string customer, CancellationToken cancellationToken, string sessionConsistencyToken = null)
    {
      SetConsistencyToken(sessionConsistencyToken);

      // The customer is URL-encoded into the "token" query parameter.
      using (var response = await SendAsync(
                                      () => this.RawDeleteAsync(cancellationToken, CustomerDeleteRetryUri, Pairing.Of("token", WebUtility.UrlEncode(customer))))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentWithTokenAsync<OnboardingRetryResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Refreshes the compliance of the customers.
    /// </summary>
    /// <returns>The task representing the result of the refresh.</returns>
    public async Task<CustomerRefreshResult> RefreshCompliance()
    {
      return await this.RefreshCompliance(CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Refreshes the compliance of the customers.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the refresh.</returns>
    public async Task<CustomerRefreshResult> RefreshCompliance(CancellationToken cancellationToken)
    {
      // Null content sends the POST without a body.
      using (var response = await SendAsync(() => this.RawPostAsync(cancellationToken, ComplianceRefreshUri, (Func<HttpContent>)null))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<CustomerRefreshResult>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Resets the compliance refresh.
    /// </summary>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<bool> ResetCompliance()
    {
      return await this.ResetCompliance(CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Resets the compliance refresh.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<bool> ResetCompliance(CancellationToken cancellationToken)
    {
      using (var response = await SendAsync(() => this.RawPostAsync(cancellationToken, ComplianceResetUri, (Func<HttpContent>)null))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<bool>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Updates the B2 licensing status of a customer.
    /// </summary>
    /// <param name="id">The customer id.</param>
    /// <param name="b2Status">The licensing status.</param>
    /// <returns>The task representing the updated status.</returns>
    public async Task<CustomerB2LicensingStatusModel> UpdateB2Status(string id, CustomerB2LicensingStatusModel b2Status)
    {
      return await this.UpdateB2Status(id, b2Status, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Updates the B2 licensing status of a customer.
    /// </summary>
    /// <param name="id">The customer id.</param>
    /// <param name="b2Status">The licensing status.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the updated status.</returns>
    public async Task<CustomerB2LicensingStatusModel> UpdateB2Status(string id, CustomerB2LicensingStatusModel b2Status, CancellationToken cancellationToken)
    {
      var response = await UpdateB2StatusWithSession(id, b2Status, cancellationToken, null).ConfigureAwait(false);
      return response.Response;
    }

    /// <summary>
    /// Updates the B2 licensing status of a customer.
    /// </summary>
    /// <param name="id">The customer id.</param>
    /// <param name="b2Status">The licensing status.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="sessionConsistencyToken">The session consistency token for the request.</param>
    /// <returns>The task representing the updated status.</returns>
    public async Task<ExtendedResponse<CustomerB2LicensingStatusModel>> UpdateB2StatusWithSession(string id, CustomerB2LicensingStatusModel b2Status, CancellationToken cancellationToken, string sessionConsistencyToken = null)
    {
      SetConsistencyToken(sessionConsistencyToken);

      // The id fills the {0} placeholder unencoded, giving "customers/<id>/b2status".
      using (var response = await SendAsync(() => this.RawPutJsonAsync(cancellationToken, string.Format(B2StatusUri, id), b2Status))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentWithTokenAsync<CustomerB2LicensingStatusModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Updates the details of a customer.
    /// </summary>
    /// <param name="id">The customer id.</param>
    /// <param name="update">The update for the customer details.</param>
    /// <returns>The task representing the updated customer.</returns>
    public Task<GetCustomerModel> UpdateCustomerDetailsAsync(string id, CustomerDetailsUpdateModel update)
    {
      return this.UpdateCustomerDetailsAsync(id, update, CancellationToken.None);
    }

    /// <summary>
    /// Updates the details of a customer.
    /// </summary>
    /// <param name="id">The customer id.</param>
    /// <param name="update">The update for the customer details.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the updated customer.</returns>
    public async Task<GetCustomerModel> UpdateCustomerDetailsAsync(string id, CustomerDetailsUpdateModel update, CancellationToken cancellationToken)
    {
      var response = await UpdateCustomerDetailsWithSessionAsync(id, update, cancellationToken, null).ConfigureAwait(false);
      return response.Response;
    }

    /// <summary>
    /// Updates the details of a customer.
    /// </summary>
    /// <param name="id">The customer id.</param>
    /// <param name="update">The update for the customer details.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="sessionConsistencyToken">The session consistency token for the request.</param>
    /// <returns>The task representing the updated customer.</returns>
    public async Task<ExtendedResponse<GetCustomerModel>> UpdateCustomerDetailsWithSessionAsync(string id, CustomerDetailsUpdateModel update, CancellationToken cancellationToken, string sessionConsistencyToken = null)
    {
      SetConsistencyToken(sessionConsistencyToken);

      // The id is formatted unencoded into the details path.
      using (var response = await SendAsync(() => this.RawPutJsonAsync(cancellationToken, string.Format(CustomerDetailsUri, id), update))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentWithTokenAsync<GetCustomerModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Gets the value of a custom property of the customer.
    /// </summary>
    /// <param name="property">The name of the property.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="sessionConsistencyToken">The session consistency token for the request.</param>
    /// <returns>The task representing the property value.</returns>
    public async Task<CustomPropertyResultModel> GetCustomerCustomPropertyValue(string property, CancellationToken cancellationToken, string sessionConsistencyToken = null)
    {
      ThrowIfNullOrEmpty(property, nameof(property));

      SetConsistencyToken(sessionConsistencyToken);

      // The property name fills the {0} placeholder in "customproperty/{0}".
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, string.Format(CustomerCustomProperty, property)))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<CustomPropertyResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Adds a product.
    /// </summary>
    /// <param name="product">The product being added.</param>
    /// <param name="serviceProfile">The service profile for the product.</param>
    /// <returns>The task representing the product that was added.</returns>
    public Task<ProductResultModel> AddProductAsync(ProductCreateModel product, string serviceProfile = null)
    {
      return this.AddProductAsync(product, CancellationToken.None, serviceProfile);
    }

    /// <summary>
    /// Adds a product.
    /// </summary>
    /// <param name="product">The product being added.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="serviceProfile">The service profile for the product.</param>
    /// <returns>The task representing the product that was added.</returns>
    public async Task<ProductResultModel> AddProductAsync(ProductCreateModel product, CancellationToken cancellationToken, string serviceProfile = null)
    {
      ThrowIfNull(product, nameof(product));

      var queryParams = new List<KeyValuePair<string, string>>();
      // The serviceProfile query is omitted when the value is null or empty.
      if (!string.IsNullOrEmpty(serviceProfile))
      {
        queryParams.Add(Pairing.Of("serviceProfile", serviceProfile));
      }

      using (var response = await SendAsync(() => this.RawPostJsonAsync(cancellationToken, BaseProductsUri, product, queryParams.ToArray()))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<ProductResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves all products.
    /// </summary>
    /// <returns>The task representing the products.</returns>
    public Task<ProductsResultModel> GetProductsAsync()
    {
      return this.GetProductsAsync(CancellationToken.None);
    }

    /// <summary>
    /// Retrieves all products.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the products.</returns>
    public async Task<ProductsResultModel> GetProductsAsync(CancellationToken cancellationToken)
    {
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, BaseProductsUri))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<ProductsResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Updates a product.
    /// </summary>
    /// <param name="productSku">The SKU of the product.</param>
    /// <param name="productUpdate">The update for the product.</param>
    /// <returns>The task representing the updated product.</returns>
    public Task<ProductResultModel> UpdateProductAsync(string productSku, ProductUpdateModel productUpdate)
    {
      return this.UpdateProductAsync(productSku, productUpdate, CancellationToken.None);
    }

    /// <summary>
    /// Updates a product.
    /// </summary>
    /// <param name="productSku">The SKU of the product.</param>
    /// <param name="productUpdate">The update for the product.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the updated product.</returns>
    public async Task<ProductResultModel> UpdateProductAsync(string productSku, ProductUpdateModel productUpdate, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(productSku, nameof(productSku));
      ThrowIfNull(productUpdate, nameof(productUpdate));

      using (var response = await SendAsync(() => this.RawPutJsonAsync(cancellationToken, ItemUri(BaseProductsUri, productSku), productUpdate))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<ProductResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves a product.
    /// </summary>
    /// <param name="productSku">The SKU of the product.</param>
    /// <param name="ignoreNotFound">Whether a missing product yields null instead of an error.</param>
    /// <returns>The task representing the product.</returns>
    public Task<ProductResultModel> GetProductAsync(string productSku, bool ignoreNotFound = false)
    {
      return this.GetProductAsync(productSku, CancellationToken.None, ignoreNotFound);
    }

    /// <summary>
    /// Retrieves a product.
    /// </summary>
    /// <param name="productSku">The SKU of the product.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="ignoreNotFound">Whether a missing product yields null instead of an error.</param>
    /// <returns>The task representing the product.</returns>
    public async Task<ProductResultModel> GetProductAsync(string productSku, CancellationToken cancellationToken, bool ignoreNotFound = false)
    {
      ThrowIfNullOrEmpty(productSku, nameof(productSku));

      // The SKU is sent in the query string rather than the path. A 404 returns null only when
      // ignoreNotFound is set.
      using (var response = await SendAsync(
                                      () => this.RawGetAsync(cancellationToken, BaseProductsUri, Pairing.Of("productSKU", WebUtility.UrlEncode(productSku))),
                                      ignoreNotFound)
                                  .ConfigureAwait(false))
      {
        if (response == null)
        {
          return null;
        }

        return await this.ReadContentAsync<ProductResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Deletes a product.
    /// </summary>
    /// <param name="productSku">The SKU of the product.</param>
    /// <param name="serviceProfile">The service profile of the product.</param>
    /// <returns>The task representing the operation.</returns>
    public Task DeleteProductAsync(string productSku, string serviceProfile = null)
    {
      return this.DeleteProductAsync(productSku, CancellationToken.None, serviceProfile);
    }

    /// <summary>
    /// Deletes a product.
    /// </summary>
    /// <param name="productSku">The SKU of the product.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="serviceProfile">The service profile of the product.</param>
    /// <returns>The task representing the operation.</returns>
    public async Task DeleteProductAsync(string productSku, CancellationToken cancellationToken, string serviceProfile = null)
    {
      ThrowIfNullOrEmpty(productSku, nameof(productSku));

      // Only the SKU is encoded. The serviceProfile value is added as given, and only when it is
      // non-empty.
      var queryParams = new List<KeyValuePair<string, string>>() { Pairing.Of("productSKU", WebUtility.UrlEncode(productSku)) };
      if (!string.IsNullOrEmpty(serviceProfile))
      {
        queryParams.Add(Pairing.Of("serviceProfile", serviceProfile));
      }

      using (var response = await SendAsync(() => this.RawDeleteAsync(cancellationToken, BaseProductsUri, queryParams.ToArray()))
                                  .ConfigureAwait(false))
      {
        await this.ReadContentAsync<bool>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="userEmail">The email of the user.</param>
    /// <returns>The task representing the service profile.</returns>
    public Task<ServiceProfileResultModel> GetServiceProfileAsync(string name, string userEmail = null)
    {
      return this.GetServiceProfileAsync(name, CancellationToken.None, userEmail);
    }

    /// <summary>
    /// Retrieves a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="userEmail">The email of the user.</param>
    /// <returns>The task representing the service profile, or null when it does not exist.</returns>
    public async Task<ServiceProfileResultModel> GetServiceProfileAsync(string name, CancellationToken cancellationToken, string userEmail = null)
    {
      ThrowIfNullOrEmpty(name, nameof(name));

      var queryParams = new List<KeyValuePair<string, string>>();
      if (!string.IsNullOrEmpty(userEmail))
      {
        queryParams.Add(new KeyValuePair<string, string>("userEmail", userEmail));
      }

      // Not-found is always ignored here, so a missing profile returns null rather than throwing.
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, ItemUri(BaseServiceProfilesUri, name), queryParams.ToArray()), true)
                                  .ConfigureAwait(false))
      {
        if (response == null)
        {
          return null;
        }

        return await this.ReadContentAsync<ServiceProfileResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves the service profiles.
    /// </summary>
    /// <param name="take">The number of profiles to take.</param>
    /// <param name="next">The continuation token.</param>
    /// <param name="userEmail">The email of the user.</param>
    /// <returns>The task representing the service profiles.</returns>
    public Task<ServiceProfilesResultModel> GetServiceProfilesAsync(int take = 0, string next = null, string userEmail = null)
    {
      return this.GetServiceProfilesAsync(CancellationToken.None, take, next, userEmail);
    }

    /// <summary>
    /// Retrieves the service profiles.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="take">The number of profiles to take.</param>
    /// <param name="next">The continuation token.</param>
    /// <param name="userEmail">The email of the user.</param>
    /// <returns>The task representing the service profiles.</returns>
    public async Task<ServiceProfilesResultModel> GetServiceProfilesAsync(CancellationToken cancellationToken, int take = 0, string next = null, string userEmail = null)
    {
      var queryParams = new List<KeyValuePair<string, string>>();
      // Take is sent only when positive. Zero or a negative value leaves the page size to the
      // server.
      if (take > 0)
      {
        queryParams.Add(new KeyValuePair<string, string>("take", take.ToString()));
      }

      if (!string.IsNullOrEmpty(next))
      {
        queryParams.Add(new KeyValuePair<string, string>("next", next));
      }

      if (!string.IsNullOrEmpty(userEmail))
      {
        queryParams.Add(new KeyValuePair<string, string>("userEmail", userEmail));
      }

      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, BaseServiceProfilesUri, queryParams.ToArray()))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<ServiceProfilesResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves the service profile names of a user.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="userEmail">The email of the user.</param>
    /// <returns>The task representing the service profile names.</returns>
    public async Task<ServiceProfileNamesResultModel> GetServiceProfileNamesAsync(CancellationToken cancellationToken, string userEmail)
    {
      // userEmail is always sent, even when it is null.
      var queryParams = new List<KeyValuePair<string, string>>() { Pairing.Of("userEmail", userEmail) };

      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, BaseServiceProfileNamesUri, queryParams.ToArray()))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<ServiceProfileNamesResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Creates a service profile.
    /// </summary>
    /// <param name="model">The service profile being created.</param>
    /// <returns>The task representing the service profile that was created.</returns>
    public Task<ServiceProfileResultModel> CreateServiceProfileAsync(ServiceProfileCreateModel model)
    {
      return this.CreateServiceProfileAsync(model, CancellationToken.None);
    }

    /// <summary>
    /// Creates a service profile.
    /// </summary>
    /// <param name="model">The service profile being created.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the service profile that was created.</returns>
    public async Task<ServiceProfileResultModel> CreateServiceProfileAsync(ServiceProfileCreateModel model, CancellationToken cancellationToken)
    {
      using (var response = await SendAsync(() => this.RawPostJsonAsync(cancellationToken, BaseServiceProfilesUri, model))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<ServiceProfileResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Updates a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="model">The update for the service profile.</param>
    /// <returns>The task representing the updated service profile.</returns>
    public Task<EditServiceProfileResultModel> UpdateServiceProfileAsync(string name, EditServiceProfileModel model)
    {
      return this.UpdateServiceProfileAsync(name, model, CancellationToken.None);
    }

    /// <summary>
    /// Updates a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="model">The update for the service profile.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the updated service profile.</returns>
    public async Task<EditServiceProfileResultModel> UpdateServiceProfileAsync(string name, EditServiceProfileModel model, CancellationToken cancellationToken)
    {
      using (var response = await SendAsync(() => this.RawPutJsonAsync(cancellationToken, ItemUri(BaseServiceProfilesUri, name), model))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<EditServiceProfileResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Updates the resource provider of a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="service">The service of the resource provider.</param>
    /// <param name="update">The update for the resource provider.</param>
    /// <returns>The task representing the updated resource provider profile.</returns>
    public Task<ResourceProviderProfileResult> UpdateResourceProviderProfileAsync(string name, string service, ResourceProviderProfileUpdateModel update)
    {
      return this.UpdateResourceProviderProfileAsync(name, service, update, CancellationToken.None);
    }

    /// <summary>
    /// Updates the resource provider of a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="service">The service of the resource provider.</param>
    /// <param name="update">The update for the resource provider.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the updated resource provider profile.</returns>
    public async Task<ResourceProviderProfileResult> UpdateResourceProviderProfileAsync(string name, string service, ResourceProviderProfileUpdateModel update, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(name, nameof(name));
      ThrowIfNullOrEmpty(service, nameof(service));

      // Both the name and the service are formatted unencoded into
      // "serviceprofiles/{0}/resourceproviders/{1}".
      using (var response = await SendAsync(
                                      () => this.RawPutJsonAsync(cancellationToken, string.Format(UpdateResourceProviderProfilesUri, name, service), update))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<ResourceProviderProfileResult>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Adds a resource provider to a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="update">The resource provider being added.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the added resource provider profile.</returns>
    public async Task<ResourceProviderProfileResult> AddResourceProviderProfileAsync(string name, ResourceProviderProfileCreateModel update, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(name, nameof(name));
      ThrowIfNull(update, nameof(update));

      using (var response = await SendAsync(
                                      () => this.RawPostJsonAsync(cancellationToken, string.Format(BaseResourceProviderProfilesUri, name), update))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<ResourceProviderProfileResult>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Removes a resource provider from a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="service">The service of the resource provider.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the operation.</returns>
    public async Task DeleteResourceProviderProfileAsync(string name, string service, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(name, nameof(name));
      ThrowIfNullOrEmpty(service, nameof(service));

      using (await SendAsync(
                       () => this.RawDeleteAsync(cancellationToken, string.Format(UpdateResourceProviderProfilesUri, name, service)))
                   .ConfigureAwait(false))
      {
      }
    }

    /// <summary>
    /// Adds users to a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="userEmails">The emails of the users.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the operation.</returns>
    public async Task AddServiceProfileUsersAsync(string name, string[] userEmails, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(name, nameof(name));
      ThrowIfNull(userEmails, nameof(userEmails));

      var model = new ServiceProfileUsersModel { UserEmails = userEmails };

      // The emails are wrapped in a ServiceProfileUsersModel so the body is an object rather than
      // a bare array.
      using (await SendAsync(
                       () => this.RawPostJsonAsync(cancellationToken, string.Format(BaseServiceProfileUsersUri, name), model))
                   .ConfigureAwait(false))
      {
      }
    }

    /// <summary>
    /// Removes a user from a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="userEmail">The email of the user.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the operation.</returns>
    public async Task DeleteServiceProfileUserAsync(string name, string userEmail, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(name, nameof(name));
      ThrowIfNullOrEmpty(userEmail, nameof(userEmail));

      // The email is URL-encoded before it is formatted into the userEmail query string.
      using (await SendAsync(
                       () => this.RawDeleteAsync(cancellationToken, string.Format(DeleteServiceProfilesUserUri, name, WebUtility.UrlEncode(userEmail))))
                   .ConfigureAwait(false))
      {
      }
    }

    /// <summary>
    /// Deletes a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="ignoreNotFound">Whether a missing service profile is ignored.</param>
    /// <returns>The task representing the operation.</returns>
    public Task DeleteServiceProfileAsync(string name, bool ignoreNotFound = false)
    {
      return this.DeleteServiceProfileAsync(name, CancellationToken.None, ignoreNotFound);
    }

    /// <summary>
    /// Deletes a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="ignoreNotFound">Whether a missing service profile is ignored.</param>
    /// <returns>The task representing the operation.</returns>
    public async Task DeleteServiceProfileAsync(string name, CancellationToken cancellationToken, bool ignoreNotFound = false)
    {
      ThrowIfNullOrEmpty(name, nameof(name));

      // When ignoreNotFound is true, deleting a missing profile completes quietly instead of
      // throwing.
      using (await SendAsync(() => this.RawDeleteAsync(cancellationToken, ItemUri(BaseServiceProfilesUri, name)), ignoreNotFound)
                   .ConfigureAwait(false))
      {
      }
    }

    /// <summary>
    /// Retrieves the customers of a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <returns>The task representing the customers.</returns>
    public Task<ServiceProfileCustomersModel> GetServiceProfileCustomersAsync(string name)
    {
      return this.GetServiceProfileCustomersAsync(name, CancellationToken.None);
    }

    /// <summary>
    /// Retrieves the customers of a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the customers, or null when the profile does not exist.</returns>
    public async Task<ServiceProfileCustomersModel> GetServiceProfileCustomersAsync(string name, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(name, nameof(name));

      // ignoreNotFound is fixed to true, so a missing profile yields null.
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, string.Format(BaseServiceProfilesCustomerUri, name)), true)
                                  .ConfigureAwait(false))
      {
        if (response == null)
        {
          return null;
        }

        return await this.ReadContentAsync<ServiceProfileCustomersModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves the products of a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <returns>The task representing the products.</returns>
    public Task<ServiceProfileProductsModel> GetServiceProfileProductsAsync(string name)
    {
      return this.GetServiceProfileProductsAsync(name, CancellationToken.None);
    }

    /// <summary>
    /// Retrieves the products of a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the products, or null when the profile does not exist.</returns>
    public async Task<ServiceProfileProductsModel> GetServiceProfileProductsAsync(string name, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(name, nameof(name));

      // As with the customers call, a missing profile yields null.
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, string.Format(BaseServiceProfilesProductUri, name)), true)
                                  .ConfigureAwait(false))
      {
        if (response == null)
        {
          return null;
        }

        return await this.ReadContentAsync<ServiceProfileProductsModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves the default service profile of a deployment.
    /// </summary>
    /// <param name="deploymentName">The name of the deployment.</param>
    /// <param name="ignoreNotFound">Whether a missing profile yields null instead of an error.</param>
    /// <returns>The task representing the default service profile.</returns>
    public Task<DefaultServiceProfileModel> GetDefaultServiceProfileAsync(string deploymentName, bool ignoreNotFound = true)
    {
      return this.GetDefaultServiceProfileAsync(deploymentName, CancellationToken.None, ignoreNotFound);
    }

    /// <summary>
    /// Retrieves the default service profile of a deployment.
    /// </summary>
    /// <param name="deploymentName">The name of the deployment.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="ignoreNotFound">Whether a missing profile yields null instead of an error.</param>
    /// <returns>The task representing the default service profile.</returns>
    public async Task<DefaultServiceProfileModel> GetDefaultServiceProfileAsync(string deploymentName, CancellationToken cancellationToken, bool ignoreNotFound = true)
    {
      // A null deployment name becomes an empty item, giving "defaultserviceprofile/". A 404
      // yields null by default, because ignoreNotFound defaults to true.
      using (var response = await SendAsync(
                                      () => this.RawGetAsync(cancellationToken, ItemUri(BaseDefaultServiceProfileUri, deploymentName ?? string.Empty)),
                                      ignoreNotFound)
                                  .ConfigureAwait(false))
      {
        if (response == null)
        {
          return null;
        }

        return await this.ReadContentAsync<DefaultServiceProfileModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Updates the default service profile of a deployment.
    /// </summary>
    /// <param name="deploymentName">The name of the deployment.</param>
    /// <param name="update">The update for the default service profile.</param>
    /// <returns>The task representing the operation.</returns>
    public Task UpdateDefaultServiceProfileAsync(string deploymentName, DefaultServiceProfileUpdateModel update)
    {
      return this.UpdateDefaultServiceProfileAsync(deploymentName, update, CancellationToken.None);
    }

    /// <summary>
    /// Updates the default service profile of a deployment.
    /// </summary>
    /// <param name="deploymentName">The name of the deployment.</param>
    /// <param name="update">The update for the default service profile.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the operation.</returns>
    public async Task UpdateDefaultServiceProfileAsync(string deploymentName, DefaultServiceProfileUpdateModel update, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(deploymentName, nameof(deploymentName));

      using (await SendAsync(
                       () => this.RawPutJsonAsync(cancellationToken, ItemUri(BaseDefaultServiceProfileUri, deploymentName), update))
                   .ConfigureAwait(false))
      {
      }
    }

    /// <summary>
    /// Retrieves all resource providers.
    /// </summary>
    /// <returns>The task representing the resource providers.</returns>
    public Task<ResourceProvidersList> GetResourceProvidersAsync()
    {
      return this.GetResourceProvidersAsync(CancellationToken.None);
    }

    /// <summary>
    /// Retrieves all resource providers.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the resource providers.</returns>
    public async Task<ResourceProvidersList> GetResourceProvidersAsync(CancellationToken cancellationToken)
    {
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, BaseResourceProvidersUri))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<ResourceProvidersList>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves a resource provider.
    /// </summary>
    /// <param name="providerName">The name of the resource provider.</param>
    /// <returns>The task representing the resource provider.</returns>
    public Task<ResourceProviderServiceModel> GetResourceProviderAsync(string providerName)
    {
      return this.GetResourceProviderAsync(providerName, false, CancellationToken.None);
    }

    /// <summary>
    /// Retrieves a resource provider.
    /// </summary>
    /// <param name="providerName">The name of the resource provider.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the resource provider.</returns>
    public Task<ResourceProviderServiceModel> GetResourceProviderAsync(string providerName, CancellationToken cancellationToken)
    {
      return this.GetResourceProviderAsync(providerName, false, cancellationToken);
    }

    /// <summary>
    /// Retrieves a resource provider.
    /// </summary>
    /// <param name="providerName">The name of the resource provider.</param>
    /// <param name="ignoreNotFound">Whether a missing provider yields null instead of an error.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the resource provider.</returns>
    public async Task<ResourceProviderServiceModel> GetResourceProviderAsync(string providerName, bool ignoreNotFound, CancellationToken cancellationToken)
    {
      // There is no null check on providerName, so a null value gives "resourceproviders/" plus an
      // empty item.
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, ItemUri(BaseResourceProvidersUri, providerName)), ignoreNotFound)
                                  .ConfigureAwait(false))
      {
        ResourceProviderServiceModel provider;
        if (response == null)
        {
          provider = null;
        }
        else
        {
          provider = await this.ReadContentAsync<ResourceProviderServiceModel>(response, cancellationToken).ConfigureAwait(false);
        }

        return provider;
      }
    }

    /// <summary>
    /// Creates a customer administrator.
    /// </summary>
    /// <param name="admin">The administrator being created.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public Task<AdministratorCreateResult> CreateCustomerAdminAsync(AdministratorCreateModel admin)
    {
      return this.CreateCustomerAdminAsync(admin, CancellationToken.None);
    }

    /// <summary>
    /// Creates a customer administrator.
    /// </summary>
    /// <param name="admin">The administrator being created.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<AdministratorCreateResult> CreateCustomerAdminAsync(AdministratorCreateModel admin, CancellationToken cancellationToken)
    {
      ThrowIfNull(admin, nameof(admin));

      using (var response = await SendAsync(() => this.RawPostJsonAsync(cancellationToken, BaseAdministratorsUri, admin))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<AdministratorCreateResult>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Deletes a customer administrator.
    /// </summary>
    /// <param name="admin">The administrator being deleted.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public Task<AdministratorDeleteModel> DeleteCustomerAdminAsync(AdministratorDeleteModel admin)
    {
      return this.DeleteCustomerAdminAsync(admin, CancellationToken.None);
    }

    /// <summary>
    /// Deletes a customer administrator.
    /// </summary>
    /// <param name="admin">The administrator being deleted.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<AdministratorDeleteModel> DeleteCustomerAdminAsync(AdministratorDeleteModel admin, CancellationToken cancellationToken)
    {
      ThrowIfNull(admin, nameof(admin));

      // The administrator model is sent as the body of a DELETE request.
      using (var response = await SendAsync(() => this.RawDeleteAsync(cancellationToken, BaseAdministratorsUri, admin))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<AdministratorDeleteModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves the customers of a principal.
    /// </summary>
    /// <param name="sub">The subject of the principal.</param>
    /// <returns>The task representing the customers of the principal.</returns>
    public Task<AdministratorPrincipalCustomers> GetPrincipalCustomersAsync(string sub)
    {
      return this.GetPrincipalCustomersAsync(sub, CancellationToken.None);
    }

    /// <summary>
    /// Retrieves the customers of a principal.
    /// </summary>
    /// <param name="sub">The subject of the principal.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the customers of the principal.</returns>
    public async Task<AdministratorPrincipalCustomers> GetPrincipalCustomersAsync(string sub, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(sub, nameof(sub));

      // The subject is inserted into the path unencoded, between "principals/" and "/customers".
      var requestUri = UriHelper.BuildUri(BaseAdministratorsUri + "/principals/" + sub + "/customers");
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, requestUri))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<AdministratorPrincipalCustomers>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Creates a trial survey.
    /// </summary>
    /// <param name="survey">The survey being created.</param>
    /// <returns>The task representing the survey that was created.</returns>
    public Task<TrialSurveyResultModel> CreateTrialSurveyAsync(TrialSurveyCreateModel survey)
    {
      return this.CreateTrialSurveyAsync(survey, CancellationToken.None);
    }

    /// <summary>
    /// Creates a trial survey.
    /// </summary>
    /// <param name="survey">The survey being created.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the survey that was created.</returns>
    public async Task<TrialSurveyResultModel> CreateTrialSurveyAsync(TrialSurveyCreateModel survey, CancellationToken cancellationToken)
    {
      ThrowIfNull(survey, nameof(survey));

      using (var response = await SendAsync(() => this.RawPostJsonAsync(cancellationToken, BaseTrialSurveysUri, survey))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<TrialSurveyResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves all trial surveys.
    /// </summary>
    /// <returns>The task representing the surveys.</returns>
    public Task<TrialSurveyResultCollection> GetTrialSurveysAsync()
    {
      return this.GetTrialSurveysAsync(CancellationToken.None);
    }

    /// <summary>
    /// Retrieves all trial surveys.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the surveys.</returns>
    public async Task<TrialSurveyResultCollection> GetTrialSurveysAsync(CancellationToken cancellationToken)
    {
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, BaseTrialSurveysUri))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<TrialSurveyResultCollection>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves the trial survey of a service.
    /// </summary>
    /// <param name="serviceName">The name of the service.</param>
    /// <param name="ignoreNotFound">Whether a missing survey yields null instead of an error.</param>
    /// <returns>The task representing the survey.</returns>
    public Task<TrialSurveyResultModel> GetTrialSurveyAsync(string serviceName, bool ignoreNotFound = true)
    {
      return this.GetTrialSurveyAsync(serviceName, CancellationToken.None, ignoreNotFound);
    }

    /// <summary>
    /// Retrieves the trial survey of a service.
    /// </summary>
    /// <param name="serviceName">The name of the service.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="ignoreNotFound">Whether a missing survey yields null instead of an error.</param>
    /// <returns>The task representing the survey.</returns>
    public async Task<TrialSurveyResultModel> GetTrialSurveyAsync(string serviceName, CancellationToken cancellationToken, bool ignoreNotFound = true)
    {
      ThrowIfNullOrEmpty(serviceName, nameof(serviceName));

      var surveyUri = ItemUri(BaseTrialSurveysUri, serviceName);
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, surveyUri), ignoreNotFound)
                                  .ConfigureAwait(false))
      {
        if (response == null)
        {
          return null;
        }

        return await this.ReadContentAsync<TrialSurveyResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Updates the trial survey of a service.
    /// </summary>
    /// <param name="serviceName">The name of the service.</param>
    /// <param name="survey">The update for the survey.</param>
    /// <returns>The task representing the updated survey.</returns>
    public Task<TrialSurveyResultModel> UpdateTrialSurveyAsync(string serviceName, TrialSurveyUpdateModel survey)
    {
      return this.UpdateTrialSurveyAsync(serviceName, survey, CancellationToken.None);
    }

    /// <summary>
    /// Updates the trial survey of a service.
    /// </summary>
    /// <param name="serviceName">The name of the service.</param>
    /// <param name="survey">The update for the survey.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the updated survey.</returns>
    public async Task<TrialSurveyResultModel> UpdateTrialSurveyAsync(string serviceName, TrialSurveyUpdateModel survey, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(serviceName, nameof(serviceName));
      ThrowIfNull(survey, nameof(survey));

      var surveyUri = ItemUri(BaseTrialSurveysUri, serviceName);
      using (var response = await SendAsync(() => this.RawPutJsonAsync(cancellationToken, surveyUri, survey))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<TrialSurveyResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Deletes the trial survey of a service.
    /// </summary>
    /// <param name="serviceName">The name of the service.</param>
    /// <returns>The task representing the operation.</returns>
    public Task DeleteTrialSurveyAsync(string serviceName)
    {
      return this.DeleteTrialSurveyAsync(serviceName, CancellationToken.None);
    }

    /// <summary>
    /// Deletes the trial survey of a service.
    /// </summary>
    /// <param name="serviceName">The name of the service.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the operation.</returns>
    public async Task DeleteTrialSurveyAsync(string serviceName, CancellationToken cancellationToken)
    {
      ThrowIfNullOrEmpty(serviceName, nameof(serviceName));

      var surveyUri = ItemUri(BaseTrialSurveysUri, serviceName);
      // The response is not disposed or read here. A non-success status still throws through
      // SendAsync.
      await SendAsync(() => this.RawDeleteAsync(cancellationToken, surveyUri)).ConfigureAwait(false);
    }

    /// <summary>
    /// Retrieves the programs.
    /// </summary>
    /// <param name="memberships">Whether memberships are included.</param>
    /// <param name="maintenance">Whether maintenance is included.</param>
    /// <returns>The task representing the programs.</returns>
    public Task<ProgramsModel> GetProgramsAsync(bool memberships = true, bool maintenance = true)
    {
      return this.GetProgramsAsync(memberships, maintenance, CancellationToken.None);
    }

    /// <summary>
    /// Retrieves the programs.
    /// </summary>
    /// <param name="memberships">Whether memberships are included.</param>
    /// <param name="maintenance">Whether maintenance is included.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the programs.</returns>
    public async Task<ProgramsModel> GetProgramsAsync(bool memberships, bool maintenance, CancellationToken cancellationToken)
    {
      // Both flags are formatted with bool.ToString and sent as "True" or "False".
      var queryParams = new[]
      {
        new KeyValuePair<string, string>("memberships", memberships.ToString()),
        new KeyValuePair<string, string>("maintenance", maintenance.ToString())
      };

      // Both parameters are always sent, even when they hold the default values.
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, ProgramsUri, queryParams))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<ProgramsModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Deletes the logo.
    /// </summary>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<bool> DeleteLogoAsync()
    {
      return await this.DeleteLogoAsync(CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Deletes the logo.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<bool> DeleteLogoAsync(CancellationToken cancellationToken)
    {
      using (var response = await SendAsync(() => this.RawDeleteAsync(cancellationToken, BaseLogoUri))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<bool>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Uploads the logo.
    /// </summary>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<bool> UploadLogoAsync()
    {
      return await this.UploadLogoAsync(CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Uploads the logo.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<bool> UploadLogoAsync(CancellationToken cancellationToken)
    {
      // The POST is sent without a body, so no logo data travels in this request.
      using (var response = await SendAsync(() => this.RawPostAsync(cancellationToken, BaseLogoUri, (Func<HttpContent>)null))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<bool>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Updates the logo.
    /// </summary>
    /// <param name="model">The update for the logo.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<bool> UpdateLogoAsync(LogoUpdateModel model)
    {
      return await this.UpdateLogoAsync(model, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Updates the logo.
    /// </summary>
    /// <param name="model">The update for the logo.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<bool> UpdateLogoAsync(LogoUpdateModel model, CancellationToken cancellationToken)
    {
      var response = await UpdateLogoWithSessionAsync(model, cancellationToken, null).ConfigureAwait(false);
      return response.Response;
    }

    /// <summary>
    /// Updates the logo.
    /// </summary>
    /// <param name="model">The update for the logo.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <param name="sessionConsistencyToken">The session consistency token for the request.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<ExtendedResponse<bool>> UpdateLogoWithSessionAsync(LogoUpdateModel model, CancellationToken cancellationToken, string sessionConsistencyToken = null)
    {
      // The token is stored before the null check, so a null model still leaves the header set on
      // the client.
      SetConsistencyToken(sessionConsistencyToken);
      ThrowIfNull(model, nameof(model));

      using (var response = await SendAsync(() => this.RawPutJsonAsync(cancellationToken, BaseLogoUri, model))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentWithTokenAsync<bool>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves a logo.
    /// </summary>
    /// <param name="id">The identifier of the logo.</param>
    /// <returns>The task representing the logo.</returns>
    public async Task<string> GetLogoAsync(string id)
    {
      return await this.GetLogoAsync(id, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Retrieves a logo.
    /// </summary>
    /// <param name="id">The identifier of the logo.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the logo.</returns>
    public async Task<string> GetLogoAsync(string id, CancellationToken cancellationToken)
    {
      var requestUri = UriHelper.BuildUri(ItemUri(BaseLogoUri, id));
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, requestUri))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<string>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves an email template.
    /// </summary>
    /// <param name="templateName">The name of the template.</param>
    /// <param name="locale">The locale of the template.</param>
    /// <returns>The task representing the email template.</returns>
    public async Task<EmailTemplateResponseModel> GetEmailTemplateAsync(string templateName, string locale)
    {
      return await this.GetEmailTemplateAsync(templateName, locale, CancellationToken.None).ConfigureAwait(false);
    }

    /// <summary>
    /// Private overload, so the only public entry point uses CancellationToken.None.
    /// </summary>
    private async Task<EmailTemplateResponseModel> GetEmailTemplateAsync(string templateName, string locale, CancellationToken cancellationToken)
    {
      // The template name and locale are concatenated into the query unencoded, so values
      // containing '&' or '=' would change the query.
      var requestUri = UriHelper.BuildUri(EmailTemplateBaseUri + "?templatename=" + templateName + "&locale=" + locale);
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, requestUri))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<EmailTemplateResponseModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Deletes the entitlements of a customer.
    /// </summary>
    /// <param name="customerId">The customer id.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public Task<bool> DeleteEntitlementsAsync(string customerId)
    {
      return this.DeleteEntitlementsAsync(customerId, CancellationToken.None);
    }

    /// <summary>
    /// Deletes the entitlements of a customer.
    /// </summary>
    /// <param name="customerId">The customer id.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<bool> DeleteEntitlementsAsync(string customerId, CancellationToken cancellationToken)
    {
      // Only emptiness is checked here, and the customer id is encoded into the path.
      ThrowIfEmpty(customerId, nameof(customerId));

      using (var response = await SendAsync(
                                      () => this.RawDeleteAsync(cancellationToken, ItemUri(BaseEntitlementsUri, WebUtility.UrlEncode(customerId))))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<bool>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves the resource providers of a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="rpCustomerContext">The customer context for the resource providers.</param>
    /// <returns>The task representing the resource providers.</returns>
    public Task<ResourceProvidersList> GetResourceProvidersForServiceProfileAsync(string name, ResourceProviderCustomerContext rpCustomerContext = ResourceProviderCustomerContext.UseCustomerContext)
    {
      return this.GetResourceProvidersForServiceProfileAsync(name, rpCustomerContext, CancellationToken.None);
    }

    /// <summary>
    /// Retrieves the resource providers of a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="rpCustomerContext">The customer context for the resource providers.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the resource providers.</returns>
    public async Task<ResourceProvidersList> GetResourceProvidersForServiceProfileAsync(string name, ResourceProviderCustomerContext rpCustomerContext, CancellationToken cancellationToken)
    {
      ThrowIfEmpty(name, nameof(name));

      // The enum value is written by name, for example "?rpCustomerContext=UseCustomerContext".
      using (var response = await SendAsync(
                                      () => this.RawGetAsync(cancellationToken, string.Format(BaseResourceProviderProfilesUri, name) + $"?rpCustomerContext={rpCustomerContext}"))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<ResourceProvidersList>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Retrieves the service profiles of a customer.
    /// </summary>
    /// <param name="customerId">The customer id.</param>
    /// <returns>The task representing the service profile names.</returns>
    public Task<ServiceProfileNamesResultModel> GetServiceProfileForCustomerAsync(string customerId)
    {
      return this.GetServiceProfileForCustomerAsync(customerId, CancellationToken.None);
    }

    /// <summary>
    /// Retrieves the service profiles of a customer.
    /// </summary>
    /// <param name="customerId">The customer id.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the service profile names.</returns>
    public async Task<ServiceProfileNamesResultModel> GetServiceProfileForCustomerAsync(string customerId, CancellationToken cancellationToken)
    {
      ThrowIfEmpty(customerId, nameof(customerId));

      // The customer id fills the {0} placeholder unencoded.
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, string.Format(ServiceProfileCustomerUri, customerId)))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<ServiceProfileNamesResultModel>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Adds a customer to a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="customerId">The customer id.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public Task<bool> AddCustomerToServiceProfileAsync(string name, string customerId)
    {
      return this.AddCustomerToServiceProfileAsync(name, customerId, CancellationToken.None);
    }

    /// <summary>
    /// Adds a customer to a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="customerId">The customer id.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<bool> AddCustomerToServiceProfileAsync(string name, string customerId, CancellationToken cancellationToken)
    {
      ThrowIfEmpty(name, nameof(name));
      ThrowIfEmpty(customerId, nameof(customerId));

      // Adding uses PUT with an empty body on "serviceprofiles/{name}/customers/{id}". Removal
      // sends DELETE to the same path.
      using (var response = await SendAsync(
                                      () => this.RawPutJsonAsync(cancellationToken, string.Format(AddOrRemoveServiceProfileCustomerUri, name, customerId), string.Empty))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<bool>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Removes a customer from a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="customerId">The customer id.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public Task<bool> RemoveCustomerFromServiceProfileAsync(string name, string customerId)
    {
      return this.RemoveCustomerFromServiceProfileAsync(name, customerId, CancellationToken.None);
    }

    /// <summary>
    /// Removes a customer from a service profile.
    /// </summary>
    /// <param name="name">The name of the service profile.</param>
    /// <param name="customerId">The customer id.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the result of the operation.</returns>
    public async Task<bool> RemoveCustomerFromServiceProfileAsync(string name, string customerId, CancellationToken cancellationToken)
    {
      ThrowIfEmpty(name, nameof(name));
      ThrowIfEmpty(customerId, nameof(customerId));

      using (var response = await SendAsync(
                                      () => this.RawDeleteAsync(cancellationToken, string.Format(AddOrRemoveServiceProfileCustomerUri, name, customerId)))
                                  .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<bool>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Sends an inactivity notification.
    /// </summary>
    /// <param name="notification">The notification being sent.</param>
    /// <returns>The task representing the operation.</returns>
    public async Task SendInactivityNotificationAsync(InactivityNotificationModel notification)
    {
      await this.SendInactivityNotificationAsync(notification, CancellationToken.None);
    }

    /// <summary>
    /// Sends an inactivity notification.
    /// </summary>
    /// <param name="notification">The notification being sent.</param>
    /// <param name="cancellationToken">The cancellation token for the request.</param>
    /// <returns>The task representing the operation.</returns>
    public async Task SendInactivityNotificationAsync(InactivityNotificationModel notification, CancellationToken cancellationToken)
    {
      ThrowIfNull(notification, nameof(notification));

      // The response is not disposed. Only the status check in SendAsync applies.
      await SendAsync(() => this.RawPutJsonAsync(cancellationToken, BaseInactivityNotificationUri, notification))
          .ConfigureAwait(false);
    }

    /// <summary>
    /// Handle the customer lookup request.
    /// </summary>
    /// <param name="ids">collection of ids</param>
    /// <param name="cancellationToken">The cancellation token for the call</param>
    /// <param name="sessionConsistencyToken">The request session consistency token</param>
    /// <returns>customer results collection basing on the ids provided</returns>
    private async Task<GetCustomersModel> LookUpCustomersCore(IEnumerable<string> ids, CancellationToken cancellationToken, string sessionConsistencyToken = null)
    {
        // The token is set on the shared client settings, so each concurrent chunk sets the same
        // value.
        SetConsistencyToken(sessionConsistencyToken);

        // Ids are sent as one comma-separated query value, for example "a,b,c".
        var idList = string.Join(",", ids);
        var idsParameter = new KeyValuePair<string, string>("ids", idList);

        using (var response = await SendAsync(
          () => this.RawGetAsync(cancellationToken, BaseCustomerLookupUri, idsParameter)
          )
          .ConfigureAwait(false))
        {
            return await this.ReadContentAsync<GetCustomersModel>(response, cancellationToken).ConfigureAwait(false);
        }
    }


    /// <summary>
    /// Generic helpers that pair one send with one typed read, disposing the response afterwards.
    /// </summary>
    private async Task<TResponse> Post<TRequest, TResponse>(string path, TRequest body, CancellationToken cancellationToken)
    {
      using (var response = await SendAsync(() => this.RawPostJsonAsync(cancellationToken, path, body))
          .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<TResponse>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Parameters are passed straight through, so a call with no parameters sends no query string.
    /// </summary>
    private async Task<TResponse> Get<TResponse>(string path, CancellationToken cancellationToken, params KeyValuePair<string, string>[] parameters)
    {
      using (var response = await SendAsync(() => this.RawGetAsync(cancellationToken, path, parameters))
          .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<TResponse>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    private async Task<TResponse> Put<TRequest, TResponse>(string path, TRequest body, CancellationToken cancellationToken)
    {
      using (var response = await SendAsync(() => this.RawPutJsonAsync(cancellationToken, path, body))
          .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<TResponse>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    private async Task<TResponse> Delete<TResponse>(string path, CancellationToken cancellationToken)
    {
      using (var response = await SendAsync(() => this.RawDeleteAsync(cancellationToken, path))
          .ConfigureAwait(false))
      {
        return await this.ReadContentAsync<TResponse>(response, cancellationToken).ConfigureAwait(false);
      }
    }

    /// <summary>
    /// Every request goes through this wrapper so callers see one exception type, CoreException,
    /// whatever fails. A 404 becomes null only when ignoreNotFound is true. Any other status
    /// outside 2xx throws. Transport and other exceptions are rethrown as ServiceUnavailable.
    /// </summary>
    private static async Task<HttpResponseMessage> SendAsync(Func<Task<HttpResponseMessage>> sendFunc, bool ignoreNotFound = false)
    {
      try
      {
        // The request is made lazily through the delegate, so building the request and sending it
        // both fall inside the try block.
        var response = await sendFunc().ConfigureAwait(false);

        // This check comes before the success check. Because 404 is not a success code, moving it
        // below would make the 404 throw instead of returning null.
        if (ignoreNotFound && (response.StatusCode == HttpStatusCode.NotFound))
        {
          // Returning null hands callers a null response. Callers that pass ignoreNotFound must
          // test for null before they read content.
          return null;
        }

        if (!response.IsSuccessStatusCode)
        {
          // The server's reason phrase doubles as a machine-readable error code, which is mapped
          // to a localized message just below.
          var reason = response.ReasonPhrase;
          var message = ConvertReasonPhraseToMessage(reason);
          // The raw body is kept as the exception details. When there is no content, the NoContent
          // resource is used instead.
          var details = response.Content == null
            ? Resources.NoContent
            : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
          throw new CoreException(reason, message, details, response.StatusCode);
        }

        return response;
      }
      catch (CoreException)
      {
        throw;
      }
      catch (Exception ex)
      {
        // An HttpRequestException often carries the useful cause, such as a socket or DNS failure,
        // in its inner exception, so that message is preferred as the details.
        var details = ex is HttpRequestException && ex.InnerException != null
          ? ex.InnerException.Message
          : ex.Message;

        // Any non-HTTP failure, including a cancelled token, surfaces as 503 ServiceUnavailable.
        // The original exception is kept as the inner exception.
        throw new CoreException(
          "ServiceUnavailable",
          Resources.ServiceUnavailable,
          details,
          HttpStatusCode.ServiceUnavailable,
          ex);
      }
    }

    /// <summary>
    /// Maps a known reason phrase to a localized message. An unknown phrase is passed through as
    /// the message, so an empty or null reason phrase yields an empty or null message.
    /// </summary>
    private static string ConvertReasonPhraseToMessage(string reasonPhrase)
    {
      switch (reasonPhrase)
      {
        case "ReservedId":
          return Resources.CustomerIdReserved;
        case "CustomerIdInUse":
          return Resources.CustomerIdInUse;
        case "CustomerNotFound":
          return Resources.CustomerNotFound;
        // SaveFailed, StorageFailed and ServiceUnavailable all share the same generic message.
        // Callers can still tell them apart by the reason carried in the exception.
        case "SaveFailed":
          return Resources.UnableToProcessRequest;
        case "PlatformNotificationFailed":
          return Resources.OneOrMoreServicesUnableToProcessRequest;
        case "InvalidRequest":
          return Resources.UnableToValidateRequest;
        case "OnboardingNotFound":
          return Resources.OnboardingNotFound;
        case "OnboardingDataMissing":
          return Resources.OnboardingDataMissing;
        case "OrgIdInUse":
          return Resources.OrgIdInUse;
        case "StorageFailed":
          return Resources.UnableToProcessRequest;
        case "MailFailed":
          return Resources.UnableToSendMailNotification;
        case "ServiceUnavailable":
          return Resources.UnableToProcessRequest;
        default:
          return reasonPhrase;
      }
    }

    /// <summary>
    /// Joins a base path and an item with a single slash, for example ItemUri("packages", "abc")
    /// gives "packages/abc". The id is not encoded here, so callers that need encoding wrap it in
    /// WebUtility.UrlEncode first.
    /// </summary>
    private static string ItemUri(string baseUri, string id)
    {
      return baseUri + "/" + id;
    }

    /// <summary>
    /// Stores the consistency-token header on the client through the base request settings, so it
    /// applies to the requests that follow on this instance, not only to the next call. A null
    /// token is still set as a header value.
    /// </summary>
    private void SetConsistencyToken(string token)
    {
      // Start from default settings so that only the consistency header is carried in this
      // settings value.
      var settings = default(RequestSettings);

      settings.Headers = new List<KeyValuePair<string, string>>()
      {
        Pairing.Of(ConsistencyTokenHeader, token)
      };

      base.SetRequestSettings(settings);
    }

    /// <summary>
    /// Per-request variant of the method above. It leaves the client-wide settings untouched and
    /// returns the caller's settings merged with the consistency header.
    /// </summary>
    private RequestSettings SetConsistencyToken(RequestSettings settings, string token)
    {
      var headerOverride = settings;

      var newSettings = default(RequestSettings);

      newSettings.Headers = new List<KeyValuePair<string, string>>()
      {
        Pairing.Of(ConsistencyTokenHeader, token)
      };

      // Merge order follows Optional.Merge. The caller's settings are passed first, and the new
      // value containing the header is passed second.
      return Optional.Merge(headerOverride, newSettings);
    }

    /// <summary>
    /// Returns null when the response or its headers are missing, or when the header is absent.
    /// When the header repeats, only the first value is used.
    /// </summary>
    private string GetConsistencyToken(HttpResponseMessage response)
    {
      // The comparison with true covers both null and false from the null-conditional chain in a
      // single test.
      if (response?.Headers?.Contains(ConsistencyTokenHeader) != true)
      {
        return null;
      }

      return response.Headers.GetValues(ConsistencyTokenHeader).FirstOrDefault();
    }

    /// <summary>
    /// Reads the body and captures the session consistency token from the same response. The token
    /// can then be passed back as sessionConsistencyToken on a later call to keep reads consistent.
    /// </summary>
    private async Task<ExtendedResponse<TResponse>> ReadContentWithTokenAsync<TResponse>(HttpResponseMessage response, CancellationToken cancellationToken)
    {
      var content = await this.ReadContentAsync<TResponse>(response, cancellationToken).ConfigureAwait(false);

      var result = new ExtendedResponse<TResponse>
      {
        Response = content,
        SessionConsistencyToken = GetConsistencyToken(response)
      };

      return result;
    }
  }
}
