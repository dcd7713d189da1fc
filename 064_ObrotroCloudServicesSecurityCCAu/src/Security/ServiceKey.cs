namespace Obrotro.CloudServices.Security.CCAuth.Security
{
    /// <summary>
    /// Service key representing the service, that computed the signatures used for service-to-service
    /// authentication.
    /// </summary>
    public sealed class ServiceKey
    {
        /// <summary>
        /// Service key's signing algorithm.
        /// </summary>
        public SigningAlgorithm Algorithm { get; internal set; }
        
        /// <summary>
        /// Service's name.
        /// </summary>
        public string ServiceName { get; internal set; }
        
        /// <summary>
        /// Service's instance id.
        /// </summary>
        public string InstanceId { get; internal set; }
        
        /// <summary>
        /// Computed request signature using the service key.
        /// </summary>
        public string Signature { get; internal set; }
        
        /// <summary>
        /// Signing timestamp in Unix-epoch format.
        /// </summary>
        public long Timestamp { get; internal set; }
        
        /// <summary>
        /// Optional nonce.
        /// </summary>
        public string Nonce { get; internal set; }
    }
}
