using System;

namespace Obrotro.CloudServices.ServiceRuntime.Routing
{
    /// <summary>
    /// Defines the contract for deriving URI's to services.
    /// </summary>
    public interface IServiceRouting
    {
        /// <summary>
        /// Gets a URI for a service target to which the combined base URI can be used to issue requests.
        /// </summary>
        /// <param name="target">The <see cref="string"/> name of the target service to route requests.</param>
        /// <param name="path">An optional API relative path to include in the resulting URI.</param>
        /// <param name="customer">An optional customer filter to include in the resulting URI.</param>
        /// <returns>The URI of the target service.</returns>
        Uri GetRoute(string target, string path = null, string customer = null);

        /// <summary>
        /// Gets a URI for a service target to which the combined base URI can be used to issue requests.
        /// The service URI returned respects the supported geo selection based on request context.
        /// </summary>
        /// <param name="target">The <see cref="string"/> name of the target service to route requests.</param>
        /// <param name="path">An optional API relative path to include in the resulting URI.</param>
        /// <param name="customer">An optional customer filter to include in the resulting URI.</param>
        /// <returns>The URI of the target service.</returns>
        Uri GetMultiGeoServiceUri(string target, string path = null, string customer = null);

        /// <summary>
        /// Gets a URI for a service target to which the combined base URI can be used to issue requests.
        /// </summary>
        /// <param name="target">The <see cref="string"/> name of the target service to route requests.</param>
        /// <param name="path">An optional API relative path to include in the resulting URI.</param>
        /// <param name="customer">An optional customer filter to include in the resulting URI.</param>
        /// <returns>The URI of the target service.</returns>
        Uri GetGlobalRoute(string target, string path = null, string customer = null);
    }
}
