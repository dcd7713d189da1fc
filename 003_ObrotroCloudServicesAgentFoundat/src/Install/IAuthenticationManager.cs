using System.Collections.Generic;
using System.Security.Cryptography.X509Certificates;

namespace Obrotro.CloudServices.AgentFoundation.Common.Install
{
    /// <summary>
    /// Checks installers and extensions before they are run.
    /// </summary>
    public interface IAuthenticationManager
    {
        /// <summary>
        /// Verifies the installer
        /// </summary>
        /// <param name="fileName">The installer file name</param>
        /// <param name="publicKeys">The public keys used for validation</param>
        /// <returns>True if installer is correct.</returns>
        bool VerifyInstaller(string fileName, IEnumerable<string> publicKeys);

        /// <summary>
        /// Verifies the extension
        /// </summary>
        /// <param name="fileName">the extension fileName</param>
        /// <param name="certificate">signing certificate</param>
        /// <returns>true if validation is successful</returns>
        bool ValidateExtensions(string fileName, X509Certificate2 certificate);
    }
}
