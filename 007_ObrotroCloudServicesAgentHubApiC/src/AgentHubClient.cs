/*
 * Wraps the hub's REST routes as typed async calls. Each public method ends in SendAsync, either
 * directly or through a fuller overload. On the way it checks its arguments, fills a route
 * template through Path, which escapes each id into one path segment, and adds query values and a
 * JSON body with the ServiceRequest builder. SendAsync sends the request through the base class's
 * ReturnRaw and turns the 2xx body into the requested type. Overloads without a token pass
 * CancellationToken.None or nulls, and optional query values are added only when they are set.
 * Registry calls share RegistryRequest, and customer-setting calls build their path and value text
 * with SettingPath and SettingValue.
 */
using Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;
using Obrotro.CloudServices.AgentHub.ApiClient.CustomerSettings;
using Obrotro.CloudServices.AgentHub.ApiClient.HealthData;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentHub.ApiClient.Maintenance;
using Obrotro.CloudServices.AgentHub.ApiClient.Registry;
using Obrotro.CloudServices.AgentHub.ApiClient.UseCases;
using Obrotro.CloudServices.AspNetCore.ApiClient;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Net.Http;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    /// <summary>
    /// Client of the agent hub service. Paths are relative to the base address, which already names
    /// the customer's hub. A response outside 2xx throws <see cref="HttpResponseException"/> with the
    /// response (status, reason and body), which is what the callers catch.
    /// </summary>
    [Localizable(false)]
    public sealed class AgentHubClient : ServiceClient<AgentHubClient>, IAgentHubClient
    {
        /// <summary>
        /// Fixed routes like these go to the request builder unchanged; any template below that
        /// contains {n} placeholders must go through Path first, which fills them in order.
        /// </summary>
        private const string ServiceBusConnectionUri = "servicebus/connection";
        private const string LogQueueConnectionUri = "logqueue/connection";
        private const string UtcTimeUri = "utctime";

        // Edge servers
        private const string EdgeServersUri = "edgeservers";
        /// <summary>
        /// Path fills {0} with the escaped edge server id. GetEdgeServerAsync,
        /// UpdateEdgeServersAsync and DeleteEdgeServersAsync share this template and differ only in
        /// HTTP method.
        /// </summary>
        private const string EdgeServerUri = "edgeservers/{0}";
        private const string EdgeServersMessagesUri = "edgeservers/messages";
        /// <summary>
        /// GetMessages fills {0} from GetMessagesRequest.EdgeServerId. EdgeServersMessagesUri,
        /// which has no placeholder, is instead the POST target, with the message in the body.
        /// </summary>
        private const string EdgeServerMessagesUri = "edgeservers/{0}/messages";
        private const string HealthDataUri = "edgeservers/healthdata";
        /// <summary>
        /// Read page by page: GetAllCustomersEdgeServersBySegmentAsync adds take and, when present,
        /// continuationToken to this route.
        /// </summary>
        private const string AllCustomersEdgeServersUri = "edgeservers/allcustomers";
        private const string CustomersWithConnectorsUri = "edgeservers/customers";
        private const string EdgeServersLeaseUri = "edgeservers/lease";
        /// <summary>
        /// Reboot and force reboot post the same EdgeServerRebootModel; only the route tells them
        /// apart.
        /// </summary>
        private const string EdgeServersRebootUri = "edgeservers/reboot";
        private const string EdgeServersForceRebootUri = "edgeservers/forcereboot";
        /// <summary>
        /// Machine info is read with GET and written with PUT at this one route, with {0} filled by
        /// the edge server id.
        /// </summary>
        private const string EdgeServerMachineInfoUri = "edgeservers/{0}/machineinfo";
        private const string LocationEdgeServersUri = "locations/{0}/edgeservers";
        /// <summary>
        /// The placeholders are filled in argument order: customer id, edge server id, service
        /// name. For example, "c1", "es 2" and "svc" give
        /// customers/c1/edgeservers/es%202/services/svc.
        /// </summary>
        private const string CustomerEdgeServerServiceUri = "customers/{0}/edgeservers/{1}/services/{2}";
        /// <summary>
        /// The route names only the customer and the edge server. RegistryRequest adds the hive,
        /// key and value name as query values for get, set and delete alike.
        /// </summary>
        private const string CustomerEdgeServerRegistryUri = "customers/{0}/edgeservers/{1}/registry";

        /// <summary>
        /// The version travels in the query, not the path, so this route has no placeholder.
        /// </summary>
        private const string ConnectorInstallationStateUri = "connectorinstallation/versionstate";
        private const string ConnectorPackagesUri = "connectorpackages";
        private const string AgentProcessesUri = "agentprocesses";
        private const string AgentProcessDetailsUri = "agentprocesses/details";

        // Service Bus subscriptions (obsolete)
        private const string SubscriptionsUri = "subscriptions";
        /// <summary>
        /// {0} takes the subscription id for get, put and delete.
        /// </summary>
        private const string SubscriptionUri = "subscriptions/{0}";
        private const string SubscriptionsAvailabilityUri = "subscriptions/availability";

        // Maintenance
        private const string MaintenanceUri = "maintenance";
        /// <summary>
        /// The route with a location id in {0} serves get, update and delete for one location. The
        /// bare MaintenanceUri serves list, create and a delete with no id.
        /// </summary>
        private const string LocationMaintenanceUri = "maintenance/{0}";
        /// <summary>
        /// {0} receives a history id when DeleteMaintenanceHistory uses this template and an edge
        /// server id when GetMaintenanceHistory does; the two calls differ in HTTP method.
        /// </summary>
        private const string MaintenanceHistoryUri = "maintenancehistory/{0}";
        private const string MaintenanceHistoryOverrideUri = "maintenancehistory/override";

        // Canary releases and manifests
        private const string ReleaseInfoUri = "canary/releaseinfo";
        private const string ReleaseInfoSummaryUri = "canary/releaseinfo/summary";
        private const string ConnectorApplianceReleaseInfoUri = "canary/connectorappliance/releaseinfo";
        /// <summary>
        /// Used only for DELETE, with a manifest id in {0}.
        /// </summary>
        private const string ConnectorApplianceManifestUri = "canary/connectorappliance/manifests/{0}";
        private const string ManifestsUri = "canary/manifests";
        private const string ManifestUri = "canary/manifests/{0}";
        private const string ManifestsStateUri = "canary/manifests/state";
        /// <summary>
        /// Used with PUT; the flag travels as the isCritical query value, not in a body.
        /// </summary>
        private const string ManifestCriticalUri = "canary/manifests/{0}/critical";
        private const string RollbackUri = "canary/rollback";
        private const string MigrateUri = "canary/migrate";
        private const string CanaryFeaturesUri = "canary/features";
        /// <summary>
        /// {0} is the feature name. UpsertCanaryFeature and DeleteCanaryFeature share this route.
        /// </summary>
        private const string CanaryFeatureUri = "canary/features/{0}";
        private const string CanaryCustomerUri = "canary/customers/{0}";
        /// <summary>
        /// The placeholders take the customer id, then the manifest id, in the order
        /// UpdateCustomerManifest passes them.
        /// </summary>
        private const string CanaryCustomerManifestUri = "canary/customers/{0}/manifests/{1}";

        // Component manifests and connector roles
        private const string ComponentManifestsUri = "componentmanifests";
        private const string ComponentManifestUri = "componentmanifests/{0}";
        private const string ConnectorRolesUri = "connectorroles";
        private const string ConnectorRoleUri = "connectorroles/{0}";
        /// <summary>
        /// This route takes a role name, while ConnectorRoleUri takes a role id in the same
        /// position.
        /// </summary>
        private const string ConnectorRoleByNameUri = "connectorroles/names/{0}";

        // Use cases
        private const string UseCasesUri = "usecases";
        private const string UseCaseUri = "usecases/{0}";
        private const string OptionalUseCasesUri = "optionalusecases";
        /// <summary>
        /// {0} takes the resourceLocation argument of the customer use case calls, not a customer
        /// id.
        /// </summary>
        private const string CustomerUseCasesUri = "customerusecases/{0}";

        // Customer settings
        private const string CustomerSettingsUri = "customersettings";
        /// <summary>
        /// The key route takes CreatePath posts and key deletes. The value route below takes
        /// SetValue puts and value deletes. DeleteCustomerSetting picks between the two by the
        /// model's Name.
        /// </summary>
        private const string CustomerSettingKeyUri = "customersettings/key";
        private const string CustomerSettingValueUri = "customersettings/value";
        /// <summary>
        /// Deletes a single setting by id; no other call uses this template.
        /// </summary>
        private const string CustomerSettingUri = "customersettings/{0}";

        /// <summary>
        /// The depth a registry read has unless the model asks for another (EdgeServeRegistryGetValueModel.MaxDepth);
        /// only another depth is sent.
        /// </summary>
        private const int DefaultRegistryMaxDepth = 1;

        /// <summary>
        /// Initializes a new instance of the <see cref="AgentHubClient" /> class.
        /// </summary>
        /// <param name="serviceUri">Base uri of the agent hub service</param>
        public AgentHubClient(string serviceUri)
            : base(serviceUri)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AgentHubClient" /> class.
        /// </summary>
        /// <param name="client">Maintains its own HttpClient instance</param>
        public AgentHubClient(HttpClient client)
            : base(client)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AgentHubClient" /> class, authenticating and
        /// retrying as <paramref name="settings"/> says.
        /// </summary>
        public AgentHubClient(Uri serviceUri, RequestSettings settings, HttpMessageHandler handler = null, bool disposeHandler = true)
            : base(serviceUri, settings, handler, disposeHandler)
        {
        }

        #region Service Bus and log queue

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        public Task<ServiceBusConnectionModel> GetServiceBusConnectionAsync(SubscriptionAvailabilityType? availability = SubscriptionAvailabilityType.Paid)
        {
            // The default Paid sits on both overloads, so a caller of either one gets
            // availability=Paid unless it passes another value or null.
            return GetServiceBusConnectionAsync(CancellationToken.None, availability);
        }

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        public Task<ServiceBusConnectionModel> GetServiceBusConnectionAsync(CancellationToken cancellationToken, SubscriptionAvailabilityType? availability = SubscriptionAvailabilityType.Paid)
        {
            var builder = ServiceRequest.Get(ServiceBusConnectionUri);
            // A null availability leaves the query out. A value is sent as its enum member name,
            // so the default sends availability=Paid.
            if (availability.HasValue)
                builder.WithQuery("availability", availability.Value.ToString());

            // The builder is kept in a variable, not chained, because the query is added only on
            // one branch; Build runs after that branch.
            return SendAsync<ServiceBusConnectionModel>(builder.Build(), cancellationToken);
        }

        public Task<LogQueueConnectionModel> GetLogQueueConnectionAsync()
        {
            return GetLogQueueConnectionAsync(CancellationToken.None);
        }

        public Task<LogQueueConnectionModel> GetLogQueueConnectionAsync(CancellationToken cancellationToken)
        {
            // The route has no arguments, so only the token varies between the two overloads.
            return SendAsync<LogQueueConnectionModel>(ServiceRequest.Get(LogQueueConnectionUri).Build(), cancellationToken);
        }

        #endregion

        #region Messages and health data

        public Task<EdgeServerMessageResponse> PostEdgeServersMessagesAsync(EdgeServerMessageRequest model)
        {
            // Delegates with CancellationToken.None, so this call cannot be cancelled.
            return PostEdgeServersMessagesAsync(model, CancellationToken.None);
        }

        public Task<EdgeServerMessageResponse> PostEdgeServersMessagesAsync(EdgeServerMessageRequest model, CancellationToken cancellationToken)
        {
            // This method is not async, so if the check throws, it throws at the call itself
            // rather than through the returned task.
            ThrowIfNull(model, nameof(model));

            // The whole model is serialized as the JSON body of a POST to the shared messages
            // route.
            var request = ServiceRequest.Post(EdgeServersMessagesUri).WithBodyAsJson(model).Build();
            return SendAsync<EdgeServerMessageResponse>(request, cancellationToken);
        }

        public Task<bool> PostHealthDataAsync(ConnectorHealthDataModel model, CancellationToken cancellationToken)
        {
            ThrowIfNull(model, nameof(model));

            var request = ServiceRequest.Post(HealthDataUri).WithBodyAsJson(model).Build();
            // The reply goes through SendAsync's bool rule: an empty 2xx body gives true, and only
            // a body that reads false gives false.
            return SendAsync<bool>(request, cancellationToken);
        }

        public Task<GetMessagesResult> GetMessages(GetMessagesRequest getMessagesRequest)
        {
            return GetMessages(getMessagesRequest, CancellationToken.None);
        }

        public Task<GetMessagesResult> GetMessages(GetMessagesRequest getMessagesRequest, CancellationToken cancellationToken)
        {
            ThrowIfNull(getMessagesRequest, nameof(getMessagesRequest));
            // The id goes to Path, whose Uri.EscapeDataString throws ArgumentNullException on
            // null. Checking it here stops a null id, and an empty one, before any route is built.
            ThrowIfNullOrEmpty(getMessagesRequest.EdgeServerId, nameof(getMessagesRequest.EdgeServerId));

            // Escaping keeps the id as one segment. For example, the id a/b gives
            // edgeservers/a%2Fb/messages.
            var request = ServiceRequest.Get(Path(EdgeServerMessagesUri, getMessagesRequest.EdgeServerId)).Build();
            return SendAsync<GetMessagesResult>(request, cancellationToken);
        }

        #endregion

        #region Agent processes and connector packages

        public Task<AllCustomersEdgeServersGetResultModel> GetAllCustomersEdgeServersBySegmentAsync(CancellationToken cancellationToken, int take, string continuationToken)
        {
            // take is sent on every call. continuationToken is added only when it is non-empty, so
            // a first-page call passes null and later calls pass the token from an earlier page.
            var request = ServiceRequest.Get(AllCustomersEdgeServersUri)
                .WithQuery("take", take)
                .WithQueryIfNotNullOrEmpty("continuationToken", continuationToken)
                .Build();
            return SendAsync<AllCustomersEdgeServersGetResultModel>(request, cancellationToken);
        }

        public Task<AgentProcessesModel> GetAgentProcessesAsync(CancellationToken cancellationToken)
        {
            return SendAsync<AgentProcessesModel>(ServiceRequest.Get(AgentProcessesUri).Build(), cancellationToken);
        }

        public Task<AgentProcessModel> AgentProcessDetailsAsync(AgentProcessModel model)
        {
            return AgentProcessDetailsAsync(model, CancellationToken.None);
        }

        public Task<AgentProcessModel> AgentProcessDetailsAsync(AgentProcessModel model, CancellationToken cancellationToken)
        {
            ThrowIfNull(model, nameof(model));

            // Details are requested by POSTing the whole model as the body. The reply is read back
            // as the same AgentProcessModel type.
            var request = ServiceRequest.Post(AgentProcessDetailsUri).WithBodyAsJson(model).Build();
            return SendAsync<AgentProcessModel>(request, cancellationToken);
        }

        public Task<ConnectorInstallationState> GetConnectorInstallationVersionStateAsync(string version, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(version, nameof(version));

            // The checked version goes into the query, e.g.
            // connectorinstallation/versionstate?version=<value>.
            var request = ServiceRequest.Get(ConnectorInstallationStateUri).WithQuery("version", version).Build();
            return SendAsync<ConnectorInstallationState>(request, cancellationToken);
        }

        public Task<ConnectorPackagesModel> GetConnectorPackagesAsync(CancellationToken cancellationToken)
        {
            return SendAsync<ConnectorPackagesModel>(ServiceRequest.Get(ConnectorPackagesUri).Build(), cancellationToken);
        }

        #endregion

        #region Subscriptions (obsolete)

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        public Task<IList<SubscriptionModel>> GetSubscriptionsListAsync()
        {
            return GetSubscriptionsListAsync(CancellationToken.None);
        }

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        public Task<IList<SubscriptionModel>> GetSubscriptionsListAsync(CancellationToken cancellationToken)
        {
            // The list comes back as IList; an empty 2xx body yields null, not an empty list.
            return SendAsync<IList<SubscriptionModel>>(ServiceRequest.Get(SubscriptionsUri).Build(), cancellationToken);
        }

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        public Task<SubscriptionModel> GetSubscriptionsAsync(string id)
        {
            return GetSubscriptionsAsync(id, CancellationToken.None);
        }

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        public Task<SubscriptionModel> GetSubscriptionsAsync(string id, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(id, nameof(id));

            // The id is escaped into subscriptions/{0}, so an id with reserved characters still
            // names one segment.
            return SendAsync<SubscriptionModel>(ServiceRequest.Get(Path(SubscriptionUri, id)).Build(), cancellationToken);
        }

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        public Task<SubscriptionModel> CreateSubscriptionsAsync(SubscriptionCreateModel createModel)
        {
            return CreateSubscriptionsAsync(createModel, CancellationToken.None);
        }

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        public Task<SubscriptionModel> CreateSubscriptionsAsync(SubscriptionCreateModel createModel, CancellationToken cancellationToken)
        {
            ThrowIfNull(createModel, nameof(createModel));

            var request = ServiceRequest.Post(SubscriptionsUri).WithBodyAsJson(createModel).Build();
            return SendAsync<SubscriptionModel>(request, cancellationToken);
        }

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        public Task<SubscriptionModel> UpdateSubscriptionsAsync(string id, SubscriptionUpdateModel model)
        {
            return UpdateSubscriptionsAsync(id, model, CancellationToken.None);
        }

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        public Task<SubscriptionModel> UpdateSubscriptionsAsync(string id, SubscriptionUpdateModel model, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(id, nameof(id));
            ThrowIfNull(model, nameof(model));

            // Both the id and the model are checked before the PUT; the id goes in the route and
            // the model in the body.
            var request = ServiceRequest.Put(Path(SubscriptionUri, id)).WithBodyAsJson(model).Build();
            return SendAsync<SubscriptionModel>(request, cancellationToken);
        }

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        public Task<bool> DeleteSubscriptionsAsync(string id)
        {
            return DeleteSubscriptionsAsync(id, CancellationToken.None);
        }

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        public Task<bool> DeleteSubscriptionsAsync(string id, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(id, nameof(id));

            // The reply is read as bool, so an empty 2xx body counts as true.
            return SendAsync<bool>(ServiceRequest.Delete(Path(SubscriptionUri, id)).Build(), cancellationToken);
        }

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        public Task<SubscriptionAvailabilityModel> GetSubscriptionsAvailabilityAsync(SubscriptionAvailabilityType availability)
        {
            return GetSubscriptionsAvailabilityAsync(availability, CancellationToken.None);
        }

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        public Task<SubscriptionAvailabilityModel> GetSubscriptionsAvailabilityAsync(SubscriptionAvailabilityType availability, CancellationToken cancellationToken)
        {
            // Here availability is not nullable, so the query is sent on every call, unlike
            // GetServiceBusConnectionAsync, where null leaves it out.
            var request = ServiceRequest.Get(SubscriptionsAvailabilityUri).WithQuery("availability", availability.ToString()).Build();
            return SendAsync<SubscriptionAvailabilityModel>(request, cancellationToken);
        }

        #endregion

        #region Edge servers

        public Task<EdgeServerCreateModel> CreateEdgeServersAsync(EdgeServerCreateModel createModel, CancellationToken cancellationToken = default)
        {
            ThrowIfNull(createModel, nameof(createModel));

            // The reply is read back as EdgeServerCreateModel, the same type that was posted.
            var request = ServiceRequest.Post(EdgeServersUri).WithBodyAsJson(createModel).Build();
            return SendAsync<EdgeServerCreateModel>(request, cancellationToken);
        }

        public Task<bool> DeleteEdgeServersAsync(string id, CancellationToken cancellationToken = default)
        {
            ThrowIfNullOrEmpty(id, nameof(id));

            // A delete reads bool, so any 2xx with an empty body yields true; any other status
            // throws from SendAsync.
            return SendAsync<bool>(ServiceRequest.Delete(Path(EdgeServerUri, id)).Build(), cancellationToken);
        }

        public Task<EdgeServerModel> GetEdgeServerAsync(string id, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(id, nameof(id));

            return SendAsync<EdgeServerModel>(ServiceRequest.Get(Path(EdgeServerUri, id)).Build(), cancellationToken);
        }

        public Task<IEnumerable<EdgeServersGetResultModel>> GetEdgeServersListAsync(CancellationToken cancellationToken)
        {
            // The short overloads pass null and false, which add neither connectorType nor
            // retrieveExpectedVersion, so this call sends a bare GET edgeservers.
            return GetEdgeServersListAsync(null, false, cancellationToken);
        }

        public Task<IEnumerable<EdgeServersGetResultModel>> GetEdgeServersListAsync(string connectorType, CancellationToken cancellationToken)
        {
            return GetEdgeServersListAsync(connectorType, false, cancellationToken);
        }

        public Task<IEnumerable<EdgeServersGetResultModel>> GetEdgeServersListAsync(string connectorType, bool retrieveExpectedVersion, CancellationToken cancellationToken = default)
        {
            // connectorType is dropped when null or empty, so both values give the same request.
            var builder = ServiceRequest.Get(EdgeServersUri).WithQueryIfNotNullOrEmpty("connectorType", connectorType);
            // Only true is sent. false gives the same request as leaving the flag out.
            if (retrieveExpectedVersion)
                builder.WithQuery("retrieveExpectedVersion", true);

            // Build runs after the optional flag has been added, which is why the builder is not
            // chained.
            return SendAsync<IEnumerable<EdgeServersGetResultModel>>(builder.Build(), cancellationToken);
        }

        public Task<IEnumerable<EdgeServersGetResultModel>> GetEdgeServersByLocationAsync(string location, CancellationToken cancellationToken = default)
        {
            ThrowIfNullOrEmpty(location, nameof(location));

            // The location is escaped into locations/{0}/edgeservers. Unlike
            // GetEdgeServersListAsync, this route takes no query.
            var request = ServiceRequest.Get(Path(LocationEdgeServersUri, location)).Build();
            return SendAsync<IEnumerable<EdgeServersGetResultModel>>(request, cancellationToken);
        }

        public Task<List<EdgeServersGetResultModel>> UpdateEdgeServersAsync(EdgeServersUpdateModel updateModel, CancellationToken cancellationToken)
        {
            ThrowIfNull(updateModel, nameof(updateModel));

            // The bulk update PUTs to the collection route and reads back a list. The overload
            // below PUTs to a single server's route and reads back one result model.
            var request = ServiceRequest.Put(EdgeServersUri).WithBodyAsJson(updateModel).Build();
            return SendAsync<List<EdgeServersGetResultModel>>(request, cancellationToken);
        }

        public Task<EdgeServerUpdateResultModel> UpdateEdgeServersAsync(string id, EdgeServerUpdateModel updateModel, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(id, nameof(id));
            ThrowIfNull(updateModel, nameof(updateModel));

            // Here the id names the server in the route, while the model in the body holds the
            // changes.
            var request = ServiceRequest.Put(Path(EdgeServerUri, id)).WithBodyAsJson(updateModel).Build();
            return SendAsync<EdgeServerUpdateResultModel>(request, cancellationToken);
        }

        public Task<EdgeServerServiceModel> GetEdgeServerService(string customerId, string id, string service, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(customerId, nameof(customerId));
            ThrowIfNullOrEmpty(id, nameof(id));
            ThrowIfNullOrEmpty(service, nameof(service));

            // All three ids are checked first, because Path would fail on null and an empty one
            // would leave an empty segment.
            var request = ServiceRequest.Get(Path(CustomerEdgeServerServiceUri, customerId, id, service)).Build();
            return SendAsync<EdgeServerServiceModel>(request, cancellationToken);
        }

        public Task<string> UpdateEdgeServerService(string customerId, string id, string service, EdgeServerServiceModel edgeServerServiceModel, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(customerId, nameof(customerId));
            ThrowIfNullOrEmpty(id, nameof(id));
            ThrowIfNullOrEmpty(service, nameof(service));
            ThrowIfNull(edgeServerServiceModel, nameof(edgeServerServiceModel));

            var request = ServiceRequest.Put(Path(CustomerEdgeServerServiceUri, customerId, id, service)).WithBodyAsJson(edgeServerServiceModel).Build();
            // The reply is read as string. A JSON string body is deserialized, any other body is
            // returned as raw text, and an empty body comes back as an empty string, not null.
            return SendAsync<string>(request, cancellationToken);
        }

        public Task<EdgeServerModel> LeaseEdgeServer(EdgeServerLeaseModel edgeServerLeaseModel, CancellationToken cancellationToken)
        {
            ThrowIfNull(edgeServerLeaseModel, nameof(edgeServerLeaseModel));

            var request = ServiceRequest.Post(EdgeServersLeaseUri).WithBodyAsJson(edgeServerLeaseModel).Build();
            // The lease request goes in the body, and the reply is read as the leased
            // EdgeServerModel.
            return SendAsync<EdgeServerModel>(request, cancellationToken);
        }

        public Task RebootEdgeServer(EdgeServerRebootModel edgeServerRebootModel, CancellationToken cancellationToken)
        {
            ThrowIfNull(edgeServerRebootModel, nameof(edgeServerRebootModel));

            var request = ServiceRequest.Post(EdgeServersRebootUri).WithBodyAsJson(edgeServerRebootModel).Build();
            // SendAsync<bool> parses the body, but the returned Task hides the bool, so callers
            // see only completion or an HttpResponseException.
            return SendAsync<bool>(request, cancellationToken);
        }

        public Task ForceRebootEdgeServer(EdgeServerRebootModel edgeServerRebootModel, CancellationToken cancellationToken)
        {
            ThrowIfNull(edgeServerRebootModel, nameof(edgeServerRebootModel));

            var request = ServiceRequest.Post(EdgeServersForceRebootUri).WithBodyAsJson(edgeServerRebootModel).Build();
            // Same body type and result handling as RebootEdgeServer; the request goes to the
            // force-reboot route.
            return SendAsync<bool>(request, cancellationToken);
        }

        public Task<EdgeServerMachineInfoModel> UpdateMachineInfoAsync(string id, EdgeServerMachineInfoModel machineInfoModel, CancellationToken cancellationToken = default)
        {
            ThrowIfNullOrEmpty(id, nameof(id));
            ThrowIfNull(machineInfoModel, nameof(machineInfoModel));

            var request = ServiceRequest.Put(Path(EdgeServerMachineInfoUri, id)).WithBodyAsJson(machineInfoModel).Build();
            // The machine info is written with PUT and read back as the same model type that
            // GetMachineInfoAsync returns.
            return SendAsync<EdgeServerMachineInfoModel>(request, cancellationToken);
        }

        public Task<EdgeServerMachineInfoModel> GetMachineInfoAsync(string id, CancellationToken cancellationToken = default)
        {
            ThrowIfNullOrEmpty(id, nameof(id));

            return SendAsync<EdgeServerMachineInfoModel>(ServiceRequest.Get(Path(EdgeServerMachineInfoUri, id)).Build(), cancellationToken);
        }

        public Task<IEnumerable<string>> GetAllCustomersWithConnectors()
        {
            // Delegates to GetAllCustomersWithConnectorsAsync with CancellationToken.None.
            return GetAllCustomersWithConnectorsAsync(CancellationToken.None);
        }

        public Task<IEnumerable<string>> GetAllCustomersWithConnectorsAsync(CancellationToken cancellationToken)
        {
            // The reply is read as a sequence of strings; an empty 2xx body yields null.
            return SendAsync<IEnumerable<string>>(ServiceRequest.Get(CustomersWithConnectorsUri).Build(), cancellationToken);
        }

        public Task<DateTime> UtcTimeAsync()
        {
            // DateTime is neither string nor bool, so an empty body yields default(DateTime), i.e.
            // DateTime.MinValue. Any other body is parsed as a JSON date with
            // ServiceRequest.JsonOptions.
            return SendAsync<DateTime>(ServiceRequest.Get(UtcTimeUri).Build(), CancellationToken.None);
        }

        #endregion

        #region Maintenance

        public Task<IEnumerable<MaintenanceModel>> GetAllMaintenance(CancellationToken cancellationToken)
        {
            return SendAsync<IEnumerable<MaintenanceModel>>(ServiceRequest.Get(MaintenanceUri).Build(), cancellationToken);
        }

        public Task<MaintenanceModel> GetMaintenance(string locationId, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(locationId, nameof(locationId));

            // The location id fills maintenance/{0}. The same route serves UpdateMaintenance and
            // DeleteMaintenance.
            return SendAsync<MaintenanceModel>(ServiceRequest.Get(Path(LocationMaintenanceUri, locationId)).Build(), cancellationToken);
        }

        public Task<IEnumerable<MaintenanceModel>> CreateMaintenance(MaintenanceModel model, CancellationToken cancellationToken)
        {
            ThrowIfNull(model, nameof(model));

            var request = ServiceRequest.Post(MaintenanceUri).WithBodyAsJson(model).Build();
            // Create and update both read a list of MaintenanceModel back, not the single item
            // that was sent.
            return SendAsync<IEnumerable<MaintenanceModel>>(request, cancellationToken);
        }

        public Task<IEnumerable<MaintenanceModel>> UpdateMaintenance(UpdateMaintenanceModel model, string locationId, CancellationToken cancellationToken)
        {
            ThrowIfNull(model, nameof(model));
            ThrowIfNullOrEmpty(locationId, nameof(locationId));

            // The location id goes in the route and the update model in the body. Both are checked
            // before the request is built.
            var request = ServiceRequest.Put(Path(LocationMaintenanceUri, locationId)).WithBodyAsJson(model).Build();
            return SendAsync<IEnumerable<MaintenanceModel>>(request, cancellationToken);
        }

        public Task<bool> DeleteMaintenanceByCustomer(CancellationToken cancellationToken)
        {
            // A DELETE on the collection route with no id or query, so its scope comes from the
            // base address alone.
            return SendAsync<bool>(ServiceRequest.Delete(MaintenanceUri).Build(), cancellationToken);
        }

        public Task<bool> DeleteMaintenance(string locationId, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(locationId, nameof(locationId));

            return SendAsync<bool>(ServiceRequest.Delete(Path(LocationMaintenanceUri, locationId)).Build(), cancellationToken);
        }

        public Task<bool> DeleteMaintenanceHistory(string customerId, string historyId, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(customerId, nameof(customerId));
            ThrowIfNullOrEmpty(historyId, nameof(historyId));

            // historyId fills the route and customerId goes in the query. Both must be non-empty
            // before the request is built.
            var request = ServiceRequest.Delete(Path(MaintenanceHistoryUri, historyId)).WithQuery("customerId", customerId).Build();
            return SendAsync<bool>(request, cancellationToken);
        }

        public Task<IEnumerable<MaintenanceHistoryModel>> GetMaintenanceHistory(string edgeServerId, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(edgeServerId, nameof(edgeServerId));

            // The edge server id fills the same slot that DeleteMaintenanceHistory fills with a
            // history id.
            return SendAsync<IEnumerable<MaintenanceHistoryModel>>(ServiceRequest.Get(Path(MaintenanceHistoryUri, edgeServerId)).Build(), cancellationToken);
        }

        public Task<IEnumerable<MaintenanceHistoryModel>> UpdateMaintenanceHistoryOverride(UpdateMaintenanceHistoryOverrideModel model, CancellationToken cancellationToken)
        {
            ThrowIfNull(model, nameof(model));

            var request = ServiceRequest.Put(MaintenanceHistoryOverrideUri).WithBodyAsJson(model).Build();
            // A PUT to a fixed route; the model carries what to override, and a list of history
            // entries comes back.
            return SendAsync<IEnumerable<MaintenanceHistoryModel>>(request, cancellationToken);
        }

        #endregion

        #region Edge server registry

        public Task<EdgeServerRegistryResultModel> GetRegistryValueAsync(string customerId, string id, EdgeServeRegistryGetValueModel model)
        {
            return GetRegistryValueAsync(customerId, id, model, CancellationToken.None);
        }

        public Task<EdgeServerRegistryResultModel> GetRegistryValueAsync(string customerId, string id, EdgeServeRegistryGetValueModel model, CancellationToken cancellationToken)
        {
            // Only the model is checked here. The customer id, server id and hive are checked
            // inside RegistryRequest before its builder is created.
            ThrowIfNull(model, nameof(model));

            // ServiceRequest.Get is passed as a method group and converted to a Func, so one
            // helper can start a GET, PUT or DELETE.
            var builder = RegistryRequest(ServiceRequest.Get, customerId, id, model.RegistryHive, model.Key, model.Name);
            // For example, MaxDepth 1 sends no maxDepth value, and MaxDepth 3 adds maxDepth=3.
            if (model.MaxDepth != DefaultRegistryMaxDepth)
                builder.WithQuery("maxDepth", model.MaxDepth);

            // The builder was kept unbuilt so the optional query could be added first.
            return SendAsync<EdgeServerRegistryResultModel>(builder.Build(), cancellationToken);
        }

        public Task<EdgeServerRegistryResultModel> SetRegistryValueAsync(string customerId, string id, EdgeServeRegistrySetValueModel model)
        {
            return SetRegistryValueAsync(customerId, id, model, CancellationToken.None);
        }

        public Task<EdgeServerRegistryResultModel> SetRegistryValueAsync(string customerId, string id, EdgeServeRegistrySetValueModel model, CancellationToken cancellationToken)
        {
            ThrowIfNull(model, nameof(model));

            // Set names the value in the query, as get and delete do, and also sends the whole
            // model as the JSON body.
            var request = RegistryRequest(ServiceRequest.Put, customerId, id, model.RegistryHive, model.Key, model.Name)
                .WithBodyAsJson(model)
                .Build();
            return SendAsync<EdgeServerRegistryResultModel>(request, cancellationToken);
        }

        public Task<EdgeServerRegistryResultModel> DeleteRegistryValueAsync(string customerId, string id, EdgeServeRegistryDeleteValueModel model)
        {
            return DeleteRegistryValueAsync(customerId, id, model, CancellationToken.None);
        }

        public Task<EdgeServerRegistryResultModel> DeleteRegistryValueAsync(string customerId, string id, EdgeServeRegistryDeleteValueModel model, CancellationToken cancellationToken)
        {
            ThrowIfNull(model, nameof(model));

            // Delete carries no body; the query alone names the value to remove.
            var request = RegistryRequest(ServiceRequest.Delete, customerId, id, model.RegistryHive, model.Key, model.Name).Build();
            return SendAsync<EdgeServerRegistryResultModel>(request, cancellationToken);
        }

        /// <summary>
        /// The value is named by hive, key and value name in the query, the same for get, set and
        /// delete.
        /// </summary>
        private static IServiceRequestBuilder RegistryRequest(Func<string, IServiceRequestBuilder> method, string customerId, string id, string hive, string key, string name)
        {
            // The hive must be non-empty. key and name are not checked here and are passed to
            // WithQuery as they are.
            ThrowIfNullOrEmpty(customerId, nameof(customerId));
            ThrowIfNullOrEmpty(id, nameof(id));
            ThrowIfNullOrEmpty(hive, nameof(hive));

            // For example, customer "c 1" and server "es1" give
            // customers/c%201/edgeservers/es1/registry, with hive, key and name added as query
            // values.
            return method(Path(CustomerEdgeServerRegistryUri, customerId, id))
                .WithQuery("hive", hive)
                .WithQuery("key", key)
                .WithQuery("name", name);
        }

        #endregion

        #region Canary releases and manifests

        public Task<CanaryReleaseInfo> GetReleaseInfo()
        {
            // Overloads without a token use CancellationToken.None, so these canary reads cannot
            // be cancelled.
            return SendAsync<CanaryReleaseInfo>(ServiceRequest.Get(ReleaseInfoUri).Build(), CancellationToken.None);
        }

        public Task<ConnectorApplianceCanaryReleaseInfo> GetConnectorApplianceReleaseInfo(CancellationToken cancellationToken)
        {
            // Reads the appliance's release info from its own route, with a separate result type.
            return SendAsync<ConnectorApplianceCanaryReleaseInfo>(ServiceRequest.Get(ConnectorApplianceReleaseInfoUri).Build(), cancellationToken);
        }

        public Task<ReleaseInfoSummary> GetReleaseInfoSummary()
        {
            return SendAsync<ReleaseInfoSummary>(ServiceRequest.Get(ReleaseInfoSummaryUri).Build(), CancellationToken.None);
        }

        public Task<CanaryReleaseInfo> UpdateManifestCanaryState(ManifestCanaryStateUpdateModel state)
        {
            // Passes null manifestType and manifestName, which WithQueryIfNotNullOrEmpty drops, so
            // the update carries only the state body.
            return UpdateManifestCanaryState(state, null, null, CancellationToken.None);
        }

        public Task<CanaryReleaseInfo> UpdateManifestCanaryState(ManifestCanaryStateUpdateModel state, string manifestType, string manifestName, CancellationToken cancellationToken)
        {
            ThrowIfNull(state, nameof(state));

            // Each manifest filter is added only when it is non-empty; the state model is always
            // the body.
            var request = ServiceRequest.Put(ManifestsStateUri)
                .WithQueryIfNotNullOrEmpty("manifestType", manifestType)
                .WithQueryIfNotNullOrEmpty("manifestName", manifestName)
                .WithBodyAsJson(state)
                .Build();
            return SendAsync<CanaryReleaseInfo>(request, cancellationToken);
        }

        public Task<CanaryReleaseInfo> UpdateManifestCriticalFlag(bool isCritical, string manifestId)
        {
            ThrowIfNullOrEmpty(manifestId, nameof(manifestId));

            // isCritical is sent either way, as true or false, while the manifest id fills the
            // route.
            var request = ServiceRequest.Put(Path(ManifestCriticalUri, manifestId)).WithQuery("isCritical", isCritical).Build();
            return SendAsync<CanaryReleaseInfo>(request, CancellationToken.None);
        }

        public Task<CanaryReleaseInfo> CreateNewManifest(ConnectorManifestCreateModel manifest, CancellationToken cancellationToken = default)
        {
            // Forwards null filters, so the create sends only the manifest body to
            // canary/manifests.
            return CreateNewManifest(manifest, null, null, cancellationToken);
        }

        public Task<CanaryReleaseInfo> CreateNewManifest(ConnectorManifestCreateModel manifest, string manifestType, string manifestName, CancellationToken cancellationToken = default)
        {
            ThrowIfNull(manifest, nameof(manifest));

            // Same query rules as UpdateManifestCanaryState, but with POST to the collection
            // route.
            var request = ServiceRequest.Post(ManifestsUri)
                .WithQueryIfNotNullOrEmpty("manifestType", manifestType)
                .WithQueryIfNotNullOrEmpty("manifestName", manifestName)
                .WithBodyAsJson(manifest)
                .Build();
            return SendAsync<CanaryReleaseInfo>(request, cancellationToken);
        }

        public Task<CanaryReleaseInfo> UpdateRollback(bool rollback)
        {
            // The flag is sent on every call, so false is an explicit rollback=false, not an
            // omitted value.
            var request = ServiceRequest.Put(RollbackUri).WithQuery("rollback", rollback).Build();
            return SendAsync<CanaryReleaseInfo>(request, CancellationToken.None);
        }

        public Task<ConnectorCanaryFeature> UpsertCanaryFeature(ConnectorCanaryFeature feature)
        {
            ThrowIfNull(feature, nameof(feature));
            // The name must be non-empty because it fills the route; the same feature object is
            // also sent as the body, so this PUT creates or replaces it.
            ThrowIfNullOrEmpty(feature.Name, nameof(feature.Name));

            var request = ServiceRequest.Put(Path(CanaryFeatureUri, feature.Name)).WithBodyAsJson(feature).Build();
            return SendAsync<ConnectorCanaryFeature>(request, CancellationToken.None);
        }

        public Task<ConnectorCanaryFeatures> GetCanaryFeatures()
        {
            return SendAsync<ConnectorCanaryFeatures>(ServiceRequest.Get(CanaryFeaturesUri).Build(), CancellationToken.None);
        }

        public Task<bool> DeleteCanaryFeature(string name)
        {
            ThrowIfNullOrEmpty(name, nameof(name));

            // The feature name is escaped into canary/features/{0}; the reply is read as bool.
            return SendAsync<bool>(ServiceRequest.Delete(Path(CanaryFeatureUri, name)).Build(), CancellationToken.None);
        }

        public Task<CanaryCustomer> UpdateCustomerManifest(string customerId, string manifestId)
        {
            // Chain: this overload adds a token, the next passes null for pinBuild, and the
            // private overload then sends no pinBuild value.
            return UpdateCustomerManifest(customerId, manifestId, CancellationToken.None);
        }

        public Task<CanaryCustomer> UpdateCustomerManifest(string customerId, string manifestId, CancellationToken cancellationToken)
        {
            // The null literal cannot convert to bool, so overload resolution picks the private
            // bool? overload here.
            return UpdateCustomerManifest(customerId, manifestId, null, cancellationToken);
        }

        public Task<CanaryCustomer> UpdateCustomerManifest(string customerId, string manifestId, bool pinBuild, CancellationToken cancellationToken)
        {
            // The cast selects the private bool? overload. Without it, the call would match this
            // bool overload itself and recurse without end.
            return UpdateCustomerManifest(customerId, manifestId, (bool?)pinBuild, cancellationToken);
        }

        private Task<CanaryCustomer> UpdateCustomerManifest(string customerId, string manifestId, bool? pinBuild, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(customerId, nameof(customerId));
            ThrowIfNullOrEmpty(manifestId, nameof(manifestId));

            var builder = ServiceRequest.Put(Path(CanaryCustomerManifestUri, customerId, manifestId));
            // true and false both send pinBuild; only null leaves it out, so pinBuild=false is not
            // the same as passing no value.
            if (pinBuild.HasValue)
                builder.WithQuery("pinBuild", pinBuild.Value);

            return SendAsync<CanaryCustomer>(builder.Build(), cancellationToken);
        }

        public Task<bool> DeleteManifest(string manifestId)
        {
            ThrowIfNullOrEmpty(manifestId, nameof(manifestId));

            // The manifest id is escaped into canary/manifests/{0} for the delete.
            return SendAsync<bool>(ServiceRequest.Delete(Path(ManifestUri, manifestId)).Build(), CancellationToken.None);
        }

        public Task<bool> DeleteConnectorApplianceBundle(string manifestId, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(manifestId, nameof(manifestId));

            return SendAsync<bool>(ServiceRequest.Delete(Path(ConnectorApplianceManifestUri, manifestId)).Build(), cancellationToken);
        }

        public Task<CanaryCustomer> CreateCanaryCustomer(string customerId)
        {
            ThrowIfNullOrEmpty(customerId, nameof(customerId));

            // A POST with no body: the customer id in the route is all the request carries.
            return SendAsync<CanaryCustomer>(ServiceRequest.Post(Path(CanaryCustomerUri, customerId)).Build(), CancellationToken.None);
        }

        public Task<CanaryCustomer> GetCustomer(string customerId, bool extendedData = false)
        {
            // Passes null manifest filters, which are dropped. extendedData defaults to false but
            // is still sent.
            return GetCustomer(customerId, null, null, extendedData, CancellationToken.None);
        }

        public Task<CanaryCustomer> GetCustomer(string customerId, string manifestName, string manifestType, bool extendedData, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(customerId, nameof(customerId));

            // extendedData is sent on every call, e.g. extendedData=false, while each manifest
            // filter is added only when it is non-empty.
            var request = ServiceRequest.Get(Path(CanaryCustomerUri, customerId))
                .WithQueryIfNotNullOrEmpty("manifestName", manifestName)
                .WithQueryIfNotNullOrEmpty("manifestType", manifestType)
                .WithQuery("extendedData", extendedData)
                .Build();
            return SendAsync<CanaryCustomer>(request, cancellationToken);
        }

        public Task<bool> DeleteCanaryCustomer(string customerId)
        {
            ThrowIfNullOrEmpty(customerId, nameof(customerId));

            // Deletes the canary customer by id; an empty 2xx body reads as true.
            return SendAsync<bool>(ServiceRequest.Delete(Path(CanaryCustomerUri, customerId)).Build(), CancellationToken.None);
        }

        public Task<CanaryReleaseInfo> MigrateManifests(bool force, bool reverseMigrate = false)
        {
            // Both flags are sent on every call, so the default reverseMigrate=false reaches the
            // service explicitly.
            var request = ServiceRequest.Post(MigrateUri)
                .WithQuery("force", force)
                .WithQuery("reverseMigrate", reverseMigrate)
                .Build();
            return SendAsync<CanaryReleaseInfo>(request, CancellationToken.None);
        }

        #endregion

        #region Component manifests and connector roles

        public Task<IEnumerable<ProviderManifest>> GetComponentManifests(CancellationToken cancellationToken)
        {
            return SendAsync<IEnumerable<ProviderManifest>>(ServiceRequest.Get(ComponentManifestsUri).Build(), cancellationToken);
        }

        public Task<ProviderManifest> GetComponentManifest(string id, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(id, nameof(id));

            // The id is escaped into componentmanifests/{0}; the same route serves the delete
            // below.
            return SendAsync<ProviderManifest>(ServiceRequest.Get(Path(ComponentManifestUri, id)).Build(), cancellationToken);
        }

        public Task<ProviderManifest> CreateComponentManifest(ProviderManifest createModel, CancellationToken cancellationToken)
        {
            ThrowIfNull(createModel, nameof(createModel));

            var request = ServiceRequest.Post(ComponentManifestsUri).WithBodyAsJson(createModel).Build();
            // The posted ProviderManifest comes back as the reply type.
            return SendAsync<ProviderManifest>(request, cancellationToken);
        }

        public Task<bool> DeleteComponentManifest(string id, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(id, nameof(id));

            return SendAsync<bool>(ServiceRequest.Delete(Path(ComponentManifestUri, id)).Build(), cancellationToken);
        }

        public Task<ConnectorRoleModel> GetConnectorRole(string id, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(id, nameof(id));

            return SendAsync<ConnectorRoleModel>(ServiceRequest.Get(Path(ConnectorRoleUri, id)).Build(), cancellationToken);
        }

        public Task<ConnectorRoleModel> GetConnectorRoleByName(string name, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(name, nameof(name));

            // Looks up by name through connectorroles/names/{0}, not by id.
            return SendAsync<ConnectorRoleModel>(ServiceRequest.Get(Path(ConnectorRoleByNameUri, name)).Build(), cancellationToken);
        }

        public Task<IEnumerable<ConnectorRoleModel>> GetConnectorRoles(CancellationToken cancellationToken)
        {
            return SendAsync<IEnumerable<ConnectorRoleModel>>(ServiceRequest.Get(ConnectorRolesUri).Build(), cancellationToken);
        }

        public Task<ConnectorRoleModel> CreateConnectorRole(ConnectorRoleModel createModel, CancellationToken cancellationToken)
        {
            ThrowIfNull(createModel, nameof(createModel));

            var request = ServiceRequest.Post(ConnectorRolesUri).WithBodyAsJson(createModel).Build();
            // The role is created by POST to the collection route, with the model as the body.
            return SendAsync<ConnectorRoleModel>(request, cancellationToken);
        }

        public Task<ConnectorRoleModel> UpdateConnectorRole(ConnectorRoleModel updateModel, CancellationToken cancellationToken)
        {
            ThrowIfNull(updateModel, nameof(updateModel));
            // The route id comes from the model, so a role without an Id fails here before any
            // request is built.
            ThrowIfNullOrEmpty(updateModel.Id, nameof(updateModel.Id));

            // The same object fills the route and is sent as the body.
            var request = ServiceRequest.Put(Path(ConnectorRoleUri, updateModel.Id)).WithBodyAsJson(updateModel).Build();
            return SendAsync<ConnectorRoleModel>(request, cancellationToken);
        }

        public Task<bool> DeleteConnectorRole(string id, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(id, nameof(id));

            return SendAsync<bool>(ServiceRequest.Delete(Path(ConnectorRoleUri, id)).Build(), cancellationToken);
        }

        #endregion

        #region Use cases

        public Task<ConnectorUseCaseModel> GetConnectorUseCaseByName(string name, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(name, nameof(name));

            // Use cases are addressed by name, not id, in usecases/{0}.
            return SendAsync<ConnectorUseCaseModel>(ServiceRequest.Get(Path(UseCaseUri, name)).Build(), cancellationToken);
        }

        public Task<IEnumerable<ConnectorUseCaseModel>> GetConnectorUseCases(CancellationToken cancellationToken)
        {
            return SendAsync<IEnumerable<ConnectorUseCaseModel>>(ServiceRequest.Get(UseCasesUri).Build(), cancellationToken);
        }

        public Task<ConnectorUseCaseModel> CreateConnectorUseCase(ConnectorUseCaseModel createModel, CancellationToken cancellationToken)
        {
            ThrowIfNull(createModel, nameof(createModel));

            var request = ServiceRequest.Post(UseCasesUri).WithBodyAsJson(createModel).Build();
            return SendAsync<ConnectorUseCaseModel>(request, cancellationToken);
        }

        public Task<ConnectorUseCaseModel> UpdateConnectorUseCase(ConnectorUseCaseModel updateModel, CancellationToken cancellationToken)
        {
            ThrowIfNull(updateModel, nameof(updateModel));
            // As with roles, the route segment comes from the model, here its Name.
            ThrowIfNullOrEmpty(updateModel.Name, nameof(updateModel.Name));

            var request = ServiceRequest.Put(Path(UseCaseUri, updateModel.Name)).WithBodyAsJson(updateModel).Build();
            return SendAsync<ConnectorUseCaseModel>(request, cancellationToken);
        }

        public Task<bool> DeleteConnectorUseCase(string name, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(name, nameof(name));

            // Deletes by the escaped name; the reply reads as bool.
            return SendAsync<bool>(ServiceRequest.Delete(Path(UseCaseUri, name)).Build(), cancellationToken);
        }

        public Task<IEnumerable<OptionalUseCaseModel>> GetOptionalUseCases(CancellationToken cancellationToken)
        {
            return SendAsync<IEnumerable<OptionalUseCaseModel>>(ServiceRequest.Get(OptionalUseCasesUri).Build(), cancellationToken);
        }

        public Task<CustomerUseCasesModel> CreateCustomerUseCases(CustomerUseCasesModel createModel, string resourceLocation, CancellationToken cancellationToken)
        {
            ThrowIfNull(createModel, nameof(createModel));
            ThrowIfNullOrEmpty(resourceLocation, nameof(resourceLocation));

            // resourceLocation fills customerusecases/{0}. Create uses POST and update uses PUT on
            // the same route.
            var request = ServiceRequest.Post(Path(CustomerUseCasesUri, resourceLocation)).WithBodyAsJson(createModel).Build();
            return SendAsync<CustomerUseCasesModel>(request, cancellationToken);
        }

        public Task<CustomerUseCasesModel> UpdateCustomerUseCases(CustomerUseCasesModel updateModel, string resourceLocation, CancellationToken cancellationToken)
        {
            ThrowIfNull(updateModel, nameof(updateModel));
            ThrowIfNullOrEmpty(resourceLocation, nameof(resourceLocation));

            var request = ServiceRequest.Put(Path(CustomerUseCasesUri, resourceLocation)).WithBodyAsJson(updateModel).Build();
            return SendAsync<CustomerUseCasesModel>(request, cancellationToken);
        }

        public Task<CustomerUseCasesModel> GetCustomerUseCases(string resourceLocation, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(resourceLocation, nameof(resourceLocation));

            // The same route read with GET; an empty 2xx body yields null.
            return SendAsync<CustomerUseCasesModel>(ServiceRequest.Get(Path(CustomerUseCasesUri, resourceLocation)).Build(), cancellationToken);
        }

        public Task<bool> DeleteCustomerUseCases(string resourceLocation, CancellationToken cancellationToken)
        {
            ThrowIfNullOrEmpty(resourceLocation, nameof(resourceLocation));

            return SendAsync<bool>(ServiceRequest.Delete(Path(CustomerUseCasesUri, resourceLocation)).Build(), cancellationToken);
        }

        #endregion

        #region Customer settings

        public Task<CustomerSettingsModel> GetCustomerSettings(CancellationToken? cancellationToken = null)
        {
            // Each customer-setting call turns a missing token into CancellationToken.None with
            // ??; the nullable parameter lets null be the default.
            return SendAsync<CustomerSettingsModel>(ServiceRequest.Get(CustomerSettingsUri).Build(), cancellationToken ?? CancellationToken.None);
        }

        public Task<string> CreateCustomerSettingKey(WinRegistryHive hive, string subKey, string resourceLocationId = null, CancellationToken? cancellationToken = null)
        {
            // Creating a key sets no Name, Value or ValueType. Only the hive and sub key, joined
            // by SettingPath, name it.
            var model = new CreateCustomerSettingModel
            {
                ResourceLocationId = resourceLocationId,
                Action = CustomerSettingAction.CreatePath,
                Type = CustomerSettingType.WinRegistry,
                SettingPath = SettingPath(hive, subKey)
            };

            // Delegates to the model overload, which checks the model and POSTs it.
            return CreateCustomerSettingKey(model, cancellationToken);
        }

        public Task<string> CreateCustomerSettingKey(CreateCustomerSettingModel model, CancellationToken? cancellationToken = null)
        {
            ThrowIfNull(model, nameof(model));

            var request = ServiceRequest.Post(CustomerSettingKeyUri).WithBodyAsJson(model).Build();
            return SendAsync<string>(request, cancellationToken ?? CancellationToken.None);
        }

        public Task<string> SetCustomerSetting(WinRegistryHive hive, string subKey, string name, WinRegistryDataType dataType, object value, string resourceLocationId = null, CancellationToken? cancellationToken = null)
        {
            // The value is turned into text by SettingValue, and dataType is sent as its enum
            // member name.
            var model = new CreateCustomerSettingModel
            {
                ResourceLocationId = resourceLocationId,
                Action = CustomerSettingAction.SetValue,
                Type = CustomerSettingType.WinRegistry,
                SettingPath = SettingPath(hive, subKey),
                Name = name,
                Value = SettingValue(value),
                ValueType = dataType.ToString()
            };

            // Delegates to the model overload, which PUTs to the value route.
            return SetCustomerSetting(model, cancellationToken);
        }

        public Task<string> SetCustomerSetting(CreateCustomerSettingModel model, CancellationToken? cancellationToken = null)
        {
            ThrowIfNull(model, nameof(model));

            // Values are written with PUT to the value route, while key creation POSTs to the key
            // route.
            var request = ServiceRequest.Put(CustomerSettingValueUri).WithBodyAsJson(model).Build();
            return SendAsync<string>(request, cancellationToken ?? CancellationToken.None);
        }

        public Task DeleteAllCustomerSettings(CancellationToken? cancellationToken = null)
        {
            // A DELETE on the collection route with no id or query; the result bool is hidden by
            // the Task return type.
            return SendAsync<bool>(ServiceRequest.Delete(CustomerSettingsUri).Build(), cancellationToken ?? CancellationToken.None);
        }

        public Task DeleteCustomerSetting(CreateCustomerSettingModel model, CancellationToken? cancellationToken = null)
        {
            // For example, Name empty and SettingPath P give DELETE
            // customersettings/key?settingPath=P. Name N gives DELETE
            // customersettings/value?settingPath=P&name=N. resourceLocationId is added only when
            // set.
            ThrowIfNull(model, nameof(model));

            // A model with a value name names a value; without one, a key.
            var request = ServiceRequest.Delete(string.IsNullOrEmpty(model.Name) ? CustomerSettingKeyUri : CustomerSettingValueUri)
                .WithQueryIfNotNullOrEmpty("resourceLocationId", model.ResourceLocationId)
                .WithQuery("settingPath", model.SettingPath)
                .WithQueryIfNotNullOrEmpty("name", model.Name)
                .Build();
            return SendAsync<bool>(request, cancellationToken ?? CancellationToken.None);
        }

        public Task DeleteCustomerSetting(string settingId, CancellationToken? cancellationToken = null)
        {
            // The id must be non-empty, because it fills customersettings/{0}.
            ThrowIfNullOrEmpty(settingId, nameof(settingId));

            return SendAsync<bool>(ServiceRequest.Delete(Path(CustomerSettingUri, settingId)).Build(), cancellationToken ?? CancellationToken.None);
        }

        /// <summary>
        /// A registry path as the settings store it: the hive, then the sub key, e.g. HKLM\Software\X.
        /// </summary>
        private static string SettingPath(WinRegistryHive hive, string subKey)
        {
            // For example, sub key \Software\X with hive H gives H\Software\X, since TrimStart
            // drops leading backslashes and avoids a doubled separator. A null or empty sub key
            // gives the hive name alone.
            return string.IsNullOrEmpty(subKey) ? hive.ToString() : hive + "\\" + subKey.TrimStart('\\');
        }

        /// <summary>
        /// Setting values travel as text: numbers in the invariant culture, binary data as base64,
        /// anything else (such as a multi-string array) as JSON.
        /// </summary>
        private static string SettingValue(object value)
        {
            // Case order matters. Each type is tested before the catch-all JSON case, which would
            // otherwise quote strings and turn byte arrays into arrays.
            switch (value)
            {
                // Type patterns never match null. Without this case, null would reach the default
                // case and be serialized as the text null.
                case null:
                    return null;
                // Strings are returned unchanged, so abc stays abc rather than becoming a quoted
                // JSON string.
                case string text:
                    return text;
                // For example, the bytes 1, 2, 3 become AQID.
                case byte[] bytes:
                    return Convert.ToBase64String(bytes);
                // Numbers, enums and DateTime land here. For example, 1.5 becomes 1.5 under any
                // current culture, and an enum becomes its member name.
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    // For example, a string array a, b becomes ["a","b"], written with the same
                    // JsonOptions used for request bodies.
                    return JsonSerializer.Serialize(value, ServiceRequest.JsonOptions);
            }
        }

        #endregion

        #region Core

        /// <summary>
        /// Formats a path template with each argument escaped as one path segment.
        /// </summary>
        private static string Path(string template, params string[] segments)
        {
            // Each segment is escaped before formatting. For example, the template edgeservers/{0}
            // with id a b gives edgeservers/a%20b. Extra placeholders without a matching segment
            // make string.Format throw FormatException.
            return string.Format(CultureInfo.InvariantCulture, template, Array.ConvertAll(segments, s => (object)Uri.EscapeDataString(s)));
        }

        /// <summary>
        /// Sends the request and reads a 2xx body as <typeparamref name="TResponse"/>: JSON, with an
        /// empty body read as the default value, a bool other than "true"/"false" read as true (the
        /// status said success), and a string that is not a JSON string read as the raw text. Any other status throws <see cref="HttpResponseException"/>; its
        /// response is left open with the body buffered, so the caller can read the reason and body.
        /// </summary>
        private async Task<TResponse> SendAsync<TResponse>(IServiceRequest request, CancellationToken cancellationToken)
        {
            // ReturnRaw comes from the base class and hands back the HTTP response. The status
            // check and body handling below decide what the caller gets.
            var response = await ReturnRaw(request, cancellationToken).ConfigureAwait(false);

            if (!response.IsSuccessStatusCode)
            {
                // A response may have no content object; then nothing is buffered before the
                // throw.
                if (response.Content != null)
                {
                    // Buffering reads the body into memory before the exception leaves, so a catch
                    // block can read it later.
                    await response.Content.LoadIntoBufferAsync().ConfigureAwait(false);
                }

                // The response is passed into the exception and is not disposed on this path.
                throw new HttpResponseException(response);
            }

            // On success this method owns the response and disposes it once the body is read. The
            // returned value holds only the parsed data.
            using (response)
            {
                // Missing content is treated as an empty body, which then follows the rules below:
                // an empty string for string, true for bool, default otherwise.
                var content = response.Content == null
                    ? string.Empty
                    : await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);

                // For example, the body abc returns abc as is, while the body "abc" with quotes
                // falls through to JSON and returns abc unquoted.
                if (typeof(TResponse) == typeof(string) && !content.StartsWith("\"", StringComparison.Ordinal))
                {
                    return (TResponse)(object)content;
                }

                if (typeof(TResponse) == typeof(bool))
                {
                    // Trim and case-insensitive parsing make " False " give false. An empty body,
                    // "1" or "ok" give true, since the 2xx status already said success.
                    return (TResponse)(object)(bool.TryParse(content.Trim(), out var value) ? value : true);
                }

                // For example, an empty 2xx body for Task<EdgeServerModel> returns null, and for
                // DateTime returns DateTime.MinValue.
                if (string.IsNullOrWhiteSpace(content))
                {
                    return default;
                }

                // Parses with the same ServiceRequest.JsonOptions that SettingValue uses for
                // writing. Malformed JSON makes the deserializer throw JsonException, and the
                // using block still disposes the response.
                return JsonSerializer.Deserialize<TResponse>(content, ServiceRequest.JsonOptions);
            }
        }

        #endregion
    }
}
