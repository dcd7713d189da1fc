namespace Obrotro.CloudServices.ServiceRuntime.Routing
{
    /// <summary>
    /// Defines names of the various Obrotro services.
    /// The names should closely match the names of the service repos in github.
    /// The hyphens have been removed and names are capitalized.
    /// </summary>
    public static class ClientServiceNames
    {
        /// <summary>
        /// The edge service name. It follows the rule above: hyphens removed and words capitalized.
        /// </summary>
        public const string EdgeService = "EdgeService";
    }
}
