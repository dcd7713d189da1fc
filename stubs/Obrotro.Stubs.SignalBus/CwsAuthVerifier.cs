// Stands in for the SignalBus cloud service: checks the CWSAuth service keys its callers sign requests with.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Extensions;

namespace Obrotro.Stubs.SignalBus
{
    /// <summary>
    /// Reads "CWSAuth service=\"KEY\"" where KEY is base64 of "CC-RSA-SHA256-2;time;nonce;signature;
    /// service[;instance]" (signature of "url\ntime\nnonce") or "signature;service[;instance]"
    /// (signature of the url). The signature must match the public key set for the service; a service whose key is
    /// not set is refused.
    /// </summary>
    public sealed class CwsAuthVerifier
    {
        private readonly IDictionary<string, string> _publicKeys;

        public CwsAuthVerifier(IDictionary<string, string> publicKeys)
        {
            _publicKeys = publicKeys;
        }

        public bool IsAuthorized(HttpRequest request, string scheme)
        {
            var header = request.Headers["Authorization"].ToString();
            const string prefix = "CWSAuth ";
            if (!header.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            string serviceKey = null;
            foreach (var part in header.Substring(prefix.Length).Split(','))
            {
                var separator = part.IndexOf('=');
                if (separator > 0 && part.Substring(0, separator).Trim().Equals("service", StringComparison.OrdinalIgnoreCase))
                {
                    serviceKey = part.Substring(separator + 1).Trim().Trim('"');
                }
            }

            if (string.IsNullOrEmpty(serviceKey))
            {
                return false;
            }

            string[] fields;
            try
            {
                fields = Encoding.UTF8.GetString(Convert.FromBase64String(serviceKey)).Split(';', StringSplitOptions.RemoveEmptyEntries);
            }
            catch (FormatException)
            {
                return false;
            }

            var url = new UriBuilder(request.GetEncodedUrl()) { Scheme = scheme }.Uri.AbsoluteUri;
            string signed, signature, service;
            if (fields.Length >= 5 && fields[0].StartsWith("CC-RSA-SHA256", StringComparison.OrdinalIgnoreCase))
            {
                signed = url + "\n" + fields[1] + "\n" + fields[2];
                signature = fields[3];
                service = fields[4];
            }
            else if (fields.Length >= 2 && fields.Length <= 3)
            {
                signed = url;
                signature = fields[0];
                service = fields[1];
            }
            else
            {
                return false;
            }

            if (!_publicKeys.TryGetValue(service, out var publicKey))
            {
                return false;
            }

            try
            {
                using (var rsa = RSA.Create())
                {
                    rsa.FromXmlString(Encoding.UTF8.GetString(Convert.FromBase64String(publicKey)));
                    return rsa.VerifyData(Encoding.UTF8.GetBytes(signed), Convert.FromBase64String(signature), HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is CryptographicException)
            {
                return false;
            }
        }
    }
}
