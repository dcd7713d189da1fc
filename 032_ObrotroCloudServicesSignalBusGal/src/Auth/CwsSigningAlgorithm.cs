/*
 * Defines the accepted signing algorithm identifiers, checks a given identifier against them, and
 * joins signature inputs into the single string that gets signed. IsValid compares
 * case-insensitively against VersionHistory, so a lower-cased identifier also passes. Callers that
 * switch on the exact constants must allow for that.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Obrotro.CloudServices.SignalBus.Galnozo.Auth
{
    public static class CwsSigningAlgorithm
    {
        // MUST be in ascending order
        private static readonly string[] VersionHistory =
        {
            RsaSha256V1,
            RsaSha256V2
        };

        public const string RsaSha256V1 = "CC-RSA-SHA256";
        public const string RsaSha256V2 = "CC-RSA-SHA256-2";
        public const string DefaultVersion = RsaSha256V2;

        public static bool IsValid(string algorithm)
        {
            return !string.IsNullOrEmpty(algorithm)
                   && VersionHistory.Contains(algorithm, StringComparer.OrdinalIgnoreCase);
        }

        internal static string GetSignatureString(params string[] signatureParams)
        {
            return GetSignatureString((IList<string>)signatureParams);
        }

        internal static string GetSignatureString(IList<string> signatureParams)
        {
            if (signatureParams == null)
            {
                throw new ArgumentNullException(nameof(signatureParams));
            }

            if (signatureParams.Count == 0)
            {
                throw new ArgumentException(nameof(signatureParams));
            }

            // A single parameter is returned as is, with null turned into an empty string and no
            // separator added.
            if (signatureParams.Count == 1)
            {
                return string.IsNullOrEmpty(signatureParams[0]) ? string.Empty : signatureParams[0];
            }

            // Null entries become empty strings and entries are joined by newlines. For example
            // ("u", "12", "n") yields "u\n12\nn", and ("u", null) yields "u\n".
            return string.Join("\n", signatureParams.Select(x => x ?? string.Empty).ToArray());
        }
    }
}
