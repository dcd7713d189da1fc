using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using Obrotro.CloudServices.ServiceRuntime.Context;
using Obrotro.CloudServices.ServiceRuntime.Properties;


namespace Obrotro.CloudServices.ServiceRuntime.Routing
{
    /// <summary>
    /// Provide an implementation of <see cref="IServiceParser"/>
    /// </summary>
    public sealed class ServiceParser : IServiceParser
    {
        private const string Localhost = "localhost";

        /// <summary>
        /// This ctors will parse the Uri and attempt to extract the customer and service information from it.
        /// </summary>
        /// <param name="uri">A valid http or https path.</param>
        public ServiceParser(Uri uri)
        {
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));

            var builder = new UriBuilder(uri);
            var hostParts = builder.Host.Split('.');

            // Allow for the serveral name formats:
            // 1 - full uri:    https://customer.host.example/customer/...
            // 2 - localhost:   http://localhost/customer/...
            if (!IsLocalhost(hostParts))
                if (hostParts.Length < 3)
                    if (!Debugger.IsAttached)
                        throw new ArgumentException("The service URI host format is invalid.", nameof(uri));

            // Split always returns at least one element, so a root path yields an empty Customer
            // rather than throwing.
            var pathParts = builder.Path.Trim('/').Split('/');
            if (pathParts.Length == 0)
                throw new ArgumentException("The service URI path format is invalid.", nameof(uri));

            // Capture customer and service information.
            Customer = pathParts[0];
            // The service name comes from the running assembly, not from the URI.
            Service = ContextHelper.GetServiceName(ContextHelper.ServiceAssemblyName);
        }

        private static bool IsLocalhost(IEnumerable<string> hostParts)
        {
            return hostParts.Select(h => h.ToLowerInvariant()).Contains(Localhost);
        }

        /// <summary>
        /// The Consumer of the UriParser.
        /// </summary>
        public Uri Uri { get; }

        /// <summary>
        /// The Customer extracted from the Path.
        /// </summary>
        public string Customer { get; }

        /// <summary>
        /// The Service extracted from the Path.
        /// </summary>
        public string Service { get; }
    }
}
