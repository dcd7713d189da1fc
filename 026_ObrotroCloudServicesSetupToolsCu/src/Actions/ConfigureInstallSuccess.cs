/*
 * Final install step: hands the authentication private key to the local bootstrap service and
 * marks the installation as configured in the AgentFoundation registry key. Execute calls
 * SetSensitiveInformation before SetInstallSuccessRegistryValue, so "Configured" is written only
 * after the key step has returned. Both steps consult CwsConfiguration.GetReconfigureInformation:
 * when it is false, no key is sent and ImmediateUpgrade is not written, but Configured still is.
 * An exception from either step is caught in Execute and passed to
 * LogErrorAndPrepareConfigurationFailedResponse.
 */
using Obrotro.CloudServices.SetupTools.Common;
using Obrotro.CloudServices.SetupTools.CustomActions.Core;
using Obrotro.CloudServices.SetupTools.CustomActions.Interfaces;
using Obrotro.CloudServices.SetupTools.CustomActions.Utilities;
using System;
using System.Collections.Generic;
using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using System.ServiceModel;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.SetupTools.CustomActions.Actions
{
    public sealed class ConfigureInstallSuccess : ActionBase
    {
        private readonly IDictionary<string, string> _properties;
        private readonly IClientFactory _clientFactory;
        private readonly IRegistryHelper _registryHelper;

        public ConfigureInstallSuccess()
        {
        }

        /// <summary>
        /// maximumBootstrapRetries sets how many attempts SetSensitiveInformation makes to reach
        /// the bootstrap service.
        /// </summary>
        public ConfigureInstallSuccess(IDictionary<string, string> properties, IClientFactory clientFactory, IContext context, IRegistryHelper registryHelper, IManagerFactory managerFactory, int maximumBootstrapRetries)
        {
            _properties = properties;
            _clientFactory = clientFactory;
            Context = context;
            _registryHelper = registryHelper;
            ManagerFactory = managerFactory;
            MaximumBootstrapRetries = maximumBootstrapRetries;
        }

        public override void Execute()
        {
            // Uses the injected dictionary when given, otherwise loads the shared properties.
            IDictionary<string, string> properties = _properties ?? LoadSharedProperties();
            try
            {
                SetSensitiveInformation(properties);

                SetInstallSuccessRegistryValue(properties);
            }
            catch (Exception e)
            {
                var errorMessage = "Configure Obrotro Cloud Connector Failed: " + e.Message;
                LogErrorAndPrepareConfigurationFailedResponse(errorMessage, properties);
            }
        }

        /// <summary>
        /// Opens the existing key read-write without creating it; ConfigureAgentFoundation is the
        /// action in these files that creates it.
        /// </summary>
        private void SetInstallSuccessRegistryValue(IDictionary<string, string> properties)
        {
            try
            {
                using (IRegistryKey subKey = (_registryHelper ?? new RegistryHelper()).OpenLocalMachineKeyRw("Software\\Obrotro\\CloudServices\\AgentFoundation"))
                {
                    // Configured is stored as the integer 1, and ImmediateUpgrade is added only
                    // when reconfiguration is allowed.
                    subKey.SetValue("Configured", 1);

                    if (CwsConfiguration.GetReconfigureInformation(Context.Log, properties))
                    {
                        subKey.SetValue("ImmediateUpgrade", 1);
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged and rethrown so Execute produces the failure response.
                Context.Log.Write(LogEntryType.Error, "Configure Obrotro Cloud Connector Failed: " + e.Message);
                // Unable to complete registration, so throw exception
                throw;
            }
        }

        /// <summary>
        /// Makes up to MaximumBootstrapRetries attempts and returns on the first success. Each
        /// failed attempt is logged and followed by a one-second blocking pause. With 3 retries
        /// that all fail, there are three attempts and about three seconds of waiting before the
        /// exception; with 0 retries it throws at once.
        /// </summary>
        private void SetSensitiveInformation(IDictionary<string, string> properties)
        {
            // This function is a no-op when Reconfigure is False.
            if (!CwsConfiguration.GetReconfigureInformation(Context.Log, properties))
            {
                Context.Log.Write(LogEntryType.Debug, "Not setting signing key. : Reconfigure is false.");
                return;
            }

            for (int i = 0; i < MaximumBootstrapRetries; i++)
            {
                try
                {
                    Context.Log.Write(LogEntryType.Debug, "Setting signing key.");
                    using (IBootstrapClient bootstrapClient = (_clientFactory ?? new ClientFactory()).CreateBootstrapClient())
                    {
                        // The key sent is the AuthenticationPrivateKey shared property.
                        bootstrapClient.SetSigningKey(properties.GetSharedProperty("AuthenticationPrivateKey"));
                        Context.Log.Write(LogEntryType.Debug, "Set signing key.");
                        return;
                    }
                }
                catch (FaultException<BootstrapProviderFault> e)
                {
                    // A typed bootstrap fault logs only its detail message; any other exception is
                    // logged in full. Both fall through to the pause and the next attempt.
                    Context.Log.Write(LogEntryType.Error, "Unable to set the signing key : {0}", e.Detail.Message);
                }
                catch (Exception ex)
                {
                    Context.Log.Write(LogEntryType.Error, "Unable to contact AgentSystem : {0}", ex);
                }
                Task.Delay(TimeSpan.FromSeconds(1)).Wait();
            }
            // Reached only after every attempt failed; Execute catches it.
            throw new Exception("Unable to set signing key.");
        }
    }
}
