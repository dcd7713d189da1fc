/*
 * Holds the fields read back from a service key. Internal setters mean only this assembly fills
 * them, and legacy keys leave Timestamp and Nonce unset.
 */
namespace Obrotro.CloudServices.SignalBus.Galnozo.Auth.Internal
{
    internal sealed class CwsServiceKey
    {
        public string ServiceName { get; internal set; }

        public string InstanceId { get; internal set; }

        public string Signature { get; internal set; }

        public string SigningAlgorithm { get; internal set; }

        public long Timestamp { get; internal set; }

        public string Nonce { get; internal set; }
    }
}
