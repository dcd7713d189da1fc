using System;

namespace Obrotro.CloudServices.ServiceRuntime.Routing
{
    /// <summary>
    /// Defines the interface that results from parsing a URI that follows the scheme <code>https://{customer}.{service}.{region}.{domain}</code>.
    /// </summary>
    public interface IServiceParser
    {
        /// <summary>
        /// Gets the Uri representing the source of the request (host name).
        /// </summary>
        /// <value>
        /// The Uri representing the source of the request (host name).
        /// </value>
        Uri Uri { get; }

        /// <summary>
        /// Gets the customer filter segment contained in the host name.
        /// </summary>
        /// <value>
        /// The customer filter segment contained in the host name.
        /// </value>
        string Customer { get; }

        /// <summary>
        /// Gets the service name contained in the host name.
        /// </summary>
        /// <value>
        /// The service name contained in the host name.
        /// </value>
        string Service { get; }
    }
}
