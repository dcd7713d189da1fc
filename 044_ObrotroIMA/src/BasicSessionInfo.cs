/*
 * Holds the fields of one session record and decides when two records name the same session.
 * Identity rests on SessionGuid and SessionId; RecordName narrows equality only when both sides
 * have one, and sorting puts SessionGuid first and RecordName second. Equals(object) hands off to
 * the typed overloads, so a record can be compared with either a BasicSessionInfo or a
 * DetailedSessionInfo. All other properties are plain data that no comparison reads.
 */
using System;


namespace Obrotro.IMA
{
    public class BasicSessionInfo : ImaCustomData, IComparable<BasicSessionInfo>, IEquatable<BasicSessionInfo>, IEquatable<DetailedSessionInfo>
    {
        /// <summary>
        /// Returns false for a null argument and for any type other than the two session types.
        /// Matching accepts derived types of either session type.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // DetailedSessionInfo is tested first, so an object that passes both type checks goes
            // to the overload that ignores RecordName.
            if (obj is DetailedSessionInfo)
            {
                return this.Equals(obj as DetailedSessionInfo);
            }
            else if (obj is BasicSessionInfo)
            {
                return this.Equals(obj as BasicSessionInfo);
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Only fields compared by both typed Equals overloads feed the hash.
        /// </summary>
        public override int GetHashCode()
        {
            // RecordName is not hashed, because Equals lets an empty name match any name.
            return (this.SessionId.GetHashCode() ^ (this.SessionGuid == null ? 0 : this.SessionGuid.GetHashCode()));
        }
        /// <summary>
        /// Compares SessionGuid text through the culture-sensitive string.CompareTo and uses
        /// RecordName only on a tie; SessionId takes no part in ordering, and a null SessionGuid
        /// here throws.
        /// </summary>
        public int CompareTo(BasicSessionInfo other)
        {
            int retval = this.SessionGuid.CompareTo(other.SessionGuid);
            if (retval == 0)
            {
                return (this.RecordName.CompareTo(other.RecordName));
            }
            else
            {
                return retval;
            }
        }
        /// <summary>
        /// Matches a detailed record on SessionGuid and SessionId only. String != is ordinal and
        /// case-sensitive, so GUID text differing only in letter case or braces does not match.
        /// </summary>
        public bool Equals(DetailedSessionInfo other)
        {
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
        public bool Equals(BasicSessionInfo other)
        {
            if (this.SessionGuid != other.SessionGuid)
            {
                return false;
            }
            if (this.SessionId != other.SessionId)
            {
                return false;
            }
            // An empty or null RecordName on either side acts as a wildcard: names empty and Foo
            // still allow equality, while Foo and Bar make the records differ.
            if ((!string.IsNullOrEmpty(this.RecordName)) && (!string.IsNullOrEmpty(other.RecordName)) && this.RecordName != other.RecordName)
            {
                return false;
            }
            return true;
        }

        public string RecordName { get; set; }
        public uint SessionId { get; set; }
        public string SessionGuid { get; set; }
        public string SessionName { get; set; }
        public string ClientName { get; set; }
        public uint SessionState { get; set; }
        public string ServerName { get; set; }
        public HostId HostId { get; set; }
        public string UserName { get; set; }
        public string DomainName { get; set; }
        public string UserSid { get; set; }
        public string FullyQualifiedCredentials { get; set; }
        public string UserSpecifiedCredentials { get; set; }
        public string AuthenticationType { get; set; }
        public string DeviceId { get; set; }
        public long ConnectTime { get; set; }
        public long DisconnectTime { get; set; }
        public long LogonTime { get; set; }
        public uint ServerType { get; set; }
        public uint ClientType { get; set; }
        public string LaunchedBrowserName { get; set; }
        public string InitialBrowserName { get; set; }
        public string AccessSessionGuid { get; set; }
        public bool Anon { get; set; }
        public bool PassthroughMode { get; set; }
        public UID AppUid { get; set; }
        public uint ProtocolType { get; set; }
        public string SessionSharingKey { get; set; }
        public string ClientResolution { get; set; }
        public uint ColorDepth { get; set; }
        public uint EncryptionLevel { get; set; }
        public string AudioQuality { get; set; }
        public string SpecialFolderRedirection { get; set; }
        public string VirtualCOMPortEmulation { get; set; }
        public string COMPortMapping { get; set; }
        public string ClientPrinterPortMapping { get; set; }
        public string ClientPrinterSpooling { get; set; }
        public uint SeamlessFlags { get; set; }
        public uint AppState { get; set; }
        public bool AllowReconnect { get; set; }
        public uint MaxColorDepth { get; set; }
        public bool IsPublishedDesktop { get; set; }
    }
}
