/*
 * Settable pair of a geo name and its messaging connect address.
 */
namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public sealed class MessagingGeoConnectResponse
    {
        public string MessagingGeoConnectUrl { get; set; }

        public string Geo { get; set; }
    }
}
