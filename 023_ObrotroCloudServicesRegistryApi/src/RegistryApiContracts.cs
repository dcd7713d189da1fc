/*
 * Declares three disposable registry client contracts. IRegistryClient gathers resource location,
 * platform service, feature customer, route and tag calls in one interface.
 * IRegistryChangeEventsClient publishes change events and reads object types and publish settings.
 * IRegistryChangeEventsSubscriptionClient creates, updates, reads, checks and deletes change-event
 * subscriptions by name. Every method is asynchronous and takes an optional cancellation token.
 */
using Obrotro.CloudServices.Registry.Api.CanaryFeatures;
using Obrotro.CloudServices.Registry.Api.ChangeEvents;
using Obrotro.CloudServices.Registry.Api.Models;
using Obrotro.CloudServices.Registry.Api.Models.Tags;
using Obrotro.CloudServices.Registry.Api.Subscriptions;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.Registry.Api
{
    public interface IRegistryClient : IDisposable
    {
        Task<ResourceLocationModel> Create(ResourceLocationModel model, CancellationToken token = default);
        Task DeleteResourceLocation(string id, CancellationToken token = default);

        Task<ResourceLocationModel> UpdateLocation(string id, ResourceLocationUpdateModel model, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Takes no paging arguments, unlike IRegistryLocationsClient.GetAllResourceLocations,
        /// which accepts take and nextToken and returns a query result.
        /// </summary>
        Task<ResourceLocationsResultsModel> GetAllResourceLocations(CancellationToken token = default(CancellationToken));

        Task<ResourceLocationsCountResultsModel> GetResourceLocationsCount(CancellationToken token = default(CancellationToken));

        Task<PlatformServicesModel> GetPlatformServices(CancellationToken token = default(CancellationToken));

        Task<FeatureCustomer> GetFeatureCustomer(string id, CancellationToken token = default);
        Task UpsertFeatureCustomer(string id, string customerName, FeatureCustomerUpdateModel model, CancellationToken token = default);

        Task<RouteModel> CreateRoute(RouteCreateModel model, CancellationToken token = default(CancellationToken));

        Task<RouteModel> GetRoute(string route, bool ignoreNotFound = false, CancellationToken token = default(CancellationToken));

        Task<RouteModel> UpdateRoute(string route, RouteUpdateModel model, CancellationToken token = default(CancellationToken));

        Task<bool> DeleteRoute(string route, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Restricted and unrestricted tagging take the same TagItemModel and return a TaggedItem;
        /// only the method called differs.
        /// </summary>
        Task<TaggedItem> TagRestrictedItem(TagItemModel model, CancellationToken token = default(CancellationToken));

        Task<TaggedItem> TagUnrestrictedItem(TagItemModel model, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// The three tag listings are paged into TaggedItemsSegment values by take and nextToken.
        /// Neither argument has a default here, so callers always pass both.
        /// </summary>
        Task<TaggedItemsSegment> GetTaggedItemsByTag(string tag, string nextToken, int take, CancellationToken token = default(CancellationToken));

        Task<TaggedItemsSegment> GetTaggedItemsByObjectId(string objectId, string nextToken, int take, CancellationToken token = default(CancellationToken));

        Task<TaggedItemsSegment> GetAllTaggedItems(string nextToken, int take, CancellationToken token = default(CancellationToken));

        /// <summary>
        /// Deletion is keyed by both objectId and tag and returns a bool, as DeleteRoute does,
        /// while DeleteResourceLocation returns no value.
        /// </summary>
        Task<bool> DeleteTaggedItem(string objectId, string tag, CancellationToken token = default(CancellationToken));
    }

    public interface IRegistryChangeEventsClient : IDisposable
    {
        Task PublishChangeEvent(ChangeEventsModel model, CancellationToken token = default);
        /// <summary>
        /// The compiler picks the overload by model type, ChangeEventsModel or
        /// FeedsChangeEventModel, so a bare null argument is ambiguous between them.
        /// </summary>
        Task PublishChangeEvent(FeedsChangeEventModel model, CancellationToken token = default);
        Task<ChangeEventsObjectTypesResult> GetObjectTypes(CancellationToken token = default);
        Task<PublishSettingsModel> GetPublishSettings(CancellationToken token = default);
    }

    public interface IRegistryChangeEventsSubscriptionClient : IDisposable
    {
        Task<SubscriptionModel> CreateChangeEventSubscription(SubscriptionCreateModel model, CancellationToken token = default);
        /// <summary>
        /// Two update calls exist: one takes SubscriptionUpdateModel, and the other takes
        /// SubscriptionUpdateStateModel for the state alone.
        /// </summary>
        Task<SubscriptionModel> UpdateChangeEventSubscription(string name, SubscriptionUpdateModel model, CancellationToken token = default);
        Task<SubscriptionModel> UpdateChangeEventSubscriptionState(string name, SubscriptionUpdateStateModel model, CancellationToken token = default);
        Task<SubscriptionModel> GetChangeEventSubscription(string name, CancellationToken token = default);
        /// <summary>
        /// Checks existence by name as a separate call from GetChangeEventSubscription, returning a
        /// bool.
        /// </summary>
        Task<bool> SubscriptionExists(string name, CancellationToken token = default);
        Task<bool> DeleteChangeEventSubscription(string name, CancellationToken token = default);
        /// <summary>
        /// Has the same signature as IRegistryChangeEventsClient.GetObjectTypes, so one class
        /// implementing both interfaces can satisfy both with a single method.
        /// </summary>
        Task<ChangeEventsObjectTypesResult> GetObjectTypes(CancellationToken token = default);
    }
}
