/*
 * Creates identity management clients either from settings alone or from settings plus a
 * caller-supplied HttpMessageHandler. In the second form, disposeHandle is passed on unchanged and
 * defaults to true.
 */
using System.Net.Http;
using JetBrains.Annotations;

namespace Obrotro.IdentityManagement.Client
{
    public sealed class IdentityManagementClientFactory : IIdentityManagementClientFactory
    {
        public IIdentityManagementClient CreateClient(IIdentityManagementClientSettings settings)
        {
            return new IdentityManagementClient(settings);
        }

        /// <summary>
        /// NotNull marks the handler as required for JetBrains analysis; this method performs no
        /// runtime null check.
        /// </summary>
        public IIdentityManagementClient CreateClient(IIdentityManagementClientSettings settings, [NotNull] HttpMessageHandler messageHandler, bool disposeHandle = true)
        {
            return new IdentityManagementClient(settings, messageHandler, disposeHandle);
        }
    }
}
