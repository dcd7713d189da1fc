/*
 * Creates and reads the base64 service keys used for CWS authentication. CreateKey validates a
 * descriptor and then signs according to the algorithm: the bare target URL (V1), or the URL
 * joined with a Unix timestamp and a random nonce (V2). It packs the signature and names into a
 * semicolon-separated string. ReadKey reverses the packing, trying the V2 layout before the legacy
 * one, and does not verify signatures. The RSA key taken at construction is owned here and
 * released in Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Obrotro.CloudServices.SignalBus.Galnozo.Auth.Internal
{
    internal sealed class CwsServiceKeyHandler : IDisposable
    {
        /// <summary>
        /// This is null when the handler was built without a key. Creating keys then yields null,
        /// because SignAndEncode returns null for a missing key.
        /// </summary>
        private readonly RSA _signingKey;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="signingKey">Private signing key in XML format. Can be null to handle signature verification requests only.</param>
        public CwsServiceKeyHandler(string signingKey = null)
        {
            if (signingKey != null)
            {
                _signingKey = RSACryptoHelper.DecodeKey(signingKey);
                // DecodeKey returns null rather than throwing on bad base64 or XML, so that case
                // is turned into an ArgumentException here.
                if (_signingKey == null)
                {
                    throw new ArgumentException(nameof(signingKey));
                }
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

            // IsValid ignores case but the switch below does not. An identifier such as
            // "cc-rsa-sha256-2" passes this check and then throws InvalidOperationException.
            if (descriptor.SigningAlgorithm != null && !CwsSigningAlgorithm.IsValid(descriptor.SigningAlgorithm))
            {
                throw new ArgumentException(nameof(descriptor.SigningAlgorithm));
            }

            // When no algorithm is given, the V2 format is used.
            string signingAlgorithm = descriptor.SigningAlgorithm ?? CwsSigningAlgorithm.DefaultVersion;
            switch (signingAlgorithm)
            {
                case CwsSigningAlgorithm.RsaSha256V1:
                    return CreateRsaSha256V1Key(descriptor);

                case CwsSigningAlgorithm.RsaSha256V2:
                    return CreateRsaSha256V2Key(descriptor);

                default:
                    throw new InvalidOperationException(signingAlgorithm);
            }
        }

        public CwsServiceKey ReadKey(string serviceKey)
        {
            // Empty input, bad base64 and unrecognised layouts all yield null instead of throwing.
            if (string.IsNullOrEmpty(serviceKey))
            {
                return null;
            }

            try
            {
                var bytes = Convert.FromBase64String(serviceKey);
                string keyString = Encoding.UTF8.GetString(bytes);
                // Splitting drops empty fields, which shifts the positions of the fields after
                // them.
                var keyParams = keyString.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

                // A list of 5 or 6 fields is tried as V2; if that fails, a list of 2 or 3 fields
                // is tried as legacy. The two layouts never accept the same count.
                return ParseServiceKey(keyParams) ?? ParseLegacyServiceKey(keyParams);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private string CreateRsaSha256V1Key(CwsServiceKeyDescriptor descriptor)
        {
            string signature = RSACryptoHelper.SignAndEncode(descriptor.TargetUrl, this._signingKey);
            if (string.IsNullOrEmpty(signature))
            {
                return null;
            }

            // For example, signature "c2ln", service "svc" and instance "i1" pack as "c2ln;svc;i1"
            // before base64. Without an instance the last field is left out.
            string suffix = !string.IsNullOrEmpty(descriptor.InstanceId) ? (";" + descriptor.InstanceId) : string.Empty;
            string key = signature + ";" + descriptor.ServiceName + suffix;

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(key));
        }

        private string CreateRsaSha256V2Key(CwsServiceKeyDescriptor descriptor)
        {
            // The timestamp and nonce are both signed and written into the key. A reader can
            // therefore rebuild the signed string: the URL, timestamp and nonce joined by
            // newlines.
            string timestamp = UnixTime.ToUnixTimeSeconds(DateTime.UtcNow).ToString();
            string nonce = GenerateNonce();
            string signatureString = CwsSigningAlgorithm.GetSignatureString(descriptor.TargetUrl, timestamp, nonce);

            string signature = RSACryptoHelper.SignAndEncode(signatureString, this._signingKey);
            if (string.IsNullOrEmpty(signature))
            {
                return null;
            }

            string suffix = !string.IsNullOrEmpty(descriptor.InstanceId) ? (";" + descriptor.InstanceId) : string.Empty;
            // The layout is algorithm;timestamp;nonce;signature;service[;instance], matching the
            // positions ParseServiceKey reads.
            string key = CwsSigningAlgorithm.RsaSha256V2 + ";" + timestamp + ";" + nonce + ";" + signature + ";" + descriptor.ServiceName + suffix;

            return Convert.ToBase64String(Encoding.UTF8.GetBytes(key));
        }

        private static string GenerateNonce()
        {
            // 16 random bytes give a 32-character lowercase hex nonce.
            byte[] buffer = CryptoUtils.GenerateRandom(16);
            char[] hexArray = new char[buffer.Length * 2];

            int idx = 0;
            foreach (byte b in buffer)
            {
                // Each byte writes the digit for its low nibble before the digit for its high
                // nibble, so byte 0xA5 becomes "5a".
                hexArray[idx++] = ByteToHexTable[(b & 0x0f) >> 0];
                hexArray[idx++] = ByteToHexTable[(b & 0xf0) >> 4];
            }

            return new string(hexArray);
        }

        private static CwsServiceKey ParseLegacyServiceKey(IList<string> keyParams)
        {
            // Legacy format:
            // [0] = signature
            // [1] = service name
            // [2] = instance ID (optional)

            if (keyParams.Count < 2 || keyParams.Count > 3)
            {
                return null;
            }

            // The signature only has to be valid base64 here; its contents are not checked.
            string signature = keyParams[0];
            if (RSACryptoHelper.DecodeSignature(signature) == null)
            {
                return null;
            }

            // A legacy key is labelled RsaSha256V1 and has no timestamp or nonce.
            return new CwsServiceKey
            {
                SigningAlgorithm = CwsSigningAlgorithm.RsaSha256V1,
                Signature = signature,
                ServiceName = keyParams[1],
                InstanceId = keyParams.Count == 3 ? keyParams[2] : null,
            };
        }

        private static CwsServiceKey ParseServiceKey(IList<string> keyParams)
        {
            // Format:
            // [0] = signing algorithm
            // [1] = UTC timestamp
            // [2] = nonce (hash)
            // [3] = signature
            // [4] = service name
            // [5] = instance ID (optional)

            if (keyParams.Count < 5 || keyParams.Count > 6)
            {
                return null;
            }

            string signingAlgorithm = keyParams[0];
            string nonce = keyParams[2];
            string signature = keyParams[3];

            long timestamp;
            // The algorithm, a non-empty nonce, a numeric timestamp and a base64 signature must
            // all pass. Any failure returns null, so ReadKey falls back to the legacy layout.
            if (!CwsSigningAlgorithm.IsValid(signingAlgorithm) ||
                string.IsNullOrEmpty(nonce) ||
                !long.TryParse(keyParams[1], out timestamp) ||
                RSACryptoHelper.DecodeSignature(signature) == null)
            {
                return null;
            }

            return new CwsServiceKey
            {
                SigningAlgorithm = signingAlgorithm,
                Signature = signature,
                Timestamp = timestamp,
                Nonce = nonce,
                ServiceName = keyParams[4],
                InstanceId = keyParams.Count == 6 ? keyParams[5] : null,
            };
        }

        public void Dispose()
        {
            // The key is null for handlers built without one, hence the check.
            if (this._signingKey != null)
            {
                ((IDisposable)this._signingKey).Dispose();
            }
        }

        static readonly char[] ByteToHexTable = new[]
        {
            '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f'
        };
    }
}
