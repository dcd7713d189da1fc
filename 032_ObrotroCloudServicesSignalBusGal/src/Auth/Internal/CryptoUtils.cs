using System;
using System.Security.Cryptography;
using System.Text;

namespace Obrotro.CloudServices.SignalBus.Galnozo.Auth.Internal
{
    /// <summary>
    /// Various cryptographic encoding/decoding functions.
    /// </summary>
    internal static class CryptoUtils
    {
        // Obtain a random number generator
        private static readonly RNGCryptoServiceProvider Rng = new RNGCryptoServiceProvider();

        /// <summary>
        /// Generate a random block of the specified bytes.
        /// </summary>
        /// <param name="length">Length of the array to return.</param>
        /// <returns>An array with a random set of values.</returns>
        public static Byte[] GenerateRandom(int length)
        {
            // A negative length throws from the array allocation.
            byte[] result = new byte[length];
            GenerateRandom(result);
            return result;
        }

        /// <summary>
        /// Generate a random block of the specified bytes
        /// </summary>
        /// <param name="data">Array to fill with random values.</param>
        public static void GenerateRandom(Byte[] data)
        {
            Rng.GetBytes(data);
        }

        /// <summary>
        /// Generate a random string of specified length
        /// </summary>
        /// <param name="length">Length of the string to generate.</param>
        /// <returns>A random length string.</returns>
        public static string GenerateRandomString(int length)
        {
            // Each byte becomes two hex characters, so an odd length is rounded down: 7 gives 3
            // bytes and a 6-character string.
            byte[] bytes = GenerateRandom(length / 2);
            return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
        }

        /// <summary>
        /// Returns an SHA-256 hash of the given string.
        /// </summary>
        /// <param name="input">The string to hash.</param>
        /// <returns>The byte array of the SHA-256 hash of the input.</returns>
        public static Byte[] GetSha256Hash(string input)
        {
            // Input is encoded as UTF-8 before hashing; a null input throws from GetBytes.
            using (HashAlgorithm hashAlgorithm = SHA256.Create())
            {
                return hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(input));
            }
        }

        /// <summary>
        /// Returns the hex string of a SHA-256 hash of the given string.
        /// </summary>
        /// <param name="input">The string to hash.</param>
        /// <returns>The SHA-256 hash of the input as hex string.</returns>
        public static string GetSha256HashString(string input)
        {
            var sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            foreach (var b in GetSha256Hash(input))
            {
                // "X2" gives upper-case hex with two digits per byte, 64 characters for SHA-256.
                sBuilder.Append(b.ToString("X2"));
            }

            // Return the hexadecimal string.
            return sBuilder.ToString();
        }
    }
}
