/*
 * Session, process, module and protocol-counter records, plus hand-coded SMC request messages.
 * Most classes derive from ImaCustomData, so their property order is their wire layout.
 * ImaProcessList can only be read: it takes a count, discards one integer and reads that many
 * ImaProcess records. The two SMC request classes can only be written; each emits a session id, a
 * zero length and a message type code. The bandwidth request then appends an empty client name and
 * the bandwidth value.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Obrotro.IMA
{
    /// <summary>
    /// File name paired with a 16-bit Attributes value.
    /// </summary>
    public class ImaFileEnumInfo : ImaCustomData
    {
        public String FileName { get; set; }
        public UInt16 Attributes { get; set; }
    }

    /// <summary>
    /// Same property names, types and order as ImaSession2, so the two share one wire layout. A
    /// change to one that is not mirrored in the other makes them differ.
    /// </summary>
    public class ImaSession : ImaCustomData
    {
        public UInt32 Version { get; set; }
        public byte State { get; set; }
        public UInt32 ProductType { get; set; }
        /// <summary>
        /// HostId is a plain UInt32 here, not the HostId type used in ImaNodeData. LogOnTime is a
        /// string rather than the UInt64 used in WinstationInfo.
        /// </summary>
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
    }

    /// <summary>
    /// A narrower session record in which SessionId comes first and HostId last, an order unlike
    /// ImaSession's.
    /// </summary>
    public class ImaServerSession : ImaCustomData
    {
        public UInt32 SessionId { get; set; }
        public String SessionName { get; set; }
        public String ServerName { get; set; }
        public String UserName { get; set; }
        public Byte State { get; set; }
        public String ClientName { get; set; }
        public String LogOnTime { get; set; }
        public String LaunchedBrowserName { get; set; }
        public byte ConnectionType { get; set; }
        public UInt32 HostId { get; set; }
    }

    /// <summary>
    /// Session timing record: server name and session id followed by five UInt64 times, marshalled
    /// in that order.
    /// </summary>
    public class WinstationInfo : ImaCustomData
    {
        public String ServerName { get; set; }
        public UInt32 SessionId { get; set; }
        public UInt64 ConnectTime { get; set; }
        public UInt64 DisconnectTime { get; set; }
        public UInt64 LastInputTime { get; set; }
        public UInt64 LogOnTime { get; set; }
        public UInt64 CurrentTime { get; set; }
    }

    /// <summary>
    /// Address, buffers, resolution, encryption level, license and modem are carried as strings,
    /// unlike the numeric cache and bitmap fields. AdminToolSessionProperty holds similar fields in
    /// a different order.
    /// </summary>
    public class WinstationClientInfo : ImaCustomData
    {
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
    }

    /// <summary>
    /// Fourteen UInt32 counters followed by ProtocolType and Length as trailing UInt16 fields.
    /// </summary>
    public class ImaProtocolCounters: ImaCustomData
    {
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
        public UInt16 ProtocolType { get; set; }
        public UInt16 Length { get; set; }
    }

    public class ImaProtocolStatus : ImaCustomData
    {
        public UInt32 AsyncSignal { get; set; }
        public UInt32 AsyncSignalMask { get; set; }
        /// <summary>
        /// Output is declared before Input, so the output counter block is marshalled first.
        /// </summary>
        public ImaProtocolCounters Output { get; set; }
        public ImaProtocolCounters Input { get; set; }
    }

    public class ImaSessionInformation : ImaCustomData
    {
        /// <summary>
        /// Dummy1 and Dummy2 are marshalled like any other property. They hold their wire positions
        /// and cannot be dropped without shifting every later field.
        /// </summary>
        public UInt32 Dummy1 { get; set; }
        public byte Dummy2 { get; set; }
        public byte SessionState { get; set; }
        public String SessionName { get; set; }
        public UInt32 SessionId { get; set; }
        public UInt64 ConnectTime { get; set; }
        public UInt64 DisconnectTime { get; set; }
        public UInt64 LogOnTime { get; set; }
        public UInt64 CurrentTime { get; set; }
        public String Domain { get; set; }
        public String UserName { get; set; }
        /// <summary>
        /// Nested status, which itself holds two counter blocks, sits between UserName and
        /// LastInputTime in the layout.
        /// </summary>
        public ImaProtocolStatus Status { get; set; }
        public UInt64 LastInputTime { get; set; }
    }

    /// <summary>
    /// Flattened status: input counters, then output counters, as separate UInt32 properties rather
    /// than the nested ImaProtocolCounters of ImaProtocolStatus.
    /// </summary>
    public class ImaSessionStatus : ImaCustomData
    {
        public byte Version { get; set; }
        public UInt32 SessionId { get; set; }
        public String UserName { get; set; }
        public String SessionName { get; set; }
        public byte State { get; set; }
        public Boolean Reliable { get; set; }
        public Boolean Async { get; set; }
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
    }

    public class ImaSession2 : ImaCustomData
    {
        public UInt32 Version { get; set; }
        public byte State { get; set; }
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
    }

    /// <summary>
    /// Compared with ImaServerSession, it drops ServerName, LaunchedBrowserName and HostId and adds
    /// AppName, ProtocolType, IdleTime and VipAddress.
    /// </summary>
    public class ImaSession3 : ImaCustomData
    {
        public UInt32 SessionId { get; set; }
        public String SessionName { get; set; }
        public String UserName { get; set; }
        public Byte State { get; set; }
        public UInt32 ProtocolType { get; set; }
        public String ClientName { get; set; }
        public String LogOnTime { get; set; }
        public String AppName { get; set; }
        public byte ConnectionType { get; set; }
        public UInt64 IdleTime { get; set; }
        public String VipAddress { get; set; }
    }

    /// <summary>
    /// Ends with process ids, a Count and module records. Nothing in this class ties Count to the
    /// length of either array, so each is marshalled as given.
    /// </summary>
    public class AdminToolSessionProperty : ImaCustomData
    {
        /// <summary>
        /// Version leads the record, as in ImaModule and ImaProcessMinimum, and is marshalled like
        /// any other field; nothing here checks it.
        /// </summary>
        public byte Version { get; set; }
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
        public UInt32[] ProcessIds { get; set; }
        public int Count { get; set; }
        public ImaModule[] Modules { get; set; }
    }

    /// <summary>
    /// Module record nested in AdminToolSessionProperty.Modules.
    /// </summary>
    public class ImaModule : ImaCustomData
    {
        public byte Version { get; set; }
        public String FileName { get; set; }
        public UInt64 FileDate { get; set; }
        public UInt32 FileSize { get; set; }
        public String FileVersion { get; set; }
    }

    public class ImaProcessMinimum : ImaCustomData
    {
        /// <summary>
        /// State is carried as a string here, unlike the byte states of the session records.
        /// </summary>
        public byte Version { get; set; }
        public UInt32 SessionId{ get; set; }
        public String State { get; set; }
        public UInt32 ProcessId{ get; set; }
        public String ImageName { get; set; }
        public String UserName { get; set; }
    }

    /// <summary>
    /// Per-process record read in bulk by ImaProcessList. The three times are UInt64, and every
    /// size and counter is UInt32.
    /// </summary>
    public class ImaProcess: ImaCustomData
    {
        public UInt64 CreateTime { get; set; }
        public UInt64 UserTime { get; set; }
        public UInt64 KernelTime { get; set; }
        public String ImageName { get; set; }
        public byte BasePriority { get; set; }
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
    }

    /// <summary>
    /// Marshal throws NotSupportedException, so an instance can only be filled from a reader.
    /// </summary>
    public class ImaProcessList : ICustomMarshalledType
    {
        public ImaProcess[] Process { get; set; }
        public void Marshal(MessageWriter writer)
        {
            throw new System.NotSupportedException();
        }

        public void UnMarshal(MessageReader reader)
        {
            if (reader == null)
                throw new ArgumentNullException("reader");
            // Layout: an int record count, one more int that is read and discarded, then that many
            // ImaProcess records. A negative count is rejected before anything else is read.
            int count= reader.ReadInt();
            if (count < 0)
                throw new InvalidDataException("Process count is negative.");
            reader.ReadInt();
            // Grow with the records actually read rather than trusting the count up front.
            List<ImaProcess> processes = new List<ImaProcess>();
            // A count of 0 leaves Process as an empty array, not null.
            for (int i=0; i < count;i++)
                {
                processes.Add(reader.Read<ImaProcess>());
            }
            Process= processes.ToArray();
        }
    }
    /// <summary>
    /// UnMarshal throws NotSupportedException, so this request can only be written, never read
    /// back.
    /// </summary>
    public class SmcSessionCountersRequest : ICustomMarshalledType
    {
        public uint SessionId { get; set; }

        public void Marshal(MessageWriter writer)
        {
            // Field order is fixed: session id, a length written as 0, then message type 52.
            writer.Write(this.SessionId);
            writer.Write((uint)0); // Length
            writer.Write((uint)52); // SMC Message type
        }

        public void UnMarshal(MessageReader reader)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Thirteen uint fields read in declared order, starting with ErrorStatus.
    /// </summary>
    public class SmcSessionCountersResponse : ImaCustomData
    {
        public uint ErrorStatus { get; set; }
        public uint SessionBandwidthCapKBitsPerSecond { get; set; }
        public uint TotalBytesSentPreCompression { get; set; }
        public uint TotalBytesSentPostCompression { get; set; }
        public uint TotalBytesReceivedPreExpansion { get; set; }
        public uint TotalBytesReceivedPostExpansion { get; set; }
        public uint LastLatency { get; set; }
        public uint AverageLatency { get; set; }
        public uint LatencyDeviation { get; set; }
        public uint TickCountLastLatencyUpdate { get; set; }
        public uint OutputSpeedInBytesPerSec { get; set; }
        public uint InputSpeedInBytesPerSec { get; set; }
        public uint VCCount { get; set; }
    }

    /// <summary>
    /// Write-only like SmcSessionCountersRequest, with the same session-id and zero-length header
    /// but message type 1, followed by a payload.
    /// </summary>
    public class SmcSessionBandwidthRequest : ICustomMarshalledType
    {
        public uint SessionId { get; set; }
        public ulong Bandwidth { get; set; }

        public void Marshal(MessageWriter writer)
        {
            writer.Write(this.SessionId);
            writer.Write((uint)0); // Length
            writer.Write((uint)1); // SMC Message type
            // The client-name slot is always written empty and must come before Bandwidth, which
            // goes out as a 64-bit value.
            writer.Write(""); // client name
            writer.Write(this.Bandwidth); // Bandwidth
        }

        public void UnMarshal(MessageReader reader)
        {
            throw new NotSupportedException();
        }
    }
}
