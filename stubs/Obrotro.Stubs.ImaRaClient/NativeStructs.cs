// Stand-in for the native IMA remote access client: the records its entry points fill in, laid
// out as that client's header declares them (fixed UTF-16 name fields of 256 characters). They
// sit here, beside the entry points that fill them, because the client assembly calls those
// entry points; see UnsafeNativeMethods64.cs for the design.
using System;
using System.Runtime.InteropServices;

namespace Obrotro.IMA.RemoteAccessClient
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct HostRecordStruct
    {
        public uint SizeOfHostRecord;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string HostName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string ZoneName;
        public ushort Port;
        public ushort AdminPort;
        public uint HostId;
        public byte MasterRanking;
        public byte MasterVersion;

        public HostRecord ConvertToHostRecord()
        {
            HostRecord record = new HostRecord();
            record.HostName = HostName;
            record.ZoneName = ZoneName;
            record.Port = Port;
            record.AdminPort = AdminPort;
            record.HostId = new HostId(HostId);
            record.MasterRanking = MasterRanking;
            record.MasterVersion = MasterVersion;
            return record;
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct HostIdAndNameStruct
    {
        public uint HostId;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string HostName;

        public HostIdAndName ConvertToHostIdAndName()
        {
            HostIdAndName record = new HostIdAndName();
            record.HostId = new HostId(HostId);
            record.HostName = HostName;
            return record;
        }
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct ZoneRecordStruct
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)]
        public string ZoneName;
    }

    /// <summary>
    /// One subscription of a generic event queue: the event, the subsystem that posts it and the
    /// scope (IMAScope) it is wanted in.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SubscribeArrayEntry
    {
        public ushort EventId;
        public ushort SubsysId;
        public uint Scope;
    }
}
