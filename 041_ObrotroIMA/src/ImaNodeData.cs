/*
 * Name records keyed by a 64-bit uid or by a HostId, both marshalled property by property.
 */
using System;

namespace Obrotro.IMA
{
    public class ImaNode : ImaCustomData
    {
        public UInt64 Uid { get; set; }
        public String Name { get; set; }
    }

    public class ServerHostIdAndName : ImaCustomData
    {
        public HostId HostId { get; set; }
        public String Name { get; set; }
    }
}
