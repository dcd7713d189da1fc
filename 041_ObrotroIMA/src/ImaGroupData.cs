/*
 * Group record, marshalled in property order, that lists child UIDs alongside type, subsystem id,
 * version, uid, name and description.
 */
using System;

namespace Obrotro.IMA
{
    public class ImaGroupData : ImaCustomData
    {
        public UInt16 GroupType { get; set; }
        public UInt16 SubsysId { get; set; }
        public UInt64[] Children { get; set; }
        public UInt16 Version { get; set; }
        public UInt64 Uid { get; set; }
        public String Name { get; set; }
        public String Description { get; set; }
    }
        
}
