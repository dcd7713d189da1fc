/*
 * Describes one session with many settable fields and gives it identity: two sessions are equal
 * when both SessionGuid and SessionId match, and a BasicSessionInfo with the same pair also counts
 * as equal. Equals(object) routes to one of the two typed Equals overloads, GetHashCode mixes the
 * same two fields, and CompareTo orders by SessionGuid alone. The four backed array properties
 * start empty rather than null.
 */
using System;

namespace Obrotro.IMA
{
    /// <summary>
    /// This class represents the detailed information about a session.
    /// </summary>
    public class DetailedSessionInfo : ImaCustomData, IComparable<DetailedSessionInfo>, IEquatable<DetailedSessionInfo>, IEquatable<BasicSessionInfo>
    {
        /// <summary>
        /// Overriding object equals method
        /// </summary>
        /// <param name="obj">Type DetailedSessionInfo or BasicSessionInfo</param>
        /// <returns>true if equal, else false; false for null or any other type</returns>
        public override bool Equals(object obj)
        {
            // obj can only be of type DetailedSessionInfo or BasicSessionInfo, or a subclass
            if (obj is DetailedSessionInfo)
            {
                // The is test has already excluded null, so the typed overload always receives a
                // non-null argument.
                return Equals(obj as DetailedSessionInfo);
            }
            else if (obj is BasicSessionInfo)
            {
                // Only reached when obj is not a DetailedSessionInfo, so the BasicSessionInfo
                // overload is chosen.
                return Equals(obj as BasicSessionInfo);
            }
            // null, or type other than DetailedSessionInfo or BasicSessionInfo
            return false;
        }

        /// <summary>
        /// Overriding GetHashCode method
        /// </summary>
        /// <returns>hashCode</returns>
        public override int GetHashCode()
        {
            // Combines the two fields Equals compares, so equal sessions get equal hash codes.
            // SessionGuid must be non-null here, since calling GetHashCode on a null string throws
            // NullReferenceException.
            return this.SessionGuid.GetHashCode() ^ this.SessionId.GetHashCode();
        }

        public int CompareTo(DetailedSessionInfo other)
        {
            // Orders by SessionGuid only, using the culture-sensitive string.CompareTo; two
            // sessions with the same guid but different SessionId compare as 0 while Equals
            // returns false. A null other, or a null SessionGuid on this object, throws
            // NullReferenceException.
            return this.SessionGuid.CompareTo(other.SessionGuid);
        }

        /// <summary>
        /// IEquatable method to implement for type DetailedSessionInfo
        /// </summary>
        /// <param name="other">Type DetailedSessionInfo</param>
        /// <returns>true if equal, else false</returns>
        public bool Equals(DetailedSessionInfo other)
        {
            // String inequality is ordinal and case-sensitive, so guids differing only in letter
            // case are not equal; two null guids count as equal.
            if (this.SessionGuid != other.SessionGuid)
            {
                return false;
            }
            // Checked only after the guids match; both must agree for a true result.
            if (this.SessionId != other.SessionId)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// IEquatable method to implement for type BasicSessionInfo
        /// </summary>
        /// <param name="other">Type BasicSessionInfo</param>
        /// <returns>true if equal, else false</returns>
        public bool Equals(BasicSessionInfo other)
        {
            // Same rule as the DetailedSessionInfo overload, so a detailed and a basic record of
            // the same session compare equal from this side.
            if (this.SessionGuid != other.SessionGuid)
            {
                return false;
            }
            if (this.SessionId != other.SessionId)
            {
                return false;
            }
            return true;
        }

        public uint ProductType { get; set; }
        public string SessionGuid { get; set; }
        public string SessionName { get; set; }
        public HostId HostId { get; set; }
        public long ConnectTime { get; set; }
        public long DisconnectTime { get; set; }
        public long LogonTime { get; set; }
        public long IdleTime { get; set; }
        public long WtsLastInputTime { get; set; }
        public long WtsCurrentTime { get; set; }
        public bool IsPublishedApp { get; set; }
        public uint DataType { get; set; }
        public bool PassthroughMode { get; set; }
        public string VipAddress { get; set; }
        public uint ClientCacheVersion { get; set; }
        public uint BitmapCacheSigLevel { get; set; }
        public uint BitmapCacheMinBMPSize { get; set; }
        public uint BitmapCacheTotalSize { get; set; }
        public uint ClientCacheDiskMem { get; set; }
        public uint ClientCacheXMSMem { get; set; }
        public uint ClientCacheLowMem { get; set; }
        public uint ClientCacheTiny { get; set; }
        public string ClientResolution { get; set; }
        public string ClientBuffers { get; set; }
        public string ServerBuffers { get; set; }
        public string AudioDriverName { get; set; }
        public uint WDIcaBufferLength { get; set; }
        public uint OutBufCountClient { get; set; }
        public uint OutBufCountHost { get; set; }
        public uint OutBufLength { get; set; }
        public string ClientAddress { get; set; }
        public uint ClientAddressFamily { get; set; }
        public uint ClientProductId { get; set; }
        public uint ClientHardwareId { get; set; }
        public uint ClientBuildNumber { get; set; }
        public string ClientDirectory { get; set; }
        public string ClientName { get; set; }
        public uint ColorDepth { get; set; }
        public uint VerticalRes { get; set; }
        public uint HorizontalRes { get; set; }
        public uint EncryptionLevel { get; set; }
        public uint SerialNumber { get; set; }
        public string InitialProgram { get; set; }
        public string WorkingDirectory { get; set; }
        public string UserName { get; set; }
        public string DomainName { get; set; }
        public bool UseINetClient { get; set; }
        public uint ProtocolType { get; set; }
        public uint SessionState { get; set; }
        public string ServerName { get; set; }
        //
        // Management Suite fields.
        //
        public uint SessionId { get; set; }
        /// <summary>
        /// Backed by a field that starts as an empty array, so a new object returns an empty array;
        /// assigning null is accepted and then returned.
        /// </summary>
        public uint[] ProcessIds { get { return m_ProcessIds; } set { m_ProcessIds = value; } }
        public SessionProcessInfo[] Processes { get { return m_Processes; } set { m_Processes = value; } }
        public ModuleInfo[] Modules { get { return m_Modules; } set { m_Modules = value; } }
        public BasicSessionAppInfo[] BasicSessionLinks { get { return m_BasicSessionLinks; } set { m_BasicSessionLinks = value; } }
        // End Management Suite fields.

        public string IcaClientType { get; set; }
        public bool FlashEnabled { get; set; }
        public bool RaveEnabled { get; set; }
        public bool UsbEnabled { get; set; }

        // ICA 12 Fields.
        public bool DirectXEnabled { get; set; }
        public uint MaxColorDepth { get; set; }
        // End ICA 12 Fields.

        // ICA 12.1 Fields.
        public string AccessSessionGuid { get; set; }
        /// <summary>
        /// Unlike the four backed arrays above, this auto-property is null until set.
        /// </summary>
        public string[] AccessSessionConditions { get; set; }
        public string ClientVersion { get; set; }
        // End ICA 12.1 Fields.

		private uint[] m_ProcessIds = new uint[0];
		private SessionProcessInfo[] m_Processes = new SessionProcessInfo[0];
		private ModuleInfo[] m_Modules = new ModuleInfo[0];
		private BasicSessionAppInfo[] m_BasicSessionLinks = new BasicSessionAppInfo[0];
    }
}
