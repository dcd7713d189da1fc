/*
 * Inputs for creating a service key: the names, the URL to sign and an optional algorithm.
 */
namespace Obrotro.CloudServices.SignalBus.Galnozo.Auth.Internal
{
    internal sealed class CwsServiceKeyDescriptor
    {
        public string ServiceName { get; set; }

        public string InstanceId { get; set; }

        public string TargetUrl { get; set; }

        public string SigningAlgorithm { get; set; }
    }
}
