/*
 * Exposes an FQDN, an IP address and an ISettings instance together.
 */
using System.Net;

namespace Obrotro.CloudServices.AgentFoundation.Common.Registry
{
    public interface ICommonSettingsWithCache
    {
        string Fqdn { get; }

        IPAddress Ip { get; }

        ISettings RegistrySettings { get; }
    }
}
