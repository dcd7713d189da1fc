/*
 * Loads an RSA private key once from base64-encoded XML, then turns a service name, an optional
 * instance and a target URL into a signed, base64-encoded service key. The constructor owns the
 * RSA object and releases it if the key cannot be read; Dispose releases it otherwise, and after
 * that the handler cannot sign. Each V2 key carries a fresh timestamp and nonce, so two calls with
 * the same descriptor give different keys.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Obrotro.CloudServices.ServiceRuntime.ApiClient.Security
{
    /// <summary>
    /// Signs CWS service keys with an RSA private key given as base64 of its XML form. A key is
    /// base64 of "signature;service[;instance]" (V1, the target URL signed) or of
    /// "algorithm;timestamp;nonce;signature;service[;instance]" (V2, "url\ntimestamp\nnonce" signed),
    /// with RSA PKCS#1 v1.5 over SHA-256.
    /// </summary>
    public sealed class CwsServiceKeyHandler : IDisposable
    {
        private readonly RSA _signingKey;

        public CwsServiceKeyHandler(string signingKey)
        {
            if (string.IsNullOrEmpty(signingKey))
            {
                throw new ArgumentException(nameof(signingKey));
            }

            _signingKey = RSA.Create();
            try
            {
                _signingKey.FromXmlString(Encoding.UTF8.GetString(Convert.FromBase64String(signingKey)));
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
                // The object never leaves a failed constructor, so no caller could release it; it
                // is released here before the wrapped exception is thrown.
                _signingKey.Dispose();
                throw new ArgumentException(nameof(signingKey), ex);
            }
        }

        public string CreateKey(CwsServiceKeyDescriptor descriptor)
        {
            if (descriptor == null)
            {
                throw new ArgumentNullException(nameof(descriptor));
            }

            if (string.IsNullOrEmpty(descriptor.ServiceName))
            {
                throw new ArgumentException(nameof(descriptor.ServiceName));
            }

            if (string.IsNullOrEmpty(descriptor.TargetUrl))
            {
                throw new ArgumentException(nameof(descriptor.TargetUrl));
            }

            // A null algorithm is allowed and means the default. An empty string fails IsValid and
            // is rejected.
            if (descriptor.SigningAlgorithm != null && !CwsSigningAlgorithm.IsValid(descriptor.SigningAlgorithm))
            {
                throw new ArgumentException(nameof(descriptor.SigningAlgorithm));
            }

            // A null or empty instance adds nothing, so the key text ends with the service name.
            var suffix = string.IsNullOrEmpty(descriptor.InstanceId) ? string.Empty : ";" + descriptor.InstanceId;
            string key;
            // Null falls back to DefaultVersion, which is V2, so only an explicit V1 name, in any
            // case, takes this branch.
            if (string.Equals(descriptor.SigningAlgorithm ?? CwsSigningAlgorithm.DefaultVersion, CwsSigningAlgorithm.RsaSha256V1, StringComparison.OrdinalIgnoreCase))
            {
                key = Sign(descriptor.TargetUrl) + ";" + descriptor.ServiceName + suffix;
            }
            else
            {
                var timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();
                // Sixteen random bytes become 32 lowercase hex digits.
                var nonce = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
                // The signed text is "url\ntimestamp\nnonce". The timestamp and nonce are also
                // written in clear in the key, giving "CC-RSA-SHA256-2;<seconds>;<32 hex>;<base64
                // signature>;service;instance".
                var signature = Sign(CwsSigningAlgorithm.GetSignatureString(descriptor.TargetUrl, timestamp, nonce));
                // The constant is written here, so the key carries the canonical name whatever
                // case the caller used.
                key = CwsSigningAlgorithm.RsaSha256V2 + ";" + timestamp + ";" + nonce + ";" + signature + ";" + descriptor.ServiceName + suffix;
            }

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(key));
        }

        private string Sign(string message)
        {
            // SHA-256 over the UTF-8 bytes with PKCS#1 v1.5 padding. With a 2048-bit key, as
            // CryptoServiceProvider makes, the signature is 256 bytes, or 344 base64 characters.
            var signature = _signingKey.SignData(Encoding.UTF8.GetBytes(message), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            return Convert.ToBase64String(signature);
        }

        public void Dispose()
        {
            _signingKey.Dispose();
        }
    }
}
