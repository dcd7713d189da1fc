using System;

namespace Obrotro.CloudServices.ServiceRuntime.ApiClient.Connection
{
    /// <summary>
    /// Per-host connection settings handed to <see cref="ServiceClient"/>. The callers only pass
    /// <see cref="Empty"/>.
    /// </summary>
    public struct ConnectionSettings
    {
        public static readonly ConnectionSettings Empty = default(ConnectionSettings);
    }

    public static class ConnectionSettingManager
    {
        /// <summary>
        /// HttpClient on .NET pools its connections per handler, so with the settings the callers
        /// pass (<see cref="ConnectionSettings.Empty"/>) there is nothing to apply to the host.
        /// </summary>
        public static void ConfigureConnection(Uri serviceUri, ConnectionSettings settings)
        {
        }
    }
}
