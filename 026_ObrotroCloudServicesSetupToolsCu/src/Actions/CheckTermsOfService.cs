/*
 * Checks for pending terms of service during a quiet reconfigure install and, when allowed,
 * records the customer's acceptance. Execute exits early unless both the Reconfigure flag and
 * Quiet are true, then asks the registry service for pending terms under the 'root' reseller. If
 * terms are pending, it accepts them when AcceptTermsOfService is true and otherwise fails with a
 * message pointing the user to the browser. Any exception is turned into one error message and
 * passed with the properties to LogErrorAndPrepareConfigurationFailedResponse.
 */
namespace Obrotro.CloudServices.SetupTools.CustomActions.Actions
{
    using Obrotro.CloudServices.Registry.Api.Clients;
    using Obrotro.CloudServices.Registry.Api.Models;
    using Obrotro.CloudServices.SetupTools.CustomActions.Core;
    using Obrotro.CloudServices.SetupTools.CustomActions.Utilities;
    using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public sealed class CheckTermsOfService : ActionBase
    {
        readonly IDictionary<string, string> _properties;
        /// <summary>
        /// Readonly, unlike in AuthenticateCwsUser: GetTermsOfServiceClient uses a local
        /// ClientFactory when this is null instead of replacing it.
        /// </summary>
        private readonly IClientFactory _clientFactory;

        public CheckTermsOfService()
        {
        }

        public CheckTermsOfService(
            IDictionary<string, string> properties,
            IClientFactory clientFactory,
            IContext context,
            IManagerFactory managerFactory,
            ICloudConfigurationFactory cloudConfigurationFactory)
        {
            _properties = properties;
            _clientFactory = clientFactory;
            Context = context;
            ManagerFactory = managerFactory;
            CloudConfigurationFactory = cloudConfigurationFactory;
        }

        public override void Execute()
        {
            var properties = _properties ?? LoadSharedProperties();

            try
            {
                var applicationId = Context.GetProperty("ApplicationId");
                // Same Reconfigure rule as AuthenticateCwsUser: only a value that parses as true
                // lets the check continue.
                if (!CwsConfiguration.GetReconfigureInformation(Context.Log, properties))
                {
                    Context.Log.Write(Common.LogEntryType.Warning, "Evergreen : Terms of Service not checked.");
                    return;
                }

                // Convert.ToBoolean treats a null Quiet value as false, so an unset property also
                // skips the check.
                if (!Convert.ToBoolean(Context.GetProperty("Quiet")))
                {
                    Context.Log.Write(Common.LogEntryType.Warning, "Non-quiet Installation : Terms of Service action not executed.");
                    return;
                }

                var customerName = properties.GetSharedProperty("CustomerName");

                Context.Log.Write(Common.LogEntryType.Warning, "ApplicationId: " + applicationId);
                Context.Log.Write(Common.LogEntryType.Warning, "CustomerName: " + customerName);

                var registryTermsOfServiceClient = GetTermsOfServiceClient(customerName, properties);
                // A null result means nothing is pending for the 'root' reseller; a non-null
                // result carries the Version to agree to.
                var getTermsOfServiceResult = registryTermsOfServiceClient.GetCustomerTermsOfService("root").Result;
                if (getTermsOfServiceResult == null)
                {
                    Context.Log.Write(Common.LogEntryType.Warning,
                        "Customer has already agreed to latest version of the terms of service.");
                    return;
                }

                // bool.Parse accepts true or false in any letter case and throws FormatException
                // for other text; the catch below reports that failure.
                if (bool.Parse(properties.GetSharedProperty("AcceptTermsOfService")))
                {
                    Context.Log.Write(Common.LogEntryType.Warning,
                        $"Setting customer agreement to terms of service version {getTermsOfServiceResult.Version}.");

                    // The agreement echoes the pending Version and the same 'root' reseller used
                    // for the query; Wait blocks, so a failure arrives as AggregateException.
                    registryTermsOfServiceClient
                        .SetCustomerTermsOfService(new TermsOfServiceAgreementModel
                        {
                            Version = getTermsOfServiceResult.Version,
                            ResellerId = "root"
                        }).Wait();

                    Context.Log.Write(Common.LogEntryType.Warning,
                         $"Successfully set customer agreement to terms of service version {getTermsOfServiceResult.Version}.");
                }
                else
                {
                    throw new Exception("Please sign in to Obrotro Cloud on your browser to accept the terms of service.");
                }
            }
            catch (Exception ex)
            {
                // Inner messages are joined with a line break and a tab, so two failures A and B
                // become A, a line break, a tab, then B.
                var failureMessage = ex is AggregateException aggregateException
                     ? string.Join("\r\n\t", aggregateException.InnerExceptions.Select(x => x.Message))
                     : ex.Message;

                var errorMessage = "Check Terms of Service Failed: " + failureMessage;
                LogErrorAndPrepareConfigurationFailedResponse(errorMessage, properties);
            }
        }

        private IRegistryCustomerTermsOfServiceClient GetTermsOfServiceClient(
            string customerName,
            IDictionary<string, string> properties)
        {
            // Read from the shared properties, where AuthenticateCwsUser stores the geo-specific
            // template after its customer lookup.
            var serviceAddressFormat = properties.GetSharedProperty("ServiceAddressFormat");
            var registryUri = CwsDefaults.GenerateServiceUri(serviceAddressFormat, "registry", customerName, properties);

            Context.Log.Write(Common.LogEntryType.Warning, $"ServiceAddressFormat: {serviceAddressFormat}");
            Context.Log.Write(Common.LogEntryType.Warning, $"Registry uri: {registryUri}");

            var clientFactory = _clientFactory ?? new ClientFactory();
            // The client is authorised with request settings that GetPrivateKeyRequestSettings
            // builds from the properties, not with a bearer token.
            return clientFactory.CreateRegistryCustomerTermsOfServiceClient(
                registryUri,
                GetPrivateKeyRequestSettings(properties));
        }
    }
}
