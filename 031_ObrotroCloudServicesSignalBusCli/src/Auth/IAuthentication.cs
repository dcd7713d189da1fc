using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.SignalBus.Client.Auth
{
    /// <summary>
    /// Provides authentication headers to apply to outbound HTTP and WebSocket requests.
    /// </summary>
    public interface IAuthentication
    {
        /// <summary>
        /// Return an authentication header for the specific messaging namespace.
        /// </summary>
        IDictionary<string, string> CreateHeaders(Uri destination, string messagingNamespace);

        /// <summary>
        /// Get the authentication header.
        /// Note: Implementing classes may return the same instance each call.
        /// </summary>
        IDictionary<string, string> CreateHeaders(Uri destination);
    }
}
