using System;
using System.Security.Cryptography;
using System.Text;

namespace Obrotro.CloudServices.SetupTools.Security.Cryptography
{
    /// <summary>
    /// Encrypts text for this machine with the Windows data protection API (machine scope), so that only code
    /// running on this machine can decrypt it. The encrypted form is base64.
    /// </summary>
    public static class DataProtector
    {
        public static DataProtectorResult Encrypt(string data)
        {
            var protectedBytes = ProtectedData.Protect(Encoding.UTF8.GetBytes(data), null, DataProtectionScope.LocalMachine);
            return new DataProtectorResult { Data = Convert.ToBase64String(protectedBytes) };
        }

        /// <summary>
        /// Throws when the text was not encrypted on this machine or was altered.
        /// </summary>
        public static DataProtectorResult Decrypt(string encryptedData)
        {
            var bytes = ProtectedData.Unprotect(Convert.FromBase64String(encryptedData), null, DataProtectionScope.LocalMachine);
            return new DataProtectorResult { Data = Encoding.UTF8.GetString(bytes) };
        }
    }

    public sealed class DataProtectorResult
    {
        public string Data { get; set; }
    }
}
