using Obrotro.CloudServices.AgentHub.ApiClient.ConnectorCanary;
using Obrotro.CloudServices.AgentHub.ApiClient.CustomerSettings;
using Obrotro.CloudServices.AgentHub.ApiClient.HealthData;
using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
using Obrotro.CloudServices.AgentHub.ApiClient.Maintenance;
using Obrotro.CloudServices.AgentHub.ApiClient.Registry;
using Obrotro.CloudServices.AgentHub.ApiClient.UseCases;
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    /// <summary>
    /// Client for the agent hub service. Most calls come in pairs with and without a
    /// CancellationToken; callers should prefer the token overloads. The client owns disposable
    /// resources and must be disposed.
    /// </summary>
    public interface IAgentHubClient : IDisposable
    {
        /// <summary>
        /// The default argument requests the Paid type when none is given; passing null explicitly
        /// sends no availability.
        /// </summary>
        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        Task<ServiceBusConnectionModel> GetServiceBusConnectionAsync(SubscriptionAvailabilityType? availability = SubscriptionAvailabilityType.Paid);

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        Task<ServiceBusConnectionModel> GetServiceBusConnectionAsync(CancellationToken cancellationToken, SubscriptionAvailabilityType? availability = SubscriptionAvailabilityType.Paid);

        Task<LogQueueConnectionModel> GetLogQueueConnectionAsync();

        Task<LogQueueConnectionModel> GetLogQueueConnectionAsync(CancellationToken cancellationToken);

        Task<EdgeServerMessageResponse> PostEdgeServersMessagesAsync(EdgeServerMessageRequest model);

        Task<EdgeServerMessageResponse> PostEdgeServersMessagesAsync(EdgeServerMessageRequest model,
            CancellationToken cancellationToken);

        Task<bool> PostHealthDataAsync(
            ConnectorHealthDataModel model,
            CancellationToken cancellationToken);

        Task<GetMessagesResult> GetMessages(GetMessagesRequest getMessagesRequest);

        Task<GetMessagesResult> GetMessages(GetMessagesRequest getMessagesRequest, CancellationToken cancellationToken);

        /// <summary>
        /// Paging call: pass the continuation token from the previous result to fetch the next
        /// segment, and use take to bound the page size.
        /// </summary>
        Task<AllCustomersEdgeServersGetResultModel> GetAllCustomersEdgeServersBySegmentAsync(CancellationToken cancellationToken, int take, string continuationToken);

        Task<AgentProcessesModel> GetAgentProcessesAsync(CancellationToken cancellationToken);

        Task<AgentProcessModel> AgentProcessDetailsAsync(AgentProcessModel model);

        Task<AgentProcessModel> AgentProcessDetailsAsync(AgentProcessModel model,
            CancellationToken cancellationToken);

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        Task<IList<SubscriptionModel>> GetSubscriptionsListAsync();

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        Task<IList<SubscriptionModel>> GetSubscriptionsListAsync(CancellationToken cancellationToken);

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        Task<SubscriptionModel> GetSubscriptionsAsync(string id);

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        Task<SubscriptionModel> GetSubscriptionsAsync(string id, CancellationToken cancellationToken);

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        Task<SubscriptionModel> CreateSubscriptionsAsync(SubscriptionCreateModel createModel);


        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        Task<SubscriptionModel> CreateSubscriptionsAsync(SubscriptionCreateModel createModel, CancellationToken cancellationToken);

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        Task<SubscriptionModel> UpdateSubscriptionsAsync(string id, SubscriptionUpdateModel model);

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        Task<SubscriptionModel> UpdateSubscriptionsAsync(string id, SubscriptionUpdateModel model, CancellationToken cancellationToken);

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        Task<bool> DeleteSubscriptionsAsync(string id);

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        Task<bool> DeleteSubscriptionsAsync(string id, CancellationToken cancellationToken);

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        Task<SubscriptionAvailabilityModel> GetSubscriptionsAvailabilityAsync(SubscriptionAvailabilityType availability);

        [Obsolete("Azure Service Bus is no longer used for individual customers.")]
        Task<SubscriptionAvailabilityModel> GetSubscriptionsAvailabilityAsync(SubscriptionAvailabilityType availability, CancellationToken cancellationToken);

        Task<ConnectorInstallationState> GetConnectorInstallationVersionStateAsync(string version, CancellationToken cancellationToken);

        /// <summary>
        /// The token defaults to none, so the call cannot be cancelled unless one is passed.
        /// </summary>
        Task<bool> DeleteEdgeServersAsync(string id, CancellationToken cancellationToken = default);

        Task<EdgeServerModel> GetEdgeServerAsync(string id, CancellationToken cancellationToken);

        Task<IEnumerable<EdgeServersGetResultModel>> GetEdgeServersListAsync(CancellationToken cancellationToken);

        /// <summary>
        /// connectorType is passed as a string, not as the ConnectorType enum.
        /// </summary>
        Task<IEnumerable<EdgeServersGetResultModel>> GetEdgeServersListAsync(string connectorType, CancellationToken cancellationToken);

        /// <summary>
        /// Returns list of edge servers for given type
        /// </summary>
        /// <param name="connectorType">Connector Type</param>
        /// <param name="retrieveExpectedVersion">Retrieve expected connector package version</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>List of edge servers</returns>
        Task<IEnumerable<EdgeServersGetResultModel>> GetEdgeServersListAsync(string connectorType, bool retrieveExpectedVersion, CancellationToken cancellationToken = default);

        /// <summary>
        /// Retrieve information about single service that runs on a given Edge Server.
        /// </summary>
        /// <param name="customerId"> Customer Id</param>
        /// <param name="id">Edge Server ID.</param>
        /// <param name="service">Windows Service Name.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A service info model</returns>
        Task<EdgeServerServiceModel> GetEdgeServerService(
            string customerId,
            string id,
            string service,
            CancellationToken cancellationToken);

        /// <summary>
        /// Returns Edge server model
        /// </summary>
        /// <param name="edgeServerLeaseModel"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<EdgeServerModel> LeaseEdgeServer(
            EdgeServerLeaseModel edgeServerLeaseModel,
            CancellationToken cancellationToken);

        /// <summary>
        /// Reboots Edge Server
        /// </summary>
        /// <param name="edgeServerRebootModel"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task RebootEdgeServer(
            EdgeServerRebootModel edgeServerRebootModel,
            CancellationToken cancellationToken);

        /// <summary>
        /// Force Reboots Edge Server
        /// </summary>
        /// <param name="edgeServerRebootModel"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task ForceRebootEdgeServer(
            EdgeServerRebootModel edgeServerRebootModel,
            CancellationToken cancellationToken);

        /// <summary>
        /// Updates services.
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="id">Edge Server ID.</param>
        /// <param name="service">Windows Service Name.</param>
        /// <param name="edgeServerServiceModel"></param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>A task representing async operation.</returns>
        Task<string> UpdateEdgeServerService(
            string customerId,
            string id,
            string service,
            EdgeServerServiceModel edgeServerServiceModel,
            CancellationToken cancellationToken);

        /// <summary>
        /// The bulk overload returns the updated list; the single-id overload returns one result
        /// model.
        /// </summary>
        Task<List<EdgeServersGetResultModel>> UpdateEdgeServersAsync(
            EdgeServersUpdateModel updateModel,
            CancellationToken cancellationToken);

        Task<EdgeServerUpdateResultModel> UpdateEdgeServersAsync(
            string id,
            EdgeServerUpdateModel updateModel,
            CancellationToken cancellationToken);

        /// <summary>
        /// Retrieves all the available connector packages
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns>Connector packages model</returns>
        Task<ConnectorPackagesModel> GetConnectorPackagesAsync(
            CancellationToken cancellationToken);

        /// <summary>
        /// Returns the created model as echoed by the service.
        /// </summary>
        Task<EdgeServerCreateModel> CreateEdgeServersAsync(
            EdgeServerCreateModel createModel,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns all connectors present at locationId
        /// </summary>
        /// <param name="location"></param>
        /// <param name="cancellationToken"></param>
        /// <returns>List of edgeserversgetresultmodel</returns>
        Task<IEnumerable<EdgeServersGetResultModel>> GetEdgeServersByLocationAsync(
            string location,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Maintenance windows are keyed by locationId; the create and update calls return the full
        /// resulting set, not just the changed entry.
        /// </summary>
        Task<IEnumerable<MaintenanceModel>> GetAllMaintenance(CancellationToken cancellationToken);
        Task<MaintenanceModel> GetMaintenance(string locationId, CancellationToken cancellationToken);
        Task<IEnumerable<MaintenanceModel>> CreateMaintenance(MaintenanceModel model, CancellationToken cancellationToken);
        Task<IEnumerable<MaintenanceModel>> UpdateMaintenance(UpdateMaintenanceModel model, string locationId, CancellationToken cancellationToken);
        Task<bool> DeleteMaintenanceByCustomer(CancellationToken cancellationToken);
        Task<bool> DeleteMaintenance(string locationId, CancellationToken cancellationToken);
        /// <summary>
        /// Unlike the other maintenance calls, this one takes customerId explicitly.
        /// </summary>
        Task<bool> DeleteMaintenanceHistory(string customerId, string historyId, CancellationToken cancellationToken);
        Task<IEnumerable<MaintenanceHistoryModel>> GetMaintenanceHistory(string edgeServerId, CancellationToken cancellationToken);
        Task<IEnumerable<MaintenanceHistoryModel>> UpdateMaintenanceHistoryOverride(UpdateMaintenanceHistoryOverrideModel model, CancellationToken cancellationToken);

        /// <summary>
        /// Updates edge server machine information.
        /// </summary>
        /// <param name="id">Edge Server ID.</param>
        /// <param name="machineInfoModel">Machine information model</param>
        /// <param name="cancellationToken"></param>
        /// <returns>Machine information model</returns>
        Task<EdgeServerMachineInfoModel> UpdateMachineInfoAsync(
            string id,
            EdgeServerMachineInfoModel machineInfoModel,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Pairs with UpdateMachineInfoAsync and uses the same edge server id.
        /// </summary>
        Task<EdgeServerMachineInfoModel> GetMachineInfoAsync(
            string id,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// The registry calls address a single edge server by customer id and server id. Each has
        /// an overload without a token, which cannot be cancelled.
        /// </summary>
        Task<EdgeServerRegistryResultModel> GetRegistryValueAsync(
            string customerId,
            string id,
            EdgeServeRegistryGetValueModel model);

        Task<EdgeServerRegistryResultModel> GetRegistryValueAsync(
            string customerId,
            string id,
            EdgeServeRegistryGetValueModel model,
            CancellationToken cancellationToken);

        Task<EdgeServerRegistryResultModel> SetRegistryValueAsync(
            string customerId,
            string id,
            EdgeServeRegistrySetValueModel model);

        Task<EdgeServerRegistryResultModel> SetRegistryValueAsync(
            string customerId,
            string id,
            EdgeServeRegistrySetValueModel model,
            CancellationToken cancellationToken);

        Task<EdgeServerRegistryResultModel> DeleteRegistryValueAsync(
            string customerId,
            string id,
            EdgeServeRegistryDeleteValueModel model);

        Task<EdgeServerRegistryResultModel> DeleteRegistryValueAsync(
            string customerId,
            string id,
            EdgeServeRegistryDeleteValueModel model,
            CancellationToken cancellationToken);

        /// <summary>
        /// Returns the service's clock reading, which is useful for comparing against server-side
        /// schedules rather than the local clock.
        /// </summary>
        Task<DateTime> UtcTimeAsync();

        /// <summary>
        /// Returns release information for all connector bundles
        /// </summary>
        /// <returns>Summary of CanaryReleaseInfo in GALRIZO</returns>
        Task<CanaryReleaseInfo> GetReleaseInfo();

        /// <summary>
        /// Returns connector appliance state info.
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ConnectorApplianceCanaryReleaseInfo> GetConnectorApplianceReleaseInfo(CancellationToken cancellationToken);

        /// <summary>
        /// Returns Canary Manifest State
        /// </summary>
        /// <returns>Summary of ReleaseInfo in GALRIZO</returns>
        Task<ReleaseInfoSummary> GetReleaseInfoSummary();

        /// <summary>
        /// Updates the CanaryStateInfo of a manifest.
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        Task<CanaryReleaseInfo> UpdateManifestCanaryState(ManifestCanaryStateUpdateModel state);

        /// <summary>
        /// Updates the CanaryStateInfo of a manifest.
        /// </summary>
        /// <param name="state"></param>
        /// <param name="manifestType"></param>
        /// <param name="manifestName"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<CanaryReleaseInfo> UpdateManifestCanaryState(
            ManifestCanaryStateUpdateModel state,
            string manifestType,
            string manifestName,
            CancellationToken cancellationToken);

        /// <summary>
        /// Updates critical flag for given manifestId
        /// </summary>
        /// <param name="isCritical"></param>
        /// <param name="manifestId"></param>
        /// <returns></returns>
        Task<CanaryReleaseInfo> UpdateManifestCriticalFlag(bool isCritical, string manifestId);

        /// <summary>
        /// Returns CanaryReleaseInfo with the new manifest.  Replaces existing manifest with that id.  
        /// Adds new manifest if it does not contain the id.
        /// </summary>
        /// <remarks>
        /// When updating a manifest, state information will be lost unless it is present in the update.
        /// Create, validate and then call UpdateManifestState.
        /// Missing fields will assume default values.  Use ManifestCreateModel to hide default fields.
        /// </remarks>
        /// <param name="manifest"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<CanaryReleaseInfo> CreateNewManifest(ConnectorManifestCreateModel manifest, CancellationToken cancellationToken = default);

        /// <summary>
        /// Update new manifest for particular bundle
        /// </summary>
        /// <param name="manifest"></param>
        /// <param name="manifestType"></param>
        /// <param name="manifestName"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<CanaryReleaseInfo> CreateNewManifest(ConnectorManifestCreateModel manifest, string manifestType, string manifestName, CancellationToken cancellationToken = default);

        /// <summary>
        /// Sets the rollback flag and returns updated CanaryReleaseInfo.
        /// </summary>
        /// <remarks>
        /// Will be removed when complete transition to canary manifests is done.
        /// </remarks>
        /// <param name="rollback"></param>
        /// <returns></returns>
        Task<CanaryReleaseInfo> UpdateRollback(bool rollback);

        /// <summary>
        /// Update canary feature by name.
        /// </summary>
        /// <param name="feature"></param>
        /// <returns>ConnectorCanaryFeature</returns>
        Task<ConnectorCanaryFeature> UpsertCanaryFeature(ConnectorCanaryFeature feature);

        /// <summary>
        /// Returns the collection of canary features
        /// </summary>
        /// <returns></returns>
        Task<ConnectorCanaryFeatures> GetCanaryFeatures();

        /// <summary>
        /// Deletes a canary feature by name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        Task<bool> DeleteCanaryFeature(string name);

        /// <summary>
        /// Updates the canary manifest for the specified customer.  Multiple calls will update if there are no changes.
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="manifestId"></param>
        /// <returns></returns>
        Task<CanaryCustomer> UpdateCustomerManifest(string customerId, string manifestId);

        /// <summary>
        /// Same as the two-argument overload but cancellable.
        /// </summary>
        Task<CanaryCustomer> UpdateCustomerManifest(string customerId, string manifestId, CancellationToken cancellationToken);

        /// <summary>
        /// Pin customer manifest for connector bundle auto update.
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="manifestId"></param>
        /// <param name="pinBuild"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<CanaryCustomer> UpdateCustomerManifest(string customerId, string manifestId, bool pinBuild, CancellationToken cancellationToken);

        /// <summary>
        /// Deletes a manifest by searching through all canaryfeature manifest collections.
        /// </summary>
        /// <param name="manifestId"></param>
        /// <returns></returns>
        Task<bool> DeleteManifest(string manifestId);

        /// <summary>
        /// Deletes a manifest from connector appliance bundle.
        /// </summary>
        /// <param name="manifestId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<bool> DeleteConnectorApplianceBundle(string manifestId, CancellationToken cancellationToken);

        /// <summary>
        /// Returns a new CanaryCustomer created during the call.
        ///  </summary>
        ///  <param name="customerId"></param>
        ///  <returns></returns>
        Task<CanaryCustomer> CreateCanaryCustomer(string customerId);

        /// <summary>
        /// Returns the canary customer for customerId.  Creates a new customer if it does not exist and returns it.
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="extendedData">Includes all manifests if true.  Includes only support portal manifests if false.</param>
        /// <returns></returns>
        Task<CanaryCustomer> GetCustomer(string customerId, bool extendedData = false);

        /// <summary>
        /// Returns the complete canary customer for customerId.  Creates a new customer if it does not exist and returns it.
        /// </summary>
        /// <param name="customerId"></param>
        /// <param name="manifestName">Includes all manifests if not null.</param>
        /// <param name="manifestType">Includes all manifests if not null.</param>
        /// <param name="extendedData">Includes all manifests if true.  Includes only support portal manifests if false.</param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<CanaryCustomer> GetCustomer(string customerId, string manifestName, string manifestType, bool extendedData, CancellationToken cancellationToken);

        /// <summary>
        /// Remove canary customer.
        /// </summary>
        /// <returns></returns>
        Task<bool> DeleteCanaryCustomer(string customerId);

        /// <summary>
        /// Runs the migration process for all the manifests.
        /// </summary>
        /// <param name="force"></param>
        /// <param name="reverseMigrate"></param>
        /// <returns></returns>
        Task<CanaryReleaseInfo> MigrateManifests(bool force, bool reverseMigrate = false);

        /// <summary>
        /// Retrieve a list of component manifests
        /// </summary>
        /// <returns>IEnumerable<ProviderManifest></returns>
        Task<IEnumerable<ProviderManifest>> GetComponentManifests(CancellationToken cancellationToken);

        /// <summary>
        /// Retrieve a specific component manifest using its ID
        /// </summary>
        /// <returns>ProviderManifest</returns>
        Task<ProviderManifest> GetComponentManifest(string id, CancellationToken cancellationToken);

        /// <summary>
        /// Create a component manifest
        /// </summary>
        /// <params>ProviderManifest</params>
        /// <returns>ProviderManifest</returns>
        Task<ProviderManifest> CreateComponentManifest(ProviderManifest createModel, CancellationToken cancellationToken);

        /// <summary>
        /// Delete a component manifest given its ID
        /// </summary>
        /// <param name="id"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<bool> DeleteComponentManifest(string id, CancellationToken cancellationToken);

        /// <summary>
        /// Retrieve the connector role using its id
        /// </summary>
        /// <param name="id"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ConnectorRoleModel> GetConnectorRole(string id, CancellationToken cancellationToken);

        /// <summary>
        /// Retrieve the connector role using its name
        /// </summary>
        /// <param name="name"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ConnectorRoleModel> GetConnectorRoleByName(string name, CancellationToken cancellationToken);

        /// <summary>
        /// Retrieve all connector roles
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IEnumerable<ConnectorRoleModel>> GetConnectorRoles(CancellationToken cancellationToken);

        /// <summary>
        /// Create a new connector role
        /// </summary>
        /// <param name="createModel"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ConnectorRoleModel> CreateConnectorRole(ConnectorRoleModel createModel, CancellationToken cancellationToken);

        /// <summary>
        /// Update an existing connector role
        /// </summary>
        /// <param name="updateModel"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ConnectorRoleModel> UpdateConnectorRole(ConnectorRoleModel updateModel, CancellationToken cancellationToken);

        /// <summary>
        /// Delete a  connector role given a role id
        /// </summary>
        /// <param name="id"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<bool> DeleteConnectorRole(string id, CancellationToken cancellationToken);

        /// <summary>
        /// Produce a list of customer IDs with connectors
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<string>> GetAllCustomersWithConnectors();

        /// <summary>
        /// Produce a list of customer IDs with connectors
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<string>> GetAllCustomersWithConnectorsAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Gets a connector use case model by name
        /// </summary>
        /// <param name="name"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ConnectorUseCaseModel> GetConnectorUseCaseByName(
            string name,
            CancellationToken cancellationToken);

        /// <summary>
        /// Gets a list of connector use case models
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IEnumerable<ConnectorUseCaseModel>> GetConnectorUseCases(CancellationToken cancellationToken);

        /// <summary>
        /// Creates a connector use case
        /// </summary>
        /// <param name="createModel"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ConnectorUseCaseModel> CreateConnectorUseCase(
            ConnectorUseCaseModel createModel,
            CancellationToken cancellationToken);

        /// <summary>
        /// Updates a connector use case
        /// </summary>
        /// <param name="updateModel"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<ConnectorUseCaseModel> UpdateConnectorUseCase(
            ConnectorUseCaseModel updateModel,
            CancellationToken cancellationToken);

        /// <summary>
        /// Deletes a connector use case
        /// </summary>
        /// <param name="name"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<bool> DeleteConnectorUseCase(
            string name,
            CancellationToken cancellationToken);

        /// <summary>
        /// Returns information about optional use cases
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<IEnumerable<OptionalUseCaseModel>> GetOptionalUseCases(
            CancellationToken cancellationToken);

        /// <summary>
        /// Creates default and optional(if any) use cases for provided customer and resource location.
        /// </summary>
        /// <param name="createModel"></param>
        /// <param name="resourceLocation"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<CustomerUseCasesModel> CreateCustomerUseCases(
            CustomerUseCasesModel createModel,
            string resourceLocation,
            CancellationToken cancellationToken);

        /// <summary>
        /// Updates customer use cases.
        /// </summary>
        /// <param name="updateModel"></param>
        /// <param name="resourceLocation"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<CustomerUseCasesModel> UpdateCustomerUseCases(
            CustomerUseCasesModel updateModel,
            string resourceLocation,
            CancellationToken cancellationToken);

        /// <summary>
        /// Returns a customer use case.
        /// </summary>
        /// <param name="resourceLocation"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<CustomerUseCasesModel> GetCustomerUseCases(
            string resourceLocation,
            CancellationToken cancellationToken);

        /// <summary>
        /// Deletes the customer use cases for the resource location.
        /// </summary>
        /// <param name="resourceLocation"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<bool> DeleteCustomerUseCases(
            string resourceLocation,
            CancellationToken cancellationToken);

        /// <summary>
        /// Returns Customer settings model
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<CustomerSettingsModel> GetCustomerSettings(CancellationToken? cancellationToken = null);
        /// <summary>
        /// Create a new key on a specific path
        /// </summary>
        /// <param name="hive"></param>
        /// <param name="subKey"></param>
        /// <param name="resourceLocationId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<string> CreateCustomerSettingKey(
            WinRegistryHive hive,
            string subKey,
            string resourceLocationId = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Create a new key on a specific path
        /// </summary>
        /// <param name="model"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<string> CreateCustomerSettingKey(CreateCustomerSettingModel model, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Set or replace value on a specific path
        /// </summary>
        /// <param name="hive"></param>
        /// <param name="subKey"></param>
        /// <param name="name"></param>
        /// <param name="dataType"></param>
        /// <param name="value"></param>
        /// <param name="resourceLocationId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<string> SetCustomerSetting(
            WinRegistryHive hive,
            string subKey,
            string name,
            WinRegistryDataType dataType,
            object value,
            string resourceLocationId = null,
            CancellationToken? cancellationToken = null);

        /// <summary>
        /// Set or replace value on a specific path
        /// </summary>
        /// <param name="model"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task<string> SetCustomerSetting(CreateCustomerSettingModel model, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Remove all the customer settings
        /// </summary>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task DeleteAllCustomerSettings(CancellationToken? cancellationToken = null);

        /// <summary>
        /// Remove a customer setting given a specific model
        /// </summary>
        /// <param name="model"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task DeleteCustomerSetting(CreateCustomerSettingModel model, CancellationToken? cancellationToken = null);

        /// <summary>
        /// Remove a specific customer setting
        /// </summary>
        /// <param name="settingId"></param>
        /// <param name="cancellationToken"></param>
        /// <returns></returns>
        Task DeleteCustomerSetting(string settingId, CancellationToken? cancellationToken = null);
    }
}
