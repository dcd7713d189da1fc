using System;
using System.Security.Cryptography;
using System.Text;

namespace Obrotro.CloudServices.Security.Cryptography
{
    /// <summary>
    /// Makes the RSA key pairs that a connector registers with the trust service: the public key is sent, the
    /// private key signs the connector's service keys (see ServiceRuntime.ApiClient.Security.CwsServiceKeyHandler).
    /// Both are base64 of the key's XML form.
    /// </summary>
    public static class CryptoServiceProvider
    {
        public const int KeySize = 2048;

        public static KeyPair GenerateKeyPair()
        {
            using (var rsa = RSA.Create(KeySize))
            {
                return new KeyPair
                {
                    PublicKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(rsa.ToXmlString(false))),
                    PrivateKey = Convert.ToBase64String(Encoding.UTF8.GetBytes(rsa.ToXmlString(true)))
                };
            }
        }
    }

    /// <summary>
    /// A key pair from <see cref="CryptoServiceProvider.GenerateKeyPair"/>.
    /// </summary>
    public sealed class KeyPair
    {
        public string PublicKey { get; set; }

        public string PrivateKey { get; set; }
    }
}
