/*
 * Declares the session, winstation, process and counter records used with IMA. Most classes are
 * ImaCustomData property bags, and some nest others. ImaSessionInformation holds an
 * ImaProtocolStatus, which holds separate output and input ImaProtocolCounters, and
 * AdminToolSessionProperty holds ImaModule entries. The ICustomMarshalledType classes each work in
 * one direction only. ImaProcessList decodes a counted list of ImaProcess records, and the Smc
 * request classes encode fixed-layout request bodies. In each case the other direction throws
 * NotSupportedException.
 */
namespace Obrotro.IMA.Interop
{
    #region System Using Statements
    using System;
    #endregion

    #region IMA SDK Using Statements
    using Obrotro.IMA;
    #endregion 

    /// <summary>
    /// Holds a full session record. ImaSession2 declares the same properties with the same types in
    /// the same order.
    /// </summary>
    public class ImaSession : ImaCustomData // itm.cpp
    {
        #region IMA5 Structures

        public UInt32 Version { get; set; }
        public Byte State { get; set; }
        public UInt32 ProductType { get; set; }
        public UInt32 HostId { get; set; }
        public UInt32 SessionId { get; set; }
        /// <summary>
        /// LogOnTime is carried as a string here, whereas WinstationInfo and ImaSessionInformation
        /// carry it as a UInt64.
        /// </summary>
        public String LogOnTime { get; set; }
        public String SessionName { get; set; }
        public String ServerName { get; set; }
        public String AppName { get; set; }
        public String LaunchedBrowserName { get; set; }
        public String InitialBrowserName { get; set; }
        public String ClientName { get; set; }
        public String UserName { get; set; }
        public String UserDomain { get; set; }
        public UInt16 Protocols { get; set; }
        public UInt16 DataType { get; set; }
        public UInt32 ServerType { get; set; }
        public UInt32 ClientType { get; set; }
        public Byte ConnectionType { get; set; }
        public String AccessSessionGuid { get; set; }

        #endregion
    }

    /// <summary>
    /// A smaller session record whose properties are all drawn from ImaSession, declared in a
    /// different order.
    /// </summary>
    public class ImaServerSession : ImaCustomData
    {
        #region obrotro_ima.h
        public UInt32 SessionId { get; set; }
        public String SessionName { get; set; }
        public String ServerName { get; set; }
        public String UserName { get; set; }
        public Byte State { get; set; }
        public String ClientName { get; set; }
        public String LogOnTime { get; set; }
        public String LaunchedBrowserName { get; set; }
        public Byte ConnectionType { get; set; }
        public UInt32 HostId { get; set; }
        #endregion
    }

    /// <summary>
    /// Holds timing data for one session on a named server; all five times are 64-bit values,
    /// alongside the 32-bit SessionId.
    /// </summary>
    public class WinstationInfo : ImaCustomData
    {
        #region winstation.h

        public String ServerName { get; set; }
        public UInt32 SessionId { get; set; }
        public UInt64 ConnectTime { get; set; }
        public UInt64 DisconnectTime { get; set; }
        public UInt64 LastInputTime { get; set; }
        public UInt64 LogOnTime { get; set; }
        public UInt64 CurrentTime { get; set; }
        #endregion
    }

    /// <summary>
    /// Holds client-side properties of a session. Many of the same client fields also appear on
    /// AdminToolSessionProperty, declared there in a different order.
    /// </summary>
    public class WinstationClientInfo : ImaCustomData
    {
        #region winstation.h

        public String ServerName { get; set; }
        public Byte ConnectState { get; set; }
        public UInt32 SessionId { get; set; }
        public UInt32 ProtocolType { get; set; }
        public UInt32 ClientBuildNumber { get; set; }
        public UInt32 ClientProductId { get; set; }
        public UInt32 ClientHardwareId { get; set; }
        public UInt32 ClientColorDepth { get; set; }
        public UInt32 ClientCacheTiny { get; set; }
        public UInt32 ClientCacheLowMem { get; set; }
        public UInt32 ClientCacheXmsMem { get; set; }
        public UInt32 ClientCacheDiskMem { get; set; }
        public UInt32 ClientCacheVersion { get; set; }
        public UInt32 BitmapCacheTotalSize { get; set; }
        public UInt32 BitmapCacheMinBmpSize { get; set; }
        public UInt32 BitmapCacheSigLevel { get; set; }
        public String ClientDirectory { get; set; }
        public String ClientAddress { get; set; }
        public String ClientBuffers { get; set; }
        public String ClientResolution { get; set; }
        public String EncryptionLevel { get; set; }
        public String ClientLicense { get; set; }
        public String ServerBuffers { get; set; }
        public String ClientModem { get; set; }
        public String ClientName { get; set; }
        public String VipAddress { get; set; }

        #endregion
    }

    /// <summary>
    /// Holds one direction's set of protocol counters; ImaProtocolStatus uses one instance for
    /// output and one for input.
    /// </summary>
    public class ImaProtocolCounters : ImaCustomData
    {
        #region winstation.h
        public UInt32 WDBytes { get; set; }
        public UInt32 WDFrames { get; set; }
        public UInt32 WaitForOutBuf { get; set; }
        public UInt32 Frames { get; set; }
        public UInt32 Bytes { get; set; }
        public UInt32 CompressedBytes { get; set; }
        public UInt32 CompressFlushes { get; set; }
        public UInt32 Errors { get; set; }
        public UInt32 Timeouts { get; set; }
        public UInt32 AsyncFramingError { get; set; }
        public UInt32 AsyncOverrunError { get; set; }
        public UInt32 AsyncOverflowError { get; set; }
        public UInt32 AsyncParityError { get; set; }
        public UInt32 TDErrors { get; set; }
        /// <summary>
        /// ProtocolType and Length are 16-bit, unlike the 32-bit counters above them.
        /// </summary>
        public UInt16 ProtocolType { get; set; }
        public UInt16 Length { get; set; }
        #endregion
    }

    /// <summary>
    /// Groups the async signal values with separate output and input counter sets, each an
    /// ImaProtocolCounters.
    /// </summary>
    public class ImaProtocolStatus : ImaCustomData
    {
        #region winstation.h
        public UInt32 AsyncSignal { get; set; }
        public UInt32 AsyncSignalMask { get; set; }
        public ImaProtocolCounters Output { get; set; }
        public ImaProtocolCounters Input { get; set; }
        #endregion
    }

    /// <summary>
    /// Combines session identity, timing, domain and user with the nested protocol status, so the
    /// input and output counters sit two levels down under Status.
    /// </summary>
    public class ImaSessionInformation : ImaCustomData
    {
        #region winstation.h
        public UInt32 Dummy1 { get; set; }
        public Byte Dummy2 { get; set; }
        public Byte SessionState { get; set; }
        public String SessionName { get; set; }
        public UInt32 SessionId { get; set; }
        public UInt64 ConnectTime { get; set; }
        public UInt64 DisconnectTime { get; set; }
        public UInt64 LogOnTime { get; set; }
        public UInt64 CurrentTime { get; set; }
        public String Domain { get; set; }
        public String UserName { get; set; }
        public ImaProtocolStatus Status { get; set; }
        public UInt64 LastInputTime { get; set; }        
        #endregion
    }

    /// <summary>
    /// A flattened status view of a session. Instead of nested ImaProtocolCounters, it lists a
    /// subset of the counters as separate Input and Output properties: frames, bytes, compressed
    /// bytes, errors, timeouts and the four async errors.
    /// </summary>
    public class ImaSessionStatus : ImaCustomData

    {
        #region cmdlines_structs.h
        public Byte Version { get; set; }
        public UInt32 SessionId { get; set; }
        public String UserName { get; set; }
        public String SessionName { get; set; }
        public Byte State { get; set; }
        public bool Reliable { get; set; }
        public bool Async { get; set; }
        public String LanAdapter { get; set; }
        public String AsyncDeviceName { get; set; }
        public UInt32 AsyncBaudRate { get; set; }
        public UInt32 AsyncSignal { get; set; }
        public UInt32 AsyncSignalMask { get; set; }
        public UInt32 InputFrames { get; set; }
        public UInt32 InputBytes { get; set; }
        public UInt32 InputCompressedBytes { get; set; }
        public UInt32 InputErrors { get; set; }
        public UInt32 InputTimeouts { get; set; }
        public UInt32 InputAsyncFramingError { get; set; }
        public UInt32 InputAsyncOverrunError { get; set; }
        public UInt32 InputAsyncOverflowError { get; set; }
        public UInt32 InputAsyncParityError { get; set; }
        public UInt32 OutputFrames { get; set; }
        public UInt32 OutputBytes { get; set; }
        public UInt32 OutputCompressedBytes { get; set; }
        public UInt32 OutputErrors { get; set; }
        public UInt32 OutputTimeouts { get; set; }
        public UInt32 OutputAsyncFramingError { get; set; }
        public UInt32 OutputAsyncOverrunError { get; set; }
        public UInt32 OutputAsyncOverflowError { get; set; }
        public UInt32 OutputAsyncParityError { get; set; }
        #endregion
    }

    /// <summary>
    /// Has the same properties as ImaSession, with identical types and order.
    /// </summary>
    public class ImaSession2 : ImaCustomData

    {
        #region cmdlines_structs.h
        public UInt32 Version { get; set; }
        public Byte State { get; set; }
        public UInt32 ProductType { get; set; }
        public UInt32 HostId { get; set; }
        public UInt32 SessionId { get; set; }
        public String LogOnTime { get; set; }
        public String SessionName { get; set; }
        public String ServerName { get; set; }
        public String AppName { get; set; }
        public String LaunchedBrowserName { get; set; }
        public String InitialBrowserName { get; set; }
        public String ClientName { get; set; }
        public String UserName { get; set; }
        public String UserDomain { get; set; }
        public UInt16 Protocols { get; set; }
        public UInt16 DataType { get; set; }
        public UInt32 ServerType { get; set; }
        public UInt32 ClientType { get; set; }
        public Byte ConnectionType { get; set; }
        public String AccessSessionGuid { get; set; }
        #endregion
    }

    /// <summary>
    /// A compact session record: a subset of ImaSession's fields plus ProtocolType, IdleTime and
    /// VipAddress, none of which ImaSession declares.
    /// </summary>
    public class ImaSession3 : ImaCustomData

    {
        #region cmdlines_structs.h
        public UInt32 SessionId { get; set; }
        public String SessionName { get; set; }
        public String UserName { get; set; }
        public Byte State { get; set; }
        public UInt32 ProtocolType { get; set; }
        public String ClientName { get; set; }
        public String LogOnTime { get; set; }
        public String AppName { get; set; }
        public Byte ConnectionType { get; set; }
        public UInt64 IdleTime { get; set; }
        public String VipAddress { get; set; }
        #endregion
    }

    /// <summary>
    /// Combines client details for a session with a list of process ids and a list of loaded
    /// modules.
    /// </summary>
    public class AdminToolSessionProperty : ImaCustomData

    {
        #region cmdlines_structs.h
        public Byte Version { get; set; }
        public UInt32 SessionId { get; set; }
        public String ServerName { get; set; }
        public UInt32 ClientBuildNumber { get; set; }
        public String ClientDirectory { get; set; }
        public UInt32 ClientProductId { get; set; }
        public UInt32 ClientHardwareId { get; set; }
        public String ClientAddress { get; set; }
        public String ServerBuffers { get; set; }
        public String ClientBuffers { get; set; }
        public UInt32 ClientColorDepth { get; set; }
        public String ClientResolution { get; set; }
        public String ClientModem { get; set; }
        public String EncryptionLevel { get; set; }
        public String ClientLicense { get; set; }
        public UInt32 ClientCacheTiny { get; set; }
        public UInt32 ClientCacheLowMem { get; set; }
        public UInt32 ClientCacheXmsMem { get; set; }
        public UInt32 ClientCacheDiskMem { get; set; }
        public UInt32 BitmapCacheTotalSize { get; set; }
        public UInt32 BitmapCacheMinBmpSize { get; set; }
        public UInt32 BitmapCacheSigLevel { get; set; }
        public UInt32[] ProcessIds { get; set; } // array of UInt32 of size Count
        /// <summary>
        /// Count is a separate property from ProcessIds, so whoever fills this record must set it
        /// to match the array length.
        /// </summary>
        public Int32 Count { get; set; }
        public ImaModule[] Modules { get; set; }
        #endregion
    }

    /// <summary>
    /// Describes one module file: its name, a 64-bit date, a 32-bit size and a version string.
    /// </summary>
    public class ImaModule : ImaCustomData
    {
        #region cmdlines_structs.h
        public Byte Version { get; set; }
        public String FileName { get; set; }
        public UInt64 FileDate { get; set; }
        public UInt32 FileSize { get; set; }
        public String FileVersion { get; set; }

        #endregion
    }

    /// <summary>
    /// A minimal process record; State is a string here, while ImaProcess has no state field at
    /// all.
    /// </summary>
    public class ImaProcessMinimum : ImaCustomData
    {
        #region cmdlines_structs.h
        public Byte Version { get; set; }
        public UInt32 SessionId { get; set; }
        public String State { get; set; }
        public UInt32 ProcessId { get; set; }
        public String ImageName { get; set; }
        public String UserName { get; set; }

        #endregion
    }

    /// <summary>
    /// Holds per-process statistics: the times are 64-bit, and the memory and page figures are
    /// 32-bit.
    /// </summary>
    public class ImaProcess : ImaCustomData
    {
        #region winstation.h

        public UInt64 CreateTime { get; set; }
        public UInt64 UserTime { get; set; }
        public UInt64 KernelTime { get; set; }
        public String ImageName { get; set; }
        public Byte BasePriority { get; set; }
        public UInt32 UniqueProcessId { get; set; }
        public UInt32 SessionId { get; set; }
        public UInt32 PeakVirtualSize { get; set; }
        public UInt32 VirtualSize { get; set; }
        public UInt32 PageFaultCount { get; set; }
        public UInt32 PeakWorkingSetSize { get; set; }
        public UInt32 WorkingSetSize { get; set; }
        public UInt32 QuotaPeakPagedPoolUsage { get; set; }
        public UInt32 QuotaPagedPoolUsage { get; set; }
        public UInt32 QuotaPeakNonPagedPoolUsage { get; set; }
        public UInt32 PagefileUsage { get; set; }
        public UInt32 PrivatePageCount { get; set; }

        #endregion
    }

    /// <summary>
    /// A list of processes that can only be decoded, not encoded.
    /// </summary>
    public class ImaProcessList : ICustomMarshalledType
    {
        #region winstation.h
        public ImaProcess[] Process { get; set; }

        #endregion
        public void Marshal(MessageWriter writer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads the entry count, then a per-structure size field that is consumed to keep the
        /// reader aligned, then count ImaProcess records in sequence. For a count of 2, the stream
        /// holds 2, the size and two records. A count of 0 gives an empty array, and a negative
        /// count makes the allocation throw.
        /// </summary>
        public void UnMarshal(MessageReader reader)
        {
            int len = reader.ReadInt(); // number of entries
            this.Process = new ImaProcess[len];
            int size = reader.ReadInt(); // size of each structure
            for (int count = 0; count < len; count++)
            {
                Process[count] = reader.Read<ImaProcess>();
            }
        }
    }

    /// <summary>
    /// A request for one session's counters; it can only be encoded.
    /// </summary>
    public class SmcSessionCountersRequest : ICustomMarshalledType
    {
        public UInt32 SessionId { get; set; }

        /// <summary>
        /// Emits three UInt32 values: the session id, a zero flags word and the fixed value 52.
        /// Only SessionId varies between requests.
        /// </summary>
        public void Marshal(MessageWriter writer)
        {
            writer.Write(this.SessionId);   // WinstationNumber
            writer.Write((UInt32)0);        // Flags
            writer.Write((UInt32)52);       // SessionCountersRequested
        }

        public void UnMarshal(MessageReader reader)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Holds the counter reply for one session. The byte totals are 32-bit here, while
    /// SmcServerCountersResponse holds them as 64-bit.
    /// </summary>
    public class SmcSessionCountersResponse : ImaCustomData
    {
        public UInt32 ErrorStatus { get; set; }
        public UInt32 SessionBandwidthCapKBitsPerSecond { get; set; }
        public UInt32 TotalBytesSentPreCompression { get; set; }
        public UInt32 TotalBytesSentPostCompression { get; set; }
        public UInt32 TotalBytesReceivedPreExpansion { get; set; }
        public UInt32 TotalBytesReceivedPostExpansion { get; set; }
        public UInt32 LastLatency { get; set; }
        public UInt32 AverageLatency { get; set; }
        public UInt32 LatencyDeviation { get; set; }
        public UInt32 TickCountLastLatencyUpdate { get; set; }
        public UInt32 OutputSpeedInBytesPerSec { get; set; }
        public UInt32 InputSpeedInBytesPerSec { get; set; }
        public UInt32 VCCount { get; set; }
    }

    /// <summary>
    /// A request that sets a session bandwidth; it can only be encoded.
    /// </summary>
    public class SmcSessionBandwidthRequest : ICustomMarshalledType
    {
        public UInt32 SessionId { get; set; }
        public UInt64 Bandwidth { get; set; }

        /// <summary>
        /// Uses the same three leading UInt32 fields as SmcSessionCountersRequest but with 1 in the
        /// third slot, followed by an empty string and the 64-bit Bandwidth. For SessionId 4 and
        /// Bandwidth 256, the writes are 4, 0, 1, "" and 256.
        /// </summary>
        public void Marshal(MessageWriter writer)
        {
            writer.Write(this.SessionId);   // WinstationNumber
            writer.Write((UInt32)0);        // Flags
            writer.Write((UInt32)1);        // SessionCountersRequested = Bandwidth
            writer.Write("");               // Empty String
            writer.Write(this.Bandwidth);   // Bandwidth
        }

        public void UnMarshal(MessageReader reader)
        {
            throw new NotSupportedException();
        }
    }


    /// <summary>
    /// A server-wide counter request; it has no properties of its own.
    /// </summary>
    public class SmcServerCountersRequest : ICustomMarshalledType
    {
        /// <summary>
        /// Writes only a zero flags word and the fixed value 48, with no session id, unlike the
        /// session requests.
        /// </summary>
        public void Marshal(MessageWriter writer)
        {
            writer.Write((UInt32)0);        // Flags
            writer.Write((UInt32)48);       // ServerCountersRequested
        }

        public void UnMarshal(MessageReader reader)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Holds the server-wide counter reply, with 64-bit byte totals.
    /// </summary>
    public class SmcServerCountersResponse : ImaCustomData
    {
        public UInt32 ErrorStatus { get; set; }
        public UInt64 TotalBytesSentPreCompression { get; set; }
        public UInt64 TotalBytesSentPostCompression { get; set; }
        public UInt64 TotalBytesReceivedPreExpansion { get; set; }
        public UInt64 TotalBytesReceivedPostExpansion { get; set; }
        public UInt32 VCCount { get; set; }
    }
}
