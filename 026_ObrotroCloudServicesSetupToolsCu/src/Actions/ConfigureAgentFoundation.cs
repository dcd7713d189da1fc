/*
 * Registers this machine as an edge server with the AgentHub service and records the resulting
 * identity and service settings under the AgentFoundation key in HKLM. Execute takes the injected
 * property dictionary or loads the shared one. It asks CwsConfiguration whether reconfiguration is
 * allowed, and only then calls RegisterEdgeServer, whose returned id overwrites "EdgeServerId" in
 * that dictionary. SetAgentFoundationRegistryValues then reads that id back from the same
 * dictionary, so it must run second, and the dictionary is saved for later actions. The private
 * fields are null with the parameterless constructor and each use substitutes a default instance.
 * Exceptions end in Execute's failure response rather than propagating.
 */
using Obrotro.CloudServices.AgentHub.Api;
using Obrotro.CloudServices.AgentHub.ApiClient;
using Obrotro.CloudServices.SetupTools.Common;
using Obrotro.CloudServices.SetupTools.CustomActions.Core;
using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;
using Obrotro.CloudServices.SetupTools.CustomActions.Utilities;
using System;
using System.Collections.Generic;
using HttpResponseException = Obrotro.CloudServices.ServiceRuntime.ApiClient.HttpResponseException;
using System.Threading;
using EdgeServerCreateModel = Obrotro.CloudServices.AgentHub.ApiClient.EdgeServerCreateModel;
using EdgeServerUpdateModel = Obrotro.CloudServices.AgentHub.ApiClient.EdgeServerUpdateModel;

namespace Obrotro.CloudServices.SetupTools.CustomActions.Actions
{
    public sealed class ConfigureAgentFoundation : ActionBase
    {
        /// <summary>
        /// Collaborators injected for tests or hosting; any left null is replaced at its point of
        /// use by a concrete default.
        /// </summary>
        private readonly IDictionary<string, string> _properties;
        private readonly IClientFactory _clientFactory;
        private readonly IEdgeServerMetadataHelper _edgeServerMetadataHelper;
        private readonly IInstallationMetadataFactory _installationMetadataFactory;
        private readonly IRegistryHelper _registryHelper;

        /// <summary>
        /// Leaves every private field null, so Execute and its helpers build the default property
        /// source, client factory, metadata helpers and registry helper themselves.
        /// </summary>
        public ConfigureAgentFoundation()
        {
        }

        /// <summary>
        /// Sets the inherited Context, ManagerFactory and CloudConfigurationFactory as well as the
        /// private fields; passing null for a private-field dependency keeps its default fallback
        /// in effect.
        /// </summary>
        public ConfigureAgentFoundation(IDictionary<string, string> properties, IClientFactory clientFactory, IContext context, IEdgeServerMetadataHelper edgeServerMetadataHelper, IInstallationMetadataFactory installationMetadataFactory, IRegistryHelper registryHelper, IManagerFactory managerFactory, ICloudConfigurationFactory cloudConfigurationFactory)
        {
            _properties = properties;
            _clientFactory = clientFactory;
            Context = context;
            _edgeServerMetadataHelper = edgeServerMetadataHelper;
            _installationMetadataFactory = installationMetadataFactory;
            _registryHelper = registryHelper;
            ManagerFactory = managerFactory;
            CloudConfigurationFactory = cloudConfigurationFactory;
        }

        public override void Execute()
        {
            // The dictionary is mutated in place, so the EdgeServerId assigned below is what
            // SaveSharedProperties persists at the end.
            IDictionary<string, string> properties = _properties ?? LoadSharedProperties();
            try
            {
                var applicationId = Context.GetProperty("ApplicationId");
                Context.Log.Write(LogEntryType.Info, "ApplicationId: " + applicationId);

                // If evergreen rules does not allow the update(cwcconfigservice not available) ,we should not create the edge server/cwcconnector id.    
                bool configureAgentFoundation = CwsConfiguration.GetReconfigureInformation(Context.Log, properties);
                // When reconfiguration is not allowed, no registration happens, but the registry
                // step still runs with whatever EdgeServerId the properties already hold.
                if (!configureAgentFoundation)
                {
                    Context.Log.Write(LogEntryType.Info, "Evergreen : Ignoring registering of the GALNOZOConnector");
                }
                else
                {
                    // Register EdgeServer for an installation, reconfiguration or upgrade.
                    properties["EdgeServerId"] = RegisterEdgeServer(properties);
                }

                // Write AgentFoundation registry data that can be seen in registry editor.
                SetAgentFoundationRegistryValues(properties);

                // Persists the dictionary, including any new EdgeServerId, for later actions; this
                // is skipped if registration or the registry write throws.
                SaveSharedProperties(properties);
            }
            catch (Exception e)
            {
                // Every failure from registration or the registry step lands here and is not
                // rethrown; the dictionary handed on may already hold a new EdgeServerId that was
                // never saved.
                var errorMessage = "Configure AgentFoundation Failed. " + e.Message;
                LogErrorAndPrepareConfigurationFailedResponse(errorMessage, properties);
            }
        }
        /// <summary>
        /// Builds a create model from shared properties, machine metadata and installation
        /// metadata, posts it to AgentHub, optionally disables upgrades, and returns the id from
        /// the last service response. The async calls are blocked on with .Result, so their
        /// failures arrive wrapped in AggregateException.
        /// </summary>
        private string RegisterEdgeServer(IDictionary<string, string> properties)
        {
            Context.Log.Write(LogEntryType.Info, "Registering EdgeServer with AgentHub");
            var customerName = properties.GetSharedProperty("CustomerName");
            Context.Log.Write(LogEntryType.Info, "CustomerName: " + customerName);
            
            // The AgentHub address comes from the ServiceAddressFormat template filled with
            // "agenthub" and the customer name, with the full dictionary also passed to the
            // builder.
            var serviceUri = CwsDefaults.GenerateServiceUri(properties.GetSharedProperty("ServiceAddressFormat"), "agenthub", customerName, properties);
            Context.Log.Write(LogEntryType.Info, "AgentHub uri: " + serviceUri);

            var edgeServerMetadataHelper = _edgeServerMetadataHelper ?? new EdgeServerMetadataHelper();
            var currentInstallationMetadata = (_installationMetadataFactory ?? new InstallationMetadataFactory(Context.Log)).GetCurrentInstallationMetadata();

            EdgeServerCreateModel model = new EdgeServerCreateModel
            {
                Id = properties.GetSharedProperty("EdgeServerId"),
                Fqdn = edgeServerMetadataHelper.GetFqdn(Context.Log),
                Location = properties.ContainsKey("Location") ? properties.GetSharedProperty("Location") : string.Empty,
                WindowsSid = edgeServerMetadataHelper.GetWindowsSid(),
                CurrentVersion = !string.IsNullOrEmpty(currentInstallationMetadata.BaseVersion) ? currentInstallationMetadata.BaseVersion : "0.0.0.1",
                AutomatedInstall = Convert.ToBoolean(Context.GetProperty("Quiet"))
            };

            Context.Log.Write(Obrotro.CloudServices.SetupTools.Common.LogEntryType.Debug, string.Format("Registering EdgeServer with Id: {0} FQDN: {1} Version: {2} Location: {3} WindowsSid: {4} Automated: {5}", model.Id, model.Fqdn, model.CurrentVersion, model.Location, model.WindowsSid, model.AutomatedInstall));

            try
            {
                // Request settings are built from the private key data in the properties; the
                // using block disposes the client on both return paths and on exceptions.
                using (IAgentHubClient agentClient = (_clientFactory ?? new ClientFactory()).CreateAgentHubClient(serviceUri, GetPrivateKeyRequestSettings(properties)))
                {
                    // Blocks until the create call finishes; the id in the response, not the one
                    // sent, is what gets returned.
                    EdgeServerCreateModel result = agentClient.CreateEdgeServersAsync(model).Result;
                    Context.Log.Write(LogEntryType.Info, "Created Edge Server Id: " + result.Id);
                    // Maintenance stays enabled unless DisableMaintenance is present and parses to
                    // true. An absent key returns the created id at once, while "True" leads to
                    // the update call below.
                    if (!properties.ContainsKey("DisableMaintenance") || !Convert.ToBoolean(properties.GetSharedProperty("DisableMaintenance")))
                    {
                        return result.Id;
                    }
                    Context.Log.Write(LogEntryType.Info, "Disabling Maintenance for Edge Server Id: {0}", result.Id);
                    // A second blocking call sets DisableUpgrade on the new server, and the id is
                    // then taken from this update response.
                    var updatedResult = agentClient.UpdateEdgeServersAsync(result.Id, new EdgeServerUpdateModel { DisableUpgrade = true }, CancellationToken.None).Result;

                    return updatedResult.Id;
                }
            }
            catch (AggregateException e)
            {
                LogException(e);
                throw;
            }
        }

        /// <summary>
        /// Opens the AgentFoundation key under HKLM, or creates it when missing, writes the
        /// registration and service values, and disposes the key. Any error is logged with full
        /// details and rethrown to Execute.
        /// </summary>
        private void SetAgentFoundationRegistryValues(IDictionary<string, string> properties)
        {
            IRegistryHelper registryHelper = _registryHelper ?? new RegistryHelper();
            try
            {
                // A null result means the key does not exist yet.
                IRegistryKey subKey = registryHelper.OpenLocalMachineKeyRw("Software\\Obrotro\\CloudServices\\AgentFoundation");
                try
                {
                    // Create the agentfoundation registry key if it doesn't already exist
                    if (subKey == null)
                    {
                        // A key created here does not go through EnsurePermissionsAreSet; only an
                        // existing key has its permissions checked.
                        subKey = registryHelper.CreateLocalMachineKey("Software\\Obrotro\\CloudServices\\AgentFoundation");
                    }
                    else
                    {
                        // Ensure the registry key permissions are set.
                        registryHelper.EnsurePermissionsAreSet(subKey);
                    }

                    subKey.SetValue("EdgeServerId", properties.GetSharedProperty("EdgeServerId"));
                    subKey.SetValue("RegisteredServiceName", "EdgeService");
                    subKey.SetValue("CustomerName", properties.GetSharedProperty("CustomerName"));
                    subKey.SetValue("ServiceAddressFormat", properties.GetSharedProperty("ServiceAddressFormat"));
                    subKey.SetValue("ServiceAddressFormatGlobal", properties.GetSharedProperty("ServiceAddressFormatGlobal"));
                    subKey.SetValue("DownloadUrl", properties.GetSharedProperty("DownloadUrl"));
                    // Provider lists are stored as one semicolon-separated string, e.g. providers
                    // A and B become "A;B".
                    subKey.SetValue("LogTraceProviders", string.Join(";", CwsConfiguration.GetLogTraceProviders));
                    subKey.SetValue("SerilogProviders", string.Join(";", CwsConfiguration.GetSerilogProviders));
                    subKey.SetValue("CustomerOrgId", properties.GetSharedProperty("CustomerOrgId"));

                    var environment = properties.GetSharedProperty("Environment");
                    subKey.SetValue("Environment", environment);
                    // Staging is "true" only when Environment equals the Staging enum name exactly
                    // (ordinal string comparison); any other value, including null, gives "false".
                    subKey.SetValue("Staging", environment == CwsEnvironment.Staging.ToString() ? "true" : "false");
                    Context.Log.Write(LogEntryType.Debug, "CwsEnvironment value=" + environment);

                    // A present but null ServiceProfileName is written as an empty string; an
                    // absent one leaves the value unwritten and only logs a warning.
                    if (properties.ContainsKey("ServiceProfileName"))
                    {
                        subKey.SetValue("ServiceProfileName", properties.GetSharedProperty("ServiceProfileName") ?? string.Empty);
                    }
                    else
                    {
                        Context.Log.Write(LogEntryType.Warning, "ServiceProfileName not set. It will be set by AgentWatchDog on first start.");
                    }

                    // Both branch integration values are written together, only when both keys
                    // exist and neither is blank; otherwise neither is touched and any earlier
                    // values in the key stay.
                    if (properties.ContainsKey("BranchIntegrationServiceAddressFormat") &&
                        !string.IsNullOrWhiteSpace(properties.GetSharedProperty("BranchIntegrationServiceAddressFormat")) &&
                        properties.ContainsKey("BranchIntegrationServices") &&
                        !string.IsNullOrWhiteSpace(properties.GetSharedProperty("BranchIntegrationServices")))
                    {
                        subKey.SetValue("BranchIntegrationServiceAddressFormat", properties.GetSharedProperty("BranchIntegrationServiceAddressFormat"));
                        subKey.SetValue("BranchIntegrationServices", properties.GetSharedProperty("BranchIntegrationServices"));
                    }
                }
                finally
                {
                    // Disposes whichever key was opened or created, including when a SetValue call
                    // throws.
                    if (subKey != null)
                    {
                        subKey.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                // Logs the whole exception, not just its message.
                Context.Log.Write(LogEntryType.Error, "Create Registry Key for AgentFoundation Failed: " + e);
                // Unable to complete registration, so throw exception
                throw;
            }
        }

        /// <summary>
        /// Writes one error entry per inner exception. For HttpResponseException the entry carries
        /// the request URI, reason phrase and request content; any other error contributes only its
        /// message.
        /// </summary>
        private void LogException(AggregateException e)
        {
            foreach (var innerException in e.InnerExceptions)
            {
                if (innerException is HttpResponseException error)
                {
                    Context.Log.Write(LogEntryType.Error, "Register EdgeServer Failed: " +
                                    string.Format("Uri: {0} ", error.Response.RequestMessage.RequestUri) +
                                    "ReasonPhrase: " + error.Response.ReasonPhrase + 
                                    string.Format("Content: {0}", error.Response.RequestMessage.Content));
                }
                else
                {
                    Context.Log.Write(LogEntryType.Error, "Register EdgeServer Failed: " + innerException.Message);
                }
            }
        }
    }
}
