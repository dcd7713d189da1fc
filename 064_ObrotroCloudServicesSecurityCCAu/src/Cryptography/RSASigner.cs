/*
 * Wraps a managed RSA instance built from a key string: the native library decodes the string into
 * a structure of key components, these are copied into RSAParameters and imported, and the native
 * structure is then released, so all signing and verifying runs in managed code.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Obrotro.CloudServices.Security.CCAuth.Interop;

namespace Obrotro.CloudServices.Security.CCAuth.Cryptography
{
    /// <summary>
    /// Signs and verifies with RSA PKCS#1 v1.5 over SHA-256, with a key in the SDK's wire format, decoded by the
    /// native library; a public key can only verify.
    /// </summary>
    public sealed class RSASigner : ISigner
    {
        private readonly RSA _rsa;

        public RSASigner(string key, NativeLibrary library = NativeLibrary.Default)
        {
            // An empty key is rejected as well as null, both with ArgumentNullException.
            if (string.IsNullOrEmpty(key))
                throw new ArgumentNullException(nameof(key));

            var nativeMethods = NativeMethodsFactory.GetNativeMethods(library);
            IntPtr parametersPtr = IntPtr.Zero;
            ExceptionHelper.EnsureIsSuccessCode(nativeMethods.DecodeRsaKey(key, ref parametersPtr), "Could not decode RSA key.");
            try
            {
                _rsa = RSA.Create();
                _rsa.ImportParameters(CCAuthConvert.FromNativeRsaParameters(Marshal.PtrToStructure<NativeRsaParameters>(parametersPtr)));
            }
            finally
            {
                // Runs even when RSA.Create, the conversion or ImportParameters throws; the
                // components were copied into managed arrays before the import, so the key does
                // not depend on the freed memory.
                nativeMethods.FreeRsaParameters(parametersPtr);
            }
        }

        public byte[] Sign(byte[] data)
        {
            return _rsa.SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }

        public bool Verify(byte[] data, byte[] signature)
        {
            return _rsa.VerifyData(data, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
        }

        public void Dispose()
        {
            _rsa.Dispose();
        }
    }
}
