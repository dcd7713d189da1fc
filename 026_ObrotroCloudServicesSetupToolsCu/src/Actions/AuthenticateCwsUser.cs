/*
 * Authenticates this install against the cloud services and registers a key pair for this
 * connector instance. Execute uses the injected property dictionary or loads the shared one,
 * builds an InstallAuthenticationModel from it and from context properties, and requires
 * EdgeServerId. It calls ManageNewInstall only when the Reconfigure flag parses as true.
 * ManageNewInstall reuses a stored bearer token or exchanges the client secret for one, and looks
 * up the customer's org id, geo and service profile when no CustomerOrgId is stored. It then
 * registers a fresh public key with the trust service and saves the private key back into the
 * properties. Tasks are awaited synchronously with .Result, so their failures arrive as
 * AggregateException, which Execute turns into one error message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Obrotro.CloudServices.Core.ApiClient;
using Obrotro.CloudServices.ServiceRuntime.ApiClient;
using Obrotro.CloudServices.Trust.Api;
using Obrotro.CloudServices.Trust.Api.Models;
using Obrotro.CloudServices.SetupTools.CustomActions.Core;
using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using HttpResponseException = Obrotro.CloudServices.ServiceRuntime.ApiClient.HttpResponseException;
using Obrotro.CloudServices.Security.Cryptography;
using Obrotro.CloudServices.SetupTools.CustomActions.Utilities;
using TokenExchangeResult = Obrotro.CloudServices.Trust.Api.Models.TokenExchangeResult;


namespace Obrotro.CloudServices.SetupTools.CustomActions.Actions
{
    public sealed class AuthenticateCwsUser : ActionBase
    {
        /// <summary>
        /// Leaves the dictionary and client factory null, so Execute falls back to
        /// LoadSharedProperties and a new ClientFactory; Context and ManagerFactory are not
        /// assigned here.
        /// </summary>
        public AuthenticateCwsUser()
        {
        }

        /// <summary>
        /// A null properties or clientFactory passed here still triggers the same fallbacks in
        /// Execute.
        /// </summary>
        public AuthenticateCwsUser(
            IDictionary<string, string> properties,
            IClientFactory clientFactory,
            IContext context,
            IManagerFactory managerFactory)
        {
            _properties = properties;
            _clientFactory = clientFactory;
            Context = context;
            ManagerFactory = managerFactory;
        }

        private readonly IDictionary<string, string> _properties;
        /// <summary>
        /// Not readonly because Execute replaces a null factory with a new ClientFactory before any
        /// client is created.
        /// </summary>
        private IClientFactory _clientFactory;

        /// <summary>
        /// Holds the values for one Execute call; ManageNewInstall overwrites ServiceAddressFormat
        /// and BearerToken before GeneratePrivateKey reads them.
        /// </summary>
        private sealed class InstallAuthenticationModel
        {
            public string ServiceAddressFormat { get; set; }
            public string CustomerName { get; set; }
            public string ApplicationId { get; set; }
            public string QuietMode { get; set; }
            public string ClientId { get; set; }
            public string ClientSecret { get; set; }
            public string EdgeServerId { get; set; }
            public string BearerToken { get; set; }
        }

        public override void Execute()
        {
            // ManageNewInstall mutates and then saves this dictionary, so the same instance must
            // be passed to every call below.
            var properties = _properties ?? LoadSharedProperties();
            _clientFactory = _clientFactory ?? new ClientFactory();

            try
            {
                var installAuthenticationModel = GetInstallAuthenticationModel(properties);
                LogInstallAuthenticationModel(installAuthenticationModel);

                // Only the presence of the key is checked, so a key with an empty value passes.
                // The ArgumentException is caught by the general handler below and reported like
                // any other failure.
                if (!properties.ContainsKey("EdgeServerId"))
                {
                    Context.Log.Write(Common.LogEntryType.Error, "EdgeServerId should be set");
                    throw new ArgumentException("EdgeServerId");
                }
                installAuthenticationModel.EdgeServerId = properties.GetSharedProperty("EdgeServerId");

                // ManageNewInstall runs only when a Reconfigure property exists and parses as
                // true. For example, 'True' runs it, while a missing flag, 'false' or '1' skips
                // it, and Execute then ends without saving anything.
                var reconfigure = CwsConfiguration.GetReconfigureInformation(Context.Log, properties);
                if (reconfigure)
                {
                    Context.Log.Write(Common.LogEntryType.Information, "New installation");
                    ManageNewInstall(installAuthenticationModel, properties);
                }
            }
            catch (AggregateException ae)
            {
                // Each inner exception adds one segment, with no separator between segments. For
                // an HttpResponseException the segment holds the request URI, the reason phrase
                // and the string form of the request's content object.
                StringBuilder builder = new StringBuilder();

                foreach (Exception e in ae.InnerExceptions)
                {
                    var exception = e as HttpResponseException;

                    if (exception != null)
                    {
                        builder.Append(
                          "AuthenticateCwsUser Failed: " + $"Uri: {exception.Response.RequestMessage.RequestUri} "
                          + "ReasonPhrase: " + exception.Response.ReasonPhrase + $"Content: {exception.Response.RequestMessage.Content}"
                        );
                    }
                    else
                    {
                        builder.Append("AuthenticateCwsUser Failed: " + e.Message);
                    }
                }
                LogErrorAndPrepareConfigurationFailedResponse(builder.ToString(), properties);
            }
            catch (Exception ex)
            {
                // Any other exception, including the ArgumentException and the customer-not-found
                // Exception thrown in this class, is reported with its message alone.
                var errorMessage = "AuthenticateCwsUser Failed: " + ex.Message;
                LogErrorAndPrepareConfigurationFailedResponse(errorMessage, properties);
            }
        }

        /// <summary>
        /// Missing dictionary keys become empty strings, while ApplicationId and Quiet come from
        /// Context.GetProperty; EdgeServerId and BearerToken are filled in later.
        /// </summary>
        private InstallAuthenticationModel GetInstallAuthenticationModel(IDictionary<string, string> properties)
        {
            return new InstallAuthenticationModel
            {
                ApplicationId = Context.GetProperty("ApplicationId"),
                ClientId =  properties.ContainsKey("ClientId") ? properties.GetSharedProperty("ClientId") : string.Empty,
                CustomerName = properties.ContainsKey("CustomerName") ? properties.GetSharedProperty("CustomerName") : string.Empty,
                QuietMode = Context.GetProperty("Quiet"),
                ServiceAddressFormat = properties.ContainsKey("ServiceAddressFormat") ? properties.GetSharedProperty("ServiceAddressFormat") : string.Empty,
                ClientSecret = properties.ContainsKey("ClientSecret") ? properties.GetSharedProperty("ClientSecret") : string.Empty
            };
        }

        private void ManageNewInstall(InstallAuthenticationModel installAuthenticationModel, IDictionary<string, string> properties)
        {
            string cwsToken;
            string adminEmail;

            // A stored token is reused only when both keys are present; if just one exists, the
            // secret is exchanged and both values come from the exchange result.
            if (properties.ContainsKey("CwsToken") && properties.ContainsKey("CwsTokenPrincipal"))
            {
                cwsToken = properties.GetSharedProperty("CwsToken");
                adminEmail = properties.GetSharedProperty("CwsTokenPrincipal");
            }
            else
            {
                var cwsTokenResult = GetCwsToken(installAuthenticationModel, properties);
                // The null-conditional operators turn a null exchange result into a null token and
                // principal instead of throwing here.
                cwsToken = cwsTokenResult?.Token;
                adminEmail = cwsTokenResult?.Principal;
            }

            // When CustomerOrgId is already stored, the lookup is skipped and the existing
            // ServiceAddressFormat is used unchanged for the trust service.
            if (!properties.ContainsKey("CustomerOrgId"))
            {
                Context.Log.Write(Common.LogEntryType.Warning, "Getting the customer org id, geo and service profile.");

                // The customer list comes from the 'core' service, built from the address format
                // read at the start, and is authorised with the bearer token obtained above.
                var regionalUri = CwsDefaults.GenerateServiceUri(installAuthenticationModel.ServiceAddressFormat, "core", properties: properties);
                var getCustomerModel = GetCustomer(regionalUri.AbsoluteUri, installAuthenticationModel.CustomerName, cwsToken);
                if (getCustomerModel != null)
                {
                    // The org id, service profile and geo-specific address format go into the
                    // dictionary, so SaveSharedProperties persists them and later actions read the
                    // updated ServiceAddressFormat.
                    properties["CustomerOrgId"] = getCustomerModel.OrgId;

                    // Update address format of the other services to include the geo
                    installAuthenticationModel.ServiceAddressFormat = CwsDefaults.GetGeoServiceTemplate(getCustomerModel.Geo, properties);
                    properties["ServiceProfileName"] = getCustomerModel.ServiceProfile;
                    properties["ServiceAddressFormat"] = installAuthenticationModel.ServiceAddressFormat;
                }
                else
                {
                    // If no customer's Name matches CustomerName (ignoring case), the install
                    // cannot proceed; Execute catches this exception.
                    throw new Exception($"Could not find customer {installAuthenticationModel.CustomerName}");
                }
            }

            // Update Bearer token and Admin email
            installAuthenticationModel.BearerToken = cwsToken;
            // Blocks on the async registration. An AuthenticationPrivateKey already in the
            // properties is replaced by the new one.
            var privateKey = GeneratePrivateKey(installAuthenticationModel, adminEmail, properties).Result;
            properties["AuthenticationPrivateKey"] = privateKey;

            // This save is reached only when every step above succeeded; if any step fails, this
            // method does not save the dictionary.
            SaveSharedProperties(properties);
        }

        private void LogInstallAuthenticationModel(InstallAuthenticationModel installAuthenticationModel)
        {
            Context.Log.Write(Common.LogEntryType.Warning, "ApplicationId: " + installAuthenticationModel.ApplicationId);
            Context.Log.Write(Common.LogEntryType.Warning, "Quiet: " + installAuthenticationModel.QuietMode);
            Context.Log.Write(Common.LogEntryType.Warning,"ServiceAddressFormat: " + installAuthenticationModel.ServiceAddressFormat);
            Context.Log.Write(Common.LogEntryType.Warning, "CustomerName: " + installAuthenticationModel.CustomerName);
        }

        /// <summary>
        /// Registers a new key pair for service EdgeServiceName and instance EdgeServerId at the
        /// customer-specific trust URI, authorised with the bearer token, and returns the private
        /// key for the caller to store.
        /// </summary>
        private async Task<string> GeneratePrivateKey(
            InstallAuthenticationModel installAuthenticationModel,
            string adminEmail,
            IDictionary<string, string> properties)
        {
            var trustBaseUri = CwsDefaults.GenerateServiceUri(installAuthenticationModel.ServiceAddressFormat, "trust", installAuthenticationModel.CustomerName, properties);

            var requestSettings = new RequestSettings
            {
                BearerToken = installAuthenticationModel.BearerToken
            };

            string serviceName = CwsConfiguration.EdgeServiceName;
            string instanceName = installAuthenticationModel.EdgeServerId;
            try
            {
                using (var client = _clientFactory.CreateTrustClient(trustBaseUri, requestSettings))
                {
                    // If the trust service already returns keys for this service and instance,
                    // that registration is removed first, so the registration below starts with no
                    // existing entry for the instance.
                    var existingKeys = await client.GetPublicKeys(serviceName: serviceName, instanceId: instanceName).ConfigureAwait(false);
                    if (existingKeys != null)
                    {
                        Context.Log.Write(Common.LogEntryType.Progress, "Unregistering connector " + instanceName + " public keys.");
                        await client.UnregisterService(service: serviceName, instance: instanceName).ConfigureAwait(false);
                    }

                    // Only the public half is sent to the trust service; the private half is
                    // handed back to ManageNewInstall as the return value.
                    var newKeys = CryptoServiceProvider.GenerateKeyPair();
                    Context.Log.Write(Common.LogEntryType.Information, "Registering connector " + instanceName + " public keys.");

                    try
                    {
                        await client.RegisterService(new ServiceRegistrationModel
                        {
                            Service = serviceName,
                            Instance = instanceName,
                            ContactInfo = adminEmail,
                            PublicKey = newKeys.PublicKey
                        }).ConfigureAwait(false);
                    }
                    catch (Exception e)
                    {
                        // The failure is logged with the instance name and then rethrown
                        // unchanged.
                        Context.Log.Write(Common.LogEntryType.Error,
                            "Registering connector " + instanceName + " public keys failed: " + e.Message);
                        throw;
                    }

                    Context.Log.Write(Common.LogEntryType.Warning, "Registering connector " + instanceName + " public keys successful.");
                    return newKeys.PrivateKey;
                }
            }
            catch (AggregateException ae)
            {
                // Each inner exception is logged: an HttpResponseException contributes its
                // response reason phrase, any other exception its message. The AggregateException
                // itself is then rethrown.
                foreach (var message in ae.InnerExceptions.Select(exception =>
                {
                    var ex = exception as HttpResponseException;
                    return ex == null ? exception.Message : ex.Response.ReasonPhrase;
                }))
                {
                    Context.Log.Write(Common.LogEntryType.Error,
                        "Register Obrotro Cloud Connector to Trust Failed: " + message);
                }

                throw;
            }
        }

        /// <summary>
        /// Exchanges a client id and secret for a bearer token at the given trust URI, blocking on
        /// the task; a TrustClientException is logged with its Detail and rethrown.
        /// </summary>
        private TokenExchangeResult GetCwsToken(string uri, string clientId, string clientSecret)
        {
            Context.Log.Write(Common.LogEntryType.Warning, "Querying Auth Library for cws token");

            try
            {
                using (var trustClient = _clientFactory.CreateTrustClient(uri))
                {
                    return trustClient.ExchangeSecret(clientId, clientSecret).Result;
                }
            }
            catch (TrustClientException e)
            {
                Context.Log.Write(Common.LogEntryType.Warning, "Get CWS Bearer Token Failed: " + e.Detail);
                throw;
            }
        }

        /// <summary>
        /// Gets the CWS token. Could return null if the exchange of the client secret to bearer token did not return any specific errors
        /// </summary>
        private TokenExchangeResult GetCwsToken(InstallAuthenticationModel installAuthenticationModel, IDictionary<string, string> properties)
        {
            // Convert.ToBoolean returns false for a null Quiet value and throws FormatException
            // for text other than true or false, so only a quiet install reaches the exchange.
            if (!Convert.ToBoolean(installAuthenticationModel.QuietMode))
            {
                // We don't support manual installations with this library
                throw new InvalidOperationException("Manual installation is not supported");
            }

            // BearerToken is empty during install so we need to form the trust URI manually
            var trustUri = CwsDefaults.GenerateServiceUri(installAuthenticationModel.ServiceAddressFormat, "trust", installAuthenticationModel.CustomerName, properties);
            return GetCwsToken(trustUri.AbsoluteUri, installAuthenticationModel.ClientId, installAuthenticationModel.ClientSecret);
        }

        /// <summary>
        /// Fetches the whole customer list synchronously with the bearer token. It returns the
        /// first customer whose Name equals the customerId argument (ignoring case), or null when
        /// none matches.
        /// </summary>
        private GetCustomerModel GetCustomer(string uri, string customerId, string bearerToken)
        {
            try
            {
                using (var coreClient = _clientFactory.CreateCoreClient(uri))
                {
                    return coreClient.GetCurrentCustomersAsync(new RequestSettings { BearerToken = bearerToken })
                            .Result.Items.FirstOrDefault(c => string.Equals(c.Name, customerId, StringComparison.OrdinalIgnoreCase));
                }
            }
            catch (CoreException e)
            {
                Context.Log.Write(Common.LogEntryType.Warning, "Getting the customers for the bearer token Failed: " + e.Detail);
                throw;
            }
        }
    }
}
