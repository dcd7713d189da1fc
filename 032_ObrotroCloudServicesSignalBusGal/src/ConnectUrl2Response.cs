/*
 * Settable data holder for one messaging address, a broker flag, per-geo addresses and a multi-geo
 * flag.
 */
namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public sealed class ConnectUrl2Response
    {
        public string MessagingConnectUrl { get; set; }
        public bool BrokerEnabled { get; set; }
        public MessagingGeoConnectUrl[] GeoConnectUrls { get; set; }
        public bool MultiGeoSupportEnabled { get; set; }
    }
}
