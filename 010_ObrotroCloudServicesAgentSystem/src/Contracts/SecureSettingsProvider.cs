/*
 * Keeps two secrets, the authentication signing key and the serialized settings, encrypted in the
 * ISettings store, with their plaintext cached in memory. A getter returns the cached plaintext
 * when present. Otherwise it decrypts the stored value through a new PrivilegedCmdProvider, caches
 * it and returns it; on any failure it answers null without caching, so the next read tries again.
 * A setter rejects null or empty input, encrypts, writes the ciphertext to the store and only then
 * updates the cache. Each encrypt or decrypt builds its own CancellationTokenSource and provider
 * and disposes the token source afterward.
 */
using Obrotro.CloudServices.AgentFoundation.Common.Logging;
using Obrotro.CloudServices.AgentFoundation.Common.Registry;
using Obrotro.CloudServices.AgentSystem.HealthData;
using System;
using System.Threading;

namespace Obrotro.CloudServices.AgentSystem.Contracts
{
    public class SecureSettingsProvider : ISecureSettings
    {
        #region Private variables

        /// <summary>
        /// Settings object for this class. This has key-value collection which persist setting on the disk
        /// </summary>
        private readonly ISettings _settings;

        /// <summary>
        /// Backed field for the AuthenticationSigningKey property
        /// </summary>
        private string _authenticationSigningKey;
        /// <summary>
        /// Cached plaintext of the serialized settings; null means it is not yet decrypted or the
        /// last decrypt failed.
        /// </summary>
        private string _serializedSettings;
        private readonly ILogContext _logger;
        private readonly IProcessMetricsContainer _processMetricsContainer;

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public SecureSettingsProvider(ISettings settings, ILogContext logger, IProcessMetricsContainer processMetricsContainer)
        {
            _settings = settings ?? throw new ArgumentNullException(nameof(settings));
            // The logger and metrics container are not checked here; they are only handed to each
            // PrivilegedCmdProvider.
            _logger = logger;
            _processMetricsContainer = processMetricsContainer;
        }

        #region ISecureSettings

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
        #endregion

        #region Private methods
        private string GetAuthenticationSigningKeyImpl()
        {
            try
            {
                if (_authenticationSigningKey != null)
                {
                    return _authenticationSigningKey;
                }
                // A null from Decrypt leaves the cache null, so a later read decrypts again.
                _authenticationSigningKey = Decrypt(_settings.EncryptedAuthenticationPrivateKey);
                return _authenticationSigningKey;
            }
            catch 
            {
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
                // Both empty and null are rejected, so the store never holds an encryption of an
                // empty key.
                throw new ArgumentNullException(nameof(signingKey));
            }

            // Encrypt runs first and throws on failure, leaving both the stored ciphertext and the
            // cache unchanged.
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

        /// <summary>
        /// Exceptions are not caught here; they reach the getters' catch, which turns them into
        /// null.
        /// </summary>
        private string Decrypt(string content)
        {
            using (var cancellationTokenSource = new CancellationTokenSource())
            {
                var privilegedCmdProvider = new PrivilegedCmdProvider(_logger, cancellationTokenSource, _settings, _processMetricsContainer);
                return privilegedCmdProvider.DataProtectorDecrypt(content);
            }
        }

        private string Encrypt(string content)
        {
            string encryptedContent;
            try
            {
                using (var cancellationTokenSource = new CancellationTokenSource())
                {
                    var privilegedCmdProvider = new PrivilegedCmdProvider(_logger, cancellationTokenSource, _settings, _processMetricsContainer);
                    encryptedContent = privilegedCmdProvider.DataProtectorEncrypt(content);
                }
            }
            catch (Exception)
            {
                encryptedContent = null;
            }

            // A thrown exception and a null result both end here as the same generic exception, so
            // setters fail rather than store null.
            if (encryptedContent == null)
                throw new Exception("Unable to encrypt content.");
            return encryptedContent;
        }
        #endregion
    }
}
