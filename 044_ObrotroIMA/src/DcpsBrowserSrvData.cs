/*
 * Carries a server UID, switches for TCP, IPX, NetBIOS and broadcast replies, and a result code.
 */
namespace Obrotro.IMA
{
    public class DcpsBrowserSrvData : ImaCustomData
    {
        public ulong ServerUid { get; set; }
        public bool DisableTcp { get; set; }
        public bool DisableIpx { get; set; }
        public bool DisableNetBios { get; set; }
        public bool RespondToBroadcasts { get; set; }
        public uint Result { get; set; }
    }
}
