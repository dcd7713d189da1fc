/*
 * Removes this connector's edge server registration from the agent hub. UnregisterConnector reads
 * the server id and the encrypted key from the registry settings and calls the hub client
 * synchronously. It reports the outcome as true or false instead of throwing.
 */
using System.ServiceModel;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentWatchDog.Wcf;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.AgentWatchDog.Factories;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using System;

namespace Obrotro.CloudServices.AgentWatchDog.Contracts
{
    [ErrorHandlingBehavior]
    internal sealed class UnregisterProvider : IUnregisterProvider
    {
        private readonly ILogContext _logContext;
        private readonly IServiceClientFactory _serviceClientFactory;
        private readonly IAgentWatchDogSettings _settings;

        public UnregisterProvider(ILogContext logContext, IServiceClientFactory serviceClientFactory, IAgentWatchDogSettings settings)
        {
            // Each dependency is required, so a null one throws at construction rather than at
            // first use.
            this._logContext = logContext ?? throw new ArgumentNullException("logContext");
            this._serviceClientFactory = serviceClientFactory ?? throw new ArgumentNullException("serviceClientFactory");
            this._settings = settings ?? throw new ArgumentNullException("settings");
        }

        public bool UnregisterConnector()
        {
            try
            {
                // Without an id or a key there is nothing to delete, so this returns success
                // without contacting the hub.
                if (string.IsNullOrEmpty(this._settings.RegistrySettings.EdgeServerId) || string.IsNullOrEmpty(this._settings.RegistrySettings.EncryptedAuthenticationPrivateKey))
                {
                    return true;
                }

                using (var client = this._serviceClientFactory.CreateAgentHubClient())
                {
                    try
                    {
                        // Wait blocks the caller until the delete finishes, and it wraps any
                        // failure in an AggregateException.
                        client.DeleteEdgeServersAsync(this._settings.RegistrySettings.EdgeServerId).Wait();
                    }
                    catch (AggregateException e)
                    {
                        // Rethrowing the innermost exception lets the HttpResponseException
                        // handler below catch HTTP failures.
                        throw e.GetBaseException();
                    }
                }

                return true;
            }
            catch (HttpResponseException e)
            {
                // Logs the numeric HTTP status, such as 404, along with the reason phrase.
                this._logContext.Log.Error("UnregisterProvider : Encountered an unexpected exception while unregistering the GALNOZOConnector : {0} {1}", new object[2]
                {
                    (int) e.Response.StatusCode,
                    e.Response.ReasonPhrase
                });
                return false;
            }
            catch (Exception ex)
            {
                // Any other failure, including one in client creation, is logged in full and
                // reported as false.
                this._logContext.Log.Error("UnregisterProvider : Encountered an unexpected exception while unregistering the GALNOZOConnector : {0}", new object[1]
                {
                    ex
                });
                return false;
            }
        }
    }
}
