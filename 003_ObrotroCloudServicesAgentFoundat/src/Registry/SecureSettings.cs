/*
 * Keeps two secrets, an authentication signing key and a serialized settings string, encrypted in
 * an ISettings store and in plain text in memory. Reads fetch the ciphertext from ISettings,
 * decrypt it through a client made by the privileged command client factory, and cache the plain
 * text. Writes encrypt first, store the ciphertext, then cache the plain text they were given.
 * Read failures reach the caller as null, write failures as exceptions.
 */
using System;

using Obrotro.CloudServices.AgentFoundation.Common.Clients;
using Obrotro.CloudServices.AgentFoundation.Common.Logging;

namespace Obrotro.CloudServices.AgentFoundation.Common.Registry
{
    /// <summary>
    /// A DPAPI protected mechanism to retrieve settings.
    /// 
    /// The DPAPI encryption/description requires the client to be running as System / Admin.
    /// </summary>
    public class SecureSettings : ISecureSettings
    {
        private readonly ISettings _settings;
        private readonly ILogContext _logContext;
        private readonly IPrivilegedCmdClientFactory _privilegedCmdClientFactory;

        private string _authenticationSigningKey;
        private string _serializedSettings;

        public SecureSettings(ISettings settings, ILogContext logContext, IPrivilegedCmdClientFactory privilegedCmdClientFactory = null)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            _logContext = logContext ?? throw new ArgumentNullException(nameof(logContext));
            // When no factory is given, a PrivilegedCmdClientFactory is created here; any other
            // factory can be injected in its place.
            _privilegedCmdClientFactory = privilegedCmdClientFactory ?? new PrivilegedCmdClientFactory();
        }

        public string AuthenticationSigningKey
        {
            get => GetAuthenticationSigningKeyImpl();
            set => SetAuthenticationSigningKeyImpl(value);
        }

        public string SerializedSettings
        {
            get => GetSerializedSettingsImpl();
            set => SetSerializedSettingsImpl(value);
        }

        private string GetAuthenticationSigningKeyImpl()
        {
            try
            {
                // Null means not yet loaded, so a failed or null decrypt is retried on the next
                // read, while a loaded value is never reread from the store even if ISettings
                // changes afterwards.
                if (_authenticationSigningKey != null)
                {
                    return _authenticationSigningKey;
                }

                _authenticationSigningKey = Decrypt(_settings.EncryptedAuthenticationPrivateKey);
                return _authenticationSigningKey;
            }
            catch
            {
                // Any exception from the store or from Decrypt is turned into null here, so
                // callers cannot tell a missing value from a failure.
                return null;
            }
        }

        private string GetSerializedSettingsImpl()
        {
            try
            {
                if (_serializedSettings != null)
                {
                    return _serializedSettings;
                }

                _serializedSettings = Decrypt(_settings.EncryptedSerializedSettings);
                return _serializedSettings;
            }
            catch
            {
                return null;
            }
        }

        private void SetAuthenticationSigningKeyImpl(string signingKey)
        {
            if (string.IsNullOrEmpty(signingKey))
            {
                throw new ArgumentNullException(nameof(signingKey));
            }

            // Encrypt runs before the cache is updated, so a failed encryption throws and leaves
            // both the stored ciphertext and the cached plain text unchanged.
            _settings.EncryptedAuthenticationPrivateKey = Encrypt(signingKey);
            _authenticationSigningKey = signingKey;
        }

        private void SetSerializedSettingsImpl(string settings)
        {
            if (string.IsNullOrEmpty(settings))
            {
                throw new ArgumentNullException(nameof(settings));
            }

            _settings.EncryptedSerializedSettings = Encrypt(settings);
            _serializedSettings = settings;
        }

        private string Encrypt(string content)
        {
            string result;

            try
            {
                // A new client is created and disposed for each call; nothing is kept between
                // operations.
                using (var privilegedCmdClient = _privilegedCmdClientFactory.Create(_logContext))
                {
                    result = privilegedCmdClient.DataProtectorEncrypt(content);
                }
            }
            catch (Exception)
            {
                // A thrown exception and a null result both end in the same
                // InvalidOperationException below, and the original exception is discarded.
                result = null;
            }

            if (result == null)
            {
                throw new InvalidOperationException("Unable to encrypt content.");
            }

            return result;
        }

        private string Decrypt(string content)
        {
            // Exceptions propagate from here; the two getters are what turn them into null.
            using (var privilegedCmdClient = _privilegedCmdClientFactory.Create(_logContext))
            {
                return privilegedCmdClient.DataProtectorDecrypt(content);
            }
        }
    }
}
