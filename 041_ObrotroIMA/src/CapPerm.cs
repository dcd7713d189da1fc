/*
 * Marshalled record pairing a 32-bit capability id with an array of 64-bit admin UIDs.
 */
using System;

namespace Obrotro.IMA
{
    public class CapPerm : ImaCustomData
    {
        public UInt32 CapId { get; set; }
        public UInt64[] AdminUids { get; set; }
    }
}
