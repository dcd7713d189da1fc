namespace Obrotro.CloudServices.ServiceRuntime.Context
{
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Reflection;
    using System.Web.Http;

    /// <summary>
    /// Helper for working with the service context.
    /// </summary>
    public sealed class ContextHelper
    {
        /// <summary>
        /// Used to create a internal organization id when trying to create a service context that is a reserved organization name.
        /// </summary>
        public const string InternalOrgIdPrefix = "int";

        /// <summary>
        /// Name reserved for the Obrotro Root Customer.
        /// </summary>
        public const string RootCustomerName = "root";

        /// <summary>
        /// Org id for the root customer.
        /// </summary>
        public const string RootOrgId = "3";

        /// <summary>
        /// Assembly name for unknown service.
        /// </summary>
        public const string UnknownService = "Unknown";

        /// <summary>
        /// A prefix used in Obrotro services fully qualified assembly names.
        /// </summary>
        private const string AssemblyFqnPrefix = "Obrotro.CloudServices.";

        /// <summary>
        /// A backing field for the service assembly.
        /// </summary>
        private static string _assemblyName;

        /// <summary>
        /// A backing field for the service assembly.
        /// </summary>
        private static Assembly _assembly;

        /// <summary>
        /// Returns whether or not the customerName is root.
        /// </summary>
        /// <param name="customerName">Customername to check against.</param>
        public static bool CheckRootCustomer(string customerName)
        {
            // Null or empty names are never root; the match ignores case.
            return (!string.IsNullOrEmpty(customerName) && RootCustomerName.Equals(customerName, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Gets/Sets the service assembly.
        /// </summary>
        public static string ServiceAssemblyName
        {
            get
            {
                // An empty or whitespace name is recomputed on the next read, so setting it to
                // empty resets it.
                if (string.IsNullOrWhiteSpace(_assemblyName))
                {
                    // Falls back to "Unknown" when no assembly with an ApiController is found;
                    // GetServiceName turns that into null.
                    _assemblyName = ServiceAssembly != null ? ServiceAssembly.GetName().Name : UnknownService;
                }

                return _assemblyName;
            }

            set
            {
                _assemblyName = value;
            }
        }

        /// <summary>
        /// Gets/Sets the service assembly.
        /// </summary>
        public static Assembly ServiceAssembly
        {
            get
            {
                // A null result is not cached, so every read repeats the assembly scan until one
                // is found.
                if (_assembly == null)
                {
                    _assembly = FindServiceAssembly();
                }

                return _assembly;
            }

            set
            {
                _assembly = value;
            }
        }

        /// <summary>
        /// Gets a service name from the service assembly name.
        /// </summary>
        /// <param name="assemblyName">An assembly name to parse for the service name.</param>
        /// <returns>A service name.</returns>
        public static string GetServiceName(string assemblyName)
        {
            // Empty or "Unknown" names map to null.
            if (string.IsNullOrEmpty(assemblyName) || assemblyName.Equals(UnknownService, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }

            var assemblyNameLower = assemblyName.ToLowerInvariant();

            // The prefix is skipped unless the name contains both "onboarding" and "web"; then
            // parsing starts at index 0.
            var startIndex = assemblyName.StartsWith(AssemblyFqnPrefix, StringComparison.OrdinalIgnoreCase) && (!assemblyNameLower.Contains("onboarding") || !assemblyNameLower.Contains("web")) ?
                AssemblyFqnPrefix.Length : 0;

            // The service name is the segment up to the next dot, e.g.
            // "Obrotro.CloudServices.Billing.Api" gives "Billing".
            var substringLength = assemblyName.IndexOf('.', startIndex);
            if (substringLength != -1)
            {
                return assemblyName.Substring(startIndex, substringLength - startIndex);
            }

            // A name with no dot after the start index gives null.
            return null;
        }

        /// <summary>
        /// Gets the assembly version.
        /// </summary>
        /// <param name="type">Optionally find the version based on the Type of another assembly.</param>
        public static string GetAssemblyVersion(Type type = null)
        {
            // IIS throws it's sock in for this if the calling assembly is used.
            return type?.Assembly.GetName().Version.ToString() ?? Assembly.GetCallingAssembly().GetName().Version.ToString();
        }

        /// <summary>
        /// Gets the file version.
        /// </summary>
        /// <param name="type">Optionally find the version based on the Type of another assembly.</param>
        public static string GetAssemblyFileVersion(Type type = null)
        {
            // Location is the loaded file path; the file version comes from its version resource,
            // not the assembly version.
            return FileVersionInfo.GetVersionInfo((type?.Assembly ?? Assembly.GetCallingAssembly()).Location).FileVersion;
        }

        /// <summary>
        /// Detects the job type looking for objects that are ApiControllers.
        /// </summary>
        /// <returns>The assembly holding an ApiController, or null.</returns>
        internal static Assembly FindServiceAssembly()
        {
            // Only loaded assemblies named with the prefix and ending in ".Api" are scanned, and
            // the first ApiController type found wins.
            var type = AppDomain.CurrentDomain.GetAssemblies()
                .Where((assembly) =>
                {
                    var name = assembly.GetName().Name;
                    return name.StartsWith(AssemblyFqnPrefix, StringComparison.Ordinal) && name.EndsWith(".Api", StringComparison.Ordinal);
                })
                .SelectMany((a) => a.GetTypes())
                .FirstOrDefault((t) => typeof(ApiController).IsAssignableFrom(t));

            return type != null ? type.Assembly : null;
        }
    }
}
