using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Obrotro.IdentityManagement.Crypto
{
    /// <summary>
    /// Secret hashing and verification. Stored format: Base64 of a 16-byte salt followed by a
    /// 32-byte PBKDF2 key, 48 bytes in total.
    /// </summary>
    public static class CryptoHelper
    {
        /// <summary>
        /// Verification must use the same count that was used when hashing, or stored hashes will
        /// not match.
        /// </summary>
        public const int DefaultIterationCount = 60000;
        public const int MinIterationCount = 10000;
        public const string DefaultKeyDerivationAlgorithm = "PBKDF2";
        private const int HashLength = 32;
        private const int SaltLength = 16;

        /// <summary>
        /// Generate a base 64 encoded cryptographically secure random string.
        /// </summary>
        public static string GenerateCryptoString()
        {
            // 16 random bytes give 24 Base64 characters, including padding '='.
            var salt = new byte[SaltLength];

            using (var csp = new RNGCryptoServiceProvider())
            {
                // Fill the array with cryptographically secure random bytes.
                csp.GetBytes(salt);

                // Convert the salt to a Base 64 encoded string.
                return Convert.ToBase64String(salt)
                    .Replace('+', '-') // URI safe
                    .Replace('/', '_'); // URI safe
            }
        }

        /// <summary>
        /// This skips the minimum iteration check enforced by GenerateHash.
        /// </summary>
        [Obsolete("This method should not be used for security reasons. See method summary for more details.")]
        public static string GenerateHashWithIterationCountForClientSecretHashingOnly(string secret, int iterationCount)
        {
            return GenerateHashPrivate(secret, iterationCount);
        }

        /// <summary>
        /// Generate hashed secret for storage.
        /// </summary>
        /// <returns>Base64 encoded string consisting of salt + hash with at least {MinIterationCount} iterations.</returns>
        public static string GenerateHash(string secret, int iterationCount = DefaultIterationCount)
        {
            // Counts below the minimum are rejected when hashing and when verifying.
            if (iterationCount < MinIterationCount)
            {
                throw new ArgumentException("Invalid iteration count.", nameof(iterationCount));
            }

            return GenerateHashPrivate(secret, iterationCount);
        }

        /// <summary>
        /// Generate a partial SHA512 hash for a given secret string.
        /// NOTE: This hash is only the first half (32 bytes) of the full hash.
        /// </summary>
        public static string GeneratePartialHash(string secret)
        {
            // A secret that is null makes GetBytes throw.
            byte[] hash;

            var secretBytes = System.Text.Encoding.UTF8.GetBytes(secret);

            using (var sha = new SHA512CryptoServiceProvider())
            {
                hash = sha.ComputeHash(secretBytes);
            }

            // 64-byte SHA-512 digest halved gives 32 bytes, which is 44 Base64 characters.
            var halfHash = new byte[hash.Length / 2];
            Array.Copy(hash, 0, halfHash, 0, halfHash.Length);

            return Convert.ToBase64String(halfHash);
        }

        /// <summary>
        /// Check the supplied secret against a previously hashed secret.
        /// </summary>
        /// <returns> True if matching, false if not. </returns>
        public static bool Authenticate(string secretHash, string secret, int iterationCount = DefaultIterationCount)
        {
            if (iterationCount < MinIterationCount)
            {
                throw new ArgumentException("Invalid iteration count.", nameof(iterationCount));
            }

            // we only support one type of key derivation function for secret hashing
            return AuthenticatePrivate(secretHash, secret, iterationCount,
                (string secretToHash, byte[] salt, int iteration) => new Rfc2898DeriveBytes(secretToHash, salt, iteration));
        }

        /// <summary>
        /// Check the supplied secret against a collection of previously hashed secrets.
        /// </summary>
        /// <returns>True if any matching, false if not.</returns>
        public static bool Authenticate(IEnumerable<string> secretHashes, string secret, int iterationCount = DefaultIterationCount)
        {
            if (iterationCount < MinIterationCount)
            {
                throw new ArgumentException("Invalid iteration count.", nameof(iterationCount));
            }

            // Each hash is checked in parallel; Any may stop early once one matches. Costly: one
            // PBKDF2 run per hash.
            return secretHashes.AsParallel().Any(secretHash => Authenticate(secretHash, secret, iterationCount));
        }

        // Backwards compatibility with hash algorithm name
        public static bool Authenticate(string secretHash, string secret, string algorithm, int iterationCount)
        {
            // Throws for any name other than PBKDF2 (ignoring case). This overload does not
            // enforce the minimum iteration count.
            var keyDerivationFunction = GetAlgorithmFromString(algorithm);
            return AuthenticatePrivate(secretHash, secret, iterationCount, keyDerivationFunction);
        }

        public static bool Authenticate(IEnumerable<string> secretHashes, string secret, string algorithm, int iterationCount)
        {
            return secretHashes.AsParallel()
                .Any(secretHash => Authenticate(secretHash, secret, algorithm, iterationCount));
        }

        public static long GetUInt64Hash(Guid value)
        {
            // An empty Guid would always hash to 0, so it is rejected.
            if (value == Guid.Empty) throw new ArgumentException(nameof(value));
            byte[] arrayGuid = value.ToByteArray();
            var component1 = BitConverter.ToInt64(arrayGuid, 0);
            var component2 = BitConverter.ToInt64(arrayGuid, 8);
            // The two 8-byte halves are XOR-ed together. Math.Abs throws OverflowException when
            // the result is long.MinValue.
            return Math.Abs(component1 ^ component2);
        }

        /// <summary>
        /// Check the supplied secret against a previously hashed secret.
        /// </summary>
        /// <returns>True if matching, false if not.</returns>
        private static bool AuthenticatePrivate(string secretHash, string secret, int iterationCount, Func<string, byte[], int, DeriveBytes> createDeriveByteFunc)
        {
            if (string.IsNullOrEmpty(secret) || string.IsNullOrEmpty(secretHash))
            {
                return false;
            }

            // Throws FormatException for a non-Base64 hash. Length 36 is the legacy layout: 16
            // bytes of salt plus a 20-byte hash.
            var buffer = Convert.FromBase64String(secretHash);
            if (buffer.Length == 36)
            {
                return AuthenticateLegacy(secretHash, secret);
            }

            // The first 16 bytes are the salt, matching GenerateHashPrivate. A buffer shorter than
            // 48 bytes causes an index error below.
            var salt = new byte[SaltLength];
            Buffer.BlockCopy(buffer, 0, salt, 0, SaltLength);

            // Hash the secret with the salt
            using (DeriveBytes keyDerivationFunction = createDeriveByteFunc(secret, salt, iterationCount))
            {
                byte[] hash = keyDerivationFunction.GetBytes(HashLength);

                // All bytes are OR-ed together so the time taken does not depend on where a
                // mismatch occurs.
                var mismatch = 0;
                for (var i = 0; i < HashLength; i++)
                {
                    mismatch |= (buffer[i + SaltLength] ^ hash[i]);
                }

                return mismatch == 0;
            }
        }

        // Old legacy checker used before 60,000 iterations was introduced
        private static bool AuthenticateLegacy(string secretHash, string secret)
        {
            if (string.IsNullOrEmpty(secret) || string.IsNullOrEmpty(secretHash))
            {
                return false;
            }

            var combinedHash = Convert.FromBase64String(secretHash);

            // Extract salt from hash
            var salt = new byte[SaltLength];
            Array.Copy(combinedHash, 0, salt, 0, SaltLength);

            // Hash the secret with the salt
            using (var rfc2898 = new Rfc2898DeriveBytes(secret, salt, MinIterationCount))
            {
                // The legacy layout uses a fixed 10000 iterations and a 20-byte key, whatever
                // iterationCount says.
                var hash = rfc2898.GetBytes(20);

                // Compare to the rest of the stored secret
                for (var i = 0; i < 20; i++)
                {
                    // This exits at the first differing byte, unlike the main check.
                    if (combinedHash[i + SaltLength] != hash[i])
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Generate hashed secret for storage using Rfc2898DeriveBytes.
        /// </summary>
        /// <returns>Base64 encoded string consisting of salt + hash with at least {MinIterationCount} iterations.</returns>
        internal static string GenerateHashPrivate(string secret, int iterationCount)
        {
            // A fresh salt each time means hashing the same secret twice gives different strings.
            using (var csp = new RNGCryptoServiceProvider())
            {
                // Create 128 bit salt.
                var salt = new byte[SaltLength];
                csp.GetBytes(salt);

                // Derives a key from the secret and 128 bit salt with the given iteration count.
                using (var rfc2898 = new Rfc2898DeriveBytes(secret, salt, iterationCount))
                {
                    // Obtain a 256 bit hashing key.
                    var key = rfc2898.GetBytes(HashLength);

                    // Concatenate the salt and hash to form a single hashed secret.
                    var combinedSecret = new byte[SaltLength + HashLength];
                    Array.Copy(salt, 0, combinedSecret, 0, SaltLength);
                    Array.Copy(key, 0, combinedSecret, SaltLength, HashLength);

                    return Convert.ToBase64String(combinedSecret);
                }
            }
        }

        /// <summary>
        /// Only PBKDF2 is recognised; any other name throws.
        /// </summary>
        private static Func<string, byte[], int, DeriveBytes> GetAlgorithmFromString(string algorithmName)
        {
            if (String.Equals(DefaultKeyDerivationAlgorithm, algorithmName, StringComparison.OrdinalIgnoreCase))
            {
                return (string secret, byte[] salt, int iterationCount) =>
                    new Rfc2898DeriveBytes(secret, salt, iterationCount);
            }

            throw new ArgumentException($"Algorithm not supported: \"{algorithmName}\"");
        }
    }
}
