/*
 * Per-server record of uid, computer name, TCP address and connection count, marshalled in that
 * order.
 */
using System;

namespace Obrotro.IMA
{
    public class ImaServerDetails : ImaCustomData
    {
        public UInt64 Uid { get; set; }
        public String ComputerName { get; set; }
        public String TcpAddress { get; set; }
        public UInt32 Connections { get; set; }
    }
}
