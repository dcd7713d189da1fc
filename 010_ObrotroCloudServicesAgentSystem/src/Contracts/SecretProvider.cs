/*
 * Returns the authentication signing key from ISecureSettings inside a log transaction. Any
 * exception from the settings becomes a logged error and a null result.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Contracts;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using System;

namespace Obrotro.CloudServices.AgentSystem.Contracts
{
    internal sealed class SecretProvider : ISecretProvider
    {
        private readonly ILogContext _logContext;
        private readonly ISecureSettings _settings;

        public SecretProvider(ILogContext logContext, ISecureSettings settings)
        {
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
        }

        public string GetSigningKey()
        {
            using (_logContext.Transaction.Start())
            {
                try
                {
                    // With SecureSettingsProvider, this read decrypts and caches on first use and
                    // itself returns null on failure, so a null does not always come with an error
                    // logged here.
                    return _settings.AuthenticationSigningKey;
                }
                catch (Exception ex)
                {
                    _logContext.Log.Error($"SecretProvider : Encountered an unexpected exception while getting the signing key : {ex}");
                    return null;
                }
            }
        }
    }
}
