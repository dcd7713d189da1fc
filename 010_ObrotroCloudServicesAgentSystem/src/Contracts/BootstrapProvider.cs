using System;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;

namespace Obrotro.CloudServices.AgentSystem.Contracts
{
    /// <summary>
    /// Accepts a signing key only once. Any later call faults for as long as a key is stored in the
    /// secure settings.
    /// </summary>
    public sealed class BootstrapProvider : IBootstrapProvider
    {
        private readonly ILogContext _logContext;
        private readonly ISecureSettings _settings;
        internal BootstrapProvider(ILogContext logContext, ISecureSettings settings)
        {
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        /// <summary>
        /// Set the authentication signing key.
        /// Workflow:
        /// 1. Reject a null or empty key with a fault.
        /// 2. Reject the key with a fault if a signing key is already stored.
        /// 3. Validate the key; if validation fails, return without saving.
        /// 4. Save the key to the secure settings.
        /// </summary>
        /// <param name="signingKey">String containing the signing key</param>
        public void SetSigningKey(string signingKey)
        {
            // The log transaction scope covers the whole check-then-save sequence and is disposed
            // on every exit, including the two faults.
            using (_logContext.Transaction.Start(null))
            {
                if (string.IsNullOrEmpty(signingKey))
                {
                    throw new FaultException<BootstrapProviderFault>(new BootstrapProviderFault("Signing Key is null or empty"));
                }

                // Blocking on Result cannot stall here because the helper returns an already
                // completed task. With CancellationToken.None the cancellation branch is never
                // taken.
                if (ValidateSigningKeyExists(CancellationToken.None).Result)
                {
                    _logContext.Log.Error($"{nameof(BootstrapProvider)} : Encountered an exception while setting the signing key : Key exists already.");
                    throw new FaultException<BootstrapProviderFault>(new BootstrapProviderFault("Signing Key already exists."));
                }

                if (!ValidateSigningKey(signingKey, CancellationToken.None).Result)
                {
                    return;
                }

                // Reached only when no key was stored and the new key is non-empty.
                _settings.AuthenticationSigningKey = signingKey;
            }
        }

        /// <summary>
        /// Returns true if a signing key is already stored in the secure settings.
        /// </summary>
        private Task<bool> ValidateSigningKeyExists(CancellationToken cancellationToken)
        {
            // A cancelled token reports "no key stored" rather than throwing.
            return Task.FromResult(!cancellationToken.IsCancellationRequested &&
                                   !string.IsNullOrEmpty(_settings.AuthenticationSigningKey));
        }

        /// <summary>
        /// Returns true if the signing key string is not empty.
        /// </summary>
        private static Task<bool> ValidateSigningKey(string signingKey, CancellationToken cancellationToken)
        {
            return Task.FromResult(!cancellationToken.IsCancellationRequested &&
                                   !string.IsNullOrEmpty(signingKey));
        }
    }
}
