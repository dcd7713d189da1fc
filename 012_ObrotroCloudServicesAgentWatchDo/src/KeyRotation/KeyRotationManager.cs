/*
 * Rotates this agent's signing key when the trust service says rotation is due. CheckAndRotate
 * asks trust using the registered service name and edge server id, and on a yes calls RotateAsync
 * in a bounded loop. Each call makes a fresh key pair, registers the public half with trust and
 * hands back the private half, which CheckAndRotate then writes to the settings'
 * AuthenticationSigningKey. Every trust call goes through a client newly built by the service
 * client factory and disposed after use.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentWatchDog.Factories;
using Obrotro.CloudServices.AgentWatchDog.Settings;
using Obrotro.CloudServices.Security.Cryptography;
using Obrotro.CloudServices.Trust.Api;
using Obrotro.CloudServices.Trust.Api.Models;

using System;
using System.Threading;
using System.Threading.Tasks;

namespace Obrotro.CloudServices.AgentWatchDog.KeyRotation
{
    internal class KeyRotationManager : IKeyRotationManager
    {
        private readonly ILogContext _trace;
        private readonly IServiceClientFactory _serviceClientFactory;
        private readonly IAgentWatchDogSettings _agentWatchDogSettings;

        public KeyRotationManager(ILogContext logger, IServiceClientFactory serviceClientFactory, IAgentWatchDogSettings agentWatchDogSettings)
        {
            _trace = logger;
            _serviceClientFactory = serviceClientFactory;
            _agentWatchDogSettings = agentWatchDogSettings;
        }

        public async Task CheckAndRotate(CancellationToken cancellationToken)
        {
            // This client serves only the due check; RotateAsync builds its own client for the
            // registration.
            using (var trustClient = _serviceClientFactory.GetTrustClient())
            {
                _trace.Log.Information("Check trust if key rotation is required");
                if (!await trustClient.IsKeyRotationDue(_agentWatchDogSettings.RegistrySettings.RegisteredServiceName,
                                                _agentWatchDogSettings.RegistrySettings.EdgeServerId,
                                                cancellationToken)
                                      .ConfigureAwait(false))
                {
                    _trace.Log.Information("Key rotation is not required");
                    return;
                }

                _trace.Log.Information("Key rotation required");
                // Only a null or empty private key leads to another try; an exception from
                // RotateAsync leaves the loop and propagates out of CheckAndRotate with no retry.
                // A zero or negative count means the loop never runs and the failure branch below
                // is taken.
                int retryCount = RegistryHelper.KeyRotationRetryCount;
                int attempt = 0;
                while (attempt < retryCount)
                {
                    _trace.Log.Information("Key rotation attempt {0}", attempt + 1);
                    string newPrivateKey = await RotateAsync(cancellationToken).ConfigureAwait(false);
                    if (!string.IsNullOrEmpty(newPrivateKey))
                    {
                        _trace.Log.Information("Saving the new private key to the cache and registry");
                        // Stored only after trust accepted the public key, so the saved private
                        // key matches the registered one.
                        _agentWatchDogSettings.AuthenticationSigningKey = newPrivateKey;
                        _trace.Log.Information("New private key saved to cache and registry");
                        break;
                    }

                    attempt++;
                }

                // A break leaves attempt below retryCount, so this holds only when every attempt
                // returned an empty key.
                if (attempt >= retryCount)
                {
                    _trace.Log.Information("Key rotation failed after {0} attempts", retryCount);
                    return;
                }

                // Example: with a count of 3 and success on the first try, attempt stays 0 and
                // this logs 1.
                _trace.Log.Information("Key rotation succeeded after {0} attempts", attempt + 1);
            }
        }

        private async Task<string> RotateAsync(CancellationToken cancellationToken)
        {
            _trace.Log.Information("Calling Trust for Rotating keys");
            // A new pair per attempt; the private half exists only in memory until it is returned.
            var keyPair = CryptoServiceProvider.GenerateKeyPair();

            // The client is built before the new key is stored, so this request carries whatever
            // signing key the factory reads at this moment.
            using (var trustClient = _serviceClientFactory.GetTrustClient())
            {
                await trustClient.UpdateServiceRegistration(new ServiceRegistrationModel()
                {
                    Service = _agentWatchDogSettings.RegistrySettings.RegisteredServiceName,
                    Instance = _agentWatchDogSettings.RegistrySettings.EdgeServerId,
                    PublicKey = keyPair.PublicKey
                },
                cancellationToken: cancellationToken).ConfigureAwait(false);

                // Reached only if UpdateServiceRegistration completed without throwing.
                return keyPair.PrivateKey;
            }
        }
    }
}
