namespace Obrotro.CloudServices.ServiceRuntime.Routing
{
    /// <summary>
    /// Defines the index of DNS Host name fragments for runtime environment references.
    /// </summary>
    public static class FqdnIndex
    {
        /// <summary>
        /// The customer element.
        /// </summary>
        public const int Customer = 0;
        /// <summary>
        /// The service element.
        /// </summary>
        public const int Service = 1;
        /// <summary>
        /// The region element.
        /// </summary>
        public const int Region = 2;
        /// <summary>
        /// The deployment element.
        /// </summary>
        public const int Deployment = 3;
        /// <summary>
        /// The domain element.
        /// </summary>
        public const int Domain = 4;
    }
}
