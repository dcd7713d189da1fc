// Stand-in for the Windows data protection API (System.Security.Cryptography.ProtectedData, DPAPI). The data is
// sealed with AES-GCM under a key kept in the stand-in state folder ("dpapi/machine.key" for the machine scope,
// "dpapi/user-<name>.key" for the current user), created on first use and readable by its owner alone. The
// optional entropy is bound to the data as associated data, as DPAPI requires the same entropy to unprotect.
using System.IO;
using Obrotro.Stubs.Windows;

namespace System.Security.Cryptography
{
    public enum DataProtectionScope
    {
        CurrentUser = 0,
        LocalMachine = 1
    }

    public static class ProtectedData
    {
        private const byte FormatVersion = 1;
        private const int NonceSize = 12;
        private const int TagSize = 16;
        private static readonly object KeyLock = new object();

        public static byte[] Protect(byte[] userData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            if (userData == null)
                throw new ArgumentNullException(nameof(userData));

            var nonce = RandomNumberGenerator.GetBytes(NonceSize);
            var tag = new byte[TagSize];
            var cipherText = new byte[userData.Length];
            using (var aes = new AesGcm(Key(scope), TagSize))
                aes.Encrypt(nonce, userData, cipherText, tag, optionalEntropy);

            var blob = new byte[1 + NonceSize + TagSize + cipherText.Length];
            blob[0] = FormatVersion;
            nonce.CopyTo(blob, 1);
            tag.CopyTo(blob, 1 + NonceSize);
            cipherText.CopyTo(blob, 1 + NonceSize + TagSize);
            return blob;
        }

        public static byte[] Unprotect(byte[] encryptedData, byte[] optionalEntropy, DataProtectionScope scope)
        {
            if (encryptedData == null)
                throw new ArgumentNullException(nameof(encryptedData));
            if (encryptedData.Length < 1 + NonceSize + TagSize || encryptedData[0] != FormatVersion)
                throw new CryptographicException("The data is invalid.");

            var plainText = new byte[encryptedData.Length - 1 - NonceSize - TagSize];
            using (var aes = new AesGcm(Key(scope), TagSize))
                aes.Decrypt(
                    encryptedData.AsSpan(1, NonceSize),
                    encryptedData.AsSpan(1 + NonceSize + TagSize),
                    encryptedData.AsSpan(1 + NonceSize, TagSize),
                    plainText,
                    optionalEntropy);
            return plainText;
        }

        private static byte[] Key(DataProtectionScope scope)
        {
            var name = scope == DataProtectionScope.LocalMachine ? "machine.key" : "user-" + StubState.SafeFileName(Environment.UserName) + ".key";
            var path = Path.Combine(StubState.Folder("dpapi"), name);
            lock (KeyLock)
            {
                if (!File.Exists(path))
                {
                    // Written aside and moved in place, so another process never reads a partly written key.
                    var pending = path + "." + Guid.NewGuid().ToString("N");
                    File.WriteAllBytes(pending, RandomNumberGenerator.GetBytes(32));
                    if (!OperatingSystem.IsWindows())
                        File.SetUnixFileMode(pending, UnixFileMode.UserRead | UnixFileMode.UserWrite);
                    try
                    {
                        File.Move(pending, path);
                    }
                    catch (IOException) when (File.Exists(path))
                    {
                        // Another process created the key first.
                        File.Delete(pending);
                    }
                }

                return File.ReadAllBytes(path);
            }
        }
    }
}
