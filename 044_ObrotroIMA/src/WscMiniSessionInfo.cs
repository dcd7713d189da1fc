/*
 * Holds a short session summary as settable properties. Unlike RadeSessionEventObject, HostId here
 * is a HostId value rather than a uint.
 */
namespace Obrotro.IMA
{
    using System;
    using System.Runtime.CompilerServices;

    public class WscMiniSessionInfo : ImaCustomData
    {
        public uint Version { get; set; }

        public string AppName { get; set; }

        public HostId HostId { get; set; }

        public uint SessionId { get; set; }

        public string SessionGuid { get; set; }

        public string DeviceId { get; set; }

        public string ClientId { get; set; }
    }
}
