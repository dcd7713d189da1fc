using System;

namespace Obrotro.IMA
{
    /// <summary>
    /// Not a marshalled record; it holds a name and a host id only.
    /// </summary>
    public class HostIdAndName
    {
        String hostName;
        HostId hostId;

        /// <summary>
        /// DB Host name.
        /// </summary>
        public String HostName
        {
            get { return this.hostName; }
            set { this.hostName = value; }
        }

        /// <summary>
        /// DB Host ID.
        /// </summary>
        public HostId HostId
        {
            get { return this.hostId; }
            set { this.hostId = value; }
        }
    }

    /// <summary>
    /// Sorting puts hosts in order of highest master version first, then lowest ranking, then
    /// highest host id.
    /// </summary>
    public class HostRecord: IComparable<HostRecord>
    {
        String hostName;
        String zoneName;
        UInt16 port;
        UInt16 adminPort;
        HostId hostId;
        Byte masterRanking;
        Byte masterVersion;


        /// <summary>
        /// DB Host name.
        /// </summary>
        public String HostName
        {
            get { return this.hostName; }
            set { this.hostName = value; }
        }

        /// <summary>
        /// DB Host zone name.
        /// </summary>
        public String ZoneName
        {
            get { return this.zoneName; }
            set { this.zoneName = value; }
        }

        /// <summary>
        /// DB port.
        /// </summary>
        public UInt16 Port
        {
            get { return this.port; }
            set { this.port = value; }
        }

        /// <summary>
        /// DB admin port.
        /// </summary>
        public UInt16 AdminPort
        {
            get { return this.adminPort; }
            set { this.adminPort = value; }
        }

        /// <summary>
        /// DB Host ID.
        /// </summary>
        public HostId HostId
        {
            get { return this.hostId; }
            set { this.hostId = value; }
        }

        /// <summary>
        /// DB master ranking.
        /// </summary>
        public Byte MasterRanking
        {
            get { return this.masterRanking; }
            set { this.masterRanking = value; }
        }

        /// <summary>
        /// DB master version.
        /// </summary>
        public Byte MasterVersion
        {
            get { return this.masterVersion; }
            set { this.masterVersion = value; }
        }

        /// <summary>
        /// Implements IComparable to sort by MasterVersion, then MasterRanking, then HostId
        /// (Version descending, Ranking ascending, Id descending).
        /// </summary>
        public int CompareTo(HostRecord other)
        {
            int result;

            // Version DESC
            result = this.MasterVersion.CompareTo(other.MasterVersion) * -1;
            if (result != 0)
                return result;

            // Ranking ASC
            result = this.MasterRanking.CompareTo(other.MasterRanking);
            if (result != 0)
                return result;

            // Id DESC
            return this.HostId.CompareTo(other.HostId) * -1;
        }
    }
}
