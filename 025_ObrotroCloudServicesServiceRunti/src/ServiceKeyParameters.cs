namespace Obrotro.CloudServices.ServiceRuntime.ApiClient
{
    /// <summary>
    /// What a CWS service key is signed with: the signing key, the calling service's name and
    /// instance, and the signing algorithm. Each part falls back to the client's own parameters
    /// when not set.
    /// </summary>
    public struct ServiceKeyParameters
    {
        public Optional<string> SigningKey { get; set; }

        public Optional<string> ServiceName { get; set; }

        public Optional<string> InstanceId { get; set; }

        public Optional<string> SigningAlgorithm { get; set; }

        public static readonly ServiceKeyParameters Empty = default(ServiceKeyParameters);
    }
}
