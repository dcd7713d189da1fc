/*
 * Describes a server as a serializable record of its identity, folder and zone, operating system,
 * installed product, licensing, logon state, port numbers and session count. The public
 * constructor stores only ServerName from a command-line string, and ToString returns it, so that
 * name is how the object appears in text. All other properties are nullable or reference types,
 * left null until set internally or by deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    [DataContractAttribute()]
    public class XAServer : XAObject
    {
        #region Constructors
        internal XAServer()
        { 
        }

        /// <summary>
        /// Null or empty names throw ArgumentNullException. The string is stored as given, with no
        /// check on whether it is a short name, an FQDN or an address.
        /// </summary>
        public XAServer(string str)
        {
            if (string.IsNullOrEmpty(str))
            {
                throw new ArgumentNullException("str");
            }
            this.ServerName = str;
        }
        #endregion
        [DataMemberAttribute]
        public string ServerName
        {
            get;
            internal set;
        }

        /// <summary>
        /// Kept separately from ServerName; the string constructor leaves it null.
        /// </summary>
        [DataMemberAttribute]
        public string ServerFqdn
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string ServerId
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string FolderPath
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string ZoneName
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public ZoneElectionPreference? ElectionPreference
        {
            get;
            internal set;
        }

        /// <summary>
        /// No constructor assigns this array, so it may be null as well as empty.
        /// </summary>
        [DataMemberAttribute]
        public string[] IPAddresses
        {
            get;
            internal set;
        }
        /// <summary>
        /// Stored as System.Version, so versions compare component by component; null when not
        /// supplied.
        /// </summary>
        [DataMemberAttribute]
        public System.Version OSVersion
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string OSServicePack
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? Is64Bit
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string ObrotroProductName
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public System.Version ObrotroVersion
        {
            get;
            internal set;
        }
        /// <summary>
        /// The enum here and the text form below are separate members, and this class does nothing
        /// to keep them in step.
        /// </summary>
        [DataMemberAttribute]
        public ProductEdition? ObrotroEdition
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string ObrotroEditionString
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string ObrotroServicePack
        {
            get;
            internal set;
        }
        /// <summary>
        /// Nullable, so a missing install date is null rather than DateTime.MinValue.
        /// </summary>
        [DataMemberAttribute]
        public DateTime? ObrotroInstallDate
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string ObrotroInstallPath
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public string LicenseServerName
        {
            get;
            internal set;
        }
        /// <summary>
        /// Port numbers here and below are nullable ints with no range check in this class, so any
        /// int can be stored through the internal setters.
        /// </summary>
        [DataMemberAttribute]
        public int? LicenseServerPortNumber
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? LogOnsEnabled
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public bool? IsSpoolerHealthy
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public LogOnMode? LogOnMode
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public PcmMode? PcmMode
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public int? IcaPortNumber
        {
            get;
            internal set;
        }
        [DataMemberAttribute]
        public int? RdpPortNumber
        {
            get;
            internal set;
        }
        /// <summary>
        /// Null when the count was not supplied, which is different from zero sessions.
        /// </summary>
        [DataMemberAttribute]
        public int? SessionCount
        {
            get;
            internal set;
        }
        #region Overrides
        /// <summary>
        /// Returns null for an instance without a ServerName, such as one made by the internal
        /// constructor.
        /// </summary>
        public override string ToString()
        {
            return this.ServerName;
        }
        #endregion
    }
}
