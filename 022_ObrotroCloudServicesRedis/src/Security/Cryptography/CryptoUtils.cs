using System.Security.Cryptography;
using System.Text;

namespace Obrotro.CloudServices.Security.Cryptography
{
    /// <summary>
    /// Hashing helpers.
    /// </summary>
    public static class CryptoUtils
    {
        /// <summary>
        /// Returns the SHA-256 hash of the UTF-8 bytes of the input as an upper-case hex string of 64 characters.
        /// </summary>
        public static string GetSha256HashString(string input)
        {
            var sBuilder = new StringBuilder();
            using (var hashAlgorithm = SHA256.Create())
            {
                foreach (var b in hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(input)))
                {
                    sBuilder.Append(b.ToString("X2"));
                }
            }

            return sBuilder.ToString();
        }
    }
}
