using System.Net.Http;

namespace Obrotro.IdentityManagement.Client
{
    /// <summary>
    /// Builds identity management clients from settings; the overload taking a message handler lets
    /// callers supply their own HTTP pipeline, and disposeHandle defaults to true.
    /// </summary>
    public interface IIdentityManagementClientFactory
    {
        /// <summary>
        /// build a client based on the provided settings.
        /// </summary>
        /// <returns>ID management client object.</returns>
        IIdentityManagementClient CreateClient(IIdentityManagementClientSettings settings);

        /// <summary>
        /// build a client based on the provided settings.
        /// </summary>
        /// <returns>ID management client object.</returns>
        IIdentityManagementClient CreateClient(IIdentityManagementClientSettings settings, HttpMessageHandler messageHandler, bool disposeHandle = true);
    }
}
