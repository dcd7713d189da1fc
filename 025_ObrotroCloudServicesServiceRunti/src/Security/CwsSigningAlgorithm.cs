using System;
using System.Linq;

namespace Obrotro.CloudServices.ServiceRuntime.ApiClient.Security
{
    /// <summary>
    /// The accepted CWS service-key signing algorithm names, and the newline-joined string that
    /// the V2 algorithm signs.
    /// </summary>
    public static class CwsSigningAlgorithm
    {
        public const string RsaSha256V1 = "CC-RSA-SHA256";
        public const string RsaSha256V2 = "CC-RSA-SHA256-2";
        public const string DefaultVersion = RsaSha256V2;

        private static readonly string[] VersionHistory = { RsaSha256V1, RsaSha256V2 };

        /// <summary>
        /// Matching ignores case; null and empty are rejected.
        /// </summary>
        public static bool IsValid(string algorithm)
        {
            return !string.IsNullOrEmpty(algorithm)
                   && VersionHistory.Contains(algorithm, StringComparer.OrdinalIgnoreCase);
        }

        internal static string GetSignatureString(params string[] signatureParams)
        {
            return string.Join("\n", signatureParams.Select(x => x ?? string.Empty));
        }
    }
}
