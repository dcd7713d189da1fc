/*
 * Holds one server's name, load, log-on mode byte and two load throttling values, with no logic.
 */
namespace Obrotro.IMA
{
    public class ServerLoadInfo : ImaCustomData
    {
        public string ServerName { get; set; }
        public uint ServerLoad { get; set; }
        public byte LogOnMode { get; set; }
        public uint LTLoad { get; set; }            // Load Throttling load.
        public uint LTMult { get; set; }            // Load Throttling multiplier.
    }
}
