using System;

namespace Obrotro.CloudServices.Security.CCAuth.Cryptography
{
    /// <summary>
    /// Signs the data that the SDK asks the host to sign (service keys) when no signing key is configured on the
    /// handle.
    /// </summary>
    public interface ISigner : IDisposable
    {
        byte[] Sign(byte[] data);
    }
}
