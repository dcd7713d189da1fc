using System;

namespace Obrotro.IMA.Interop
{
    /// <summary>
    /// A health check (HCA) test as the farm stores it. HostId 0 marks a farm-wide test; Action is
    /// the recovery action, counted from 0. HcaTestUid names the test when it is deleted.
    /// </summary>
    public class HcaTestConfig : ImaCustomData
    {
        public UInt64 HcaTestUid { get; set; }
        public UInt32 HostId { get; set; }
        public String TestName { get; set; }
        public String Description { get; set; }
        public String TestFile { get; set; }
        public String Arguments { get; set; }
        public UInt32 Interval { get; set; }
        public UInt32 Threshold { get; set; }
        public UInt32 Timeout { get; set; }
        public UInt32 Action { get; set; }
    }

    /// <summary>
    /// One record of a dynamic store table: its name and its attribute values by attribute name.
    /// </summary>
    public class DSRecord
    {
        public DSRecord(string name, System.Collections.Generic.IDictionary<uint, string> attributes)
        {
            Name = name;
            Attributes = attributes;
        }

        public string Name { get; private set; }

        public System.Collections.Generic.IDictionary<uint, string> Attributes { get; private set; }
    }
}
