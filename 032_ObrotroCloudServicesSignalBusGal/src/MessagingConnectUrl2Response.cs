/*
 * Settable data holder for one messaging address, a broker flag, per-region geo entries and a
 * multi-geo flag.
 */
namespace Obrotro.CloudServices.SignalBus.Galnozo
{
    public sealed class MessagingConnectUrl2Response
    {
        public string MessagingConnectUrl { get; set; }
        public bool BrokerEnabled { get; set; }
        public MessagingGeoConnectResponse[] Regions { get; set; }
        public bool MultiGeoSupportEnabled { get; set; }
    }
}
