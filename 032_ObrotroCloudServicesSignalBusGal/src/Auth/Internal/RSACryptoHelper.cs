/*
 * Converts RSA keys to and from base64-wrapped XML text, and signs strings with RSA over SHA-256,
 * returning base64. Failures in encoding, decoding and signing are caught and reported as null, so
 * callers test for null rather than catch. GetCryptoProvider lets SignAndEncode reuse a passed-in
 * RSACryptoServiceProvider or import the key into a new one, which SignAndEncode then disposes.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Obrotro.CloudServices.SignalBus.Galnozo.Auth.Internal
{
    internal static class RSACryptoHelper
    {
        private static readonly Encoding Encoding = Encoding.UTF8;

        private const string SigningAlgorithm = "SHA256";  // binary SHA256, not CwsSigningAlgorithm

        private static RSACryptoServiceProvider GetCryptoProvider(RSA key, bool includePrivateParameters)
        {
            RSACryptoServiceProvider csp = key as RSACryptoServiceProvider;
            // A new provider is made when the key is some other RSA type. One is also made when
            // only public parameters are wanted but the existing provider holds a private key.
            // Otherwise the caller's own object is returned.
            if (csp == null || !includePrivateParameters && !csp.PublicOnly)
            {
                csp = new RSACryptoServiceProvider();
                csp.ImportParameters(key.ExportParameters(includePrivateParameters));
            }

            return csp;
        }

        public static string EncodeKey(RSA key, bool includePrivateParams = false)
        {
            if (key == null)
            {
                return null;
            }

            try
            {
                string s = key.ToXmlString(includePrivateParams);
                byte[] b = Encoding.GetBytes(s);
                return Convert.ToBase64String(b);
            }
            catch (Exception)
            {
            }

            return null;
        }

        public static string EncodeKey(string xml, bool includePrivateParams = false)
        {
            if (string.IsNullOrEmpty(xml))
            {
                return null;
            }

            // The temporary RSA only carries the XML through to the other overload and is disposed
            // afterwards. Invalid XML throws from FromXmlString here, whereas the other overload
            // returns null.
            using (RSA rsa = RSA.Create())
            {
                rsa.FromXmlString(xml);
                return EncodeKey(rsa, includePrivateParams);
            }
        }

        public static RSA DecodeKey(String encodedKey)
        {
            if (string.IsNullOrEmpty(encodedKey))
            {
                return null;
            }
            // Declared outside the try so a partly set-up key can be disposed when parsing fails.
            RSA key = null;
            try
            {
                var bytes = Convert.FromBase64String(encodedKey);
                string xml = Encoding.GetString(bytes);
                key = RSA.Create();
                key.FromXmlString(xml);
                return key;
            }
            catch (Exception)
            {
                if (key != null)
                {
                    key.Dispose();
                }
            }
            return null;
        }

        public static string SignAndEncode(string message, RSA privateKey)
        {
            if (privateKey == null || message == null)
            {
                return null;
            }
            RSACryptoServiceProvider csp = null;
            try
            {
                var data = Encoding.GetBytes(message);
                csp = GetCryptoProvider(privateKey, includePrivateParameters: true);
                // SignData with "SHA256" hashes the UTF-8 bytes and signs the hash using PKCS#1
                // v1.5 padding.
                var sig = csp.SignData(data, SigningAlgorithm);
                return Convert.ToBase64String(sig);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Only a provider created by GetCryptoProvider is disposed. When the caller's key
                // was itself the provider, it stays usable.
                if (csp != null && !ReferenceEquals(csp, privateKey))
                {
                    csp.Dispose();
                }
            }
            return null;
        }

        public static byte[] DecodeSignature(string signature)
        {
            if (string.IsNullOrEmpty(signature))
            {
                return null;
            }
            try
            {
                // Only base64 validity is checked; the bytes are not verified against any key.
                return Convert.FromBase64String(signature);
            }
            catch (Exception)
            {

            }
            return null;
        }
    }
}
