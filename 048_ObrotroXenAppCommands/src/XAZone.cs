using System;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Data Object describing a Zone in XenApp
    /// </summary>
    [DataContract]
    public class XAZone : XAObject
    {
        /// <summary>
        /// The parameterless constructor leaves ZoneName null, so ToString returns null for an
        /// instance that was not built from a name.
        /// </summary>
        internal XAZone() {}

        /// <summary>
        /// Constructor for creating a XAZone Object.
        /// </summary>
        /// <param name="str">Zone Name</param>
        public XAZone(string str)
        {
            // An empty name is rejected with ArgumentNullException as well, so callers catching
            // ArgumentException see both cases.
            if (String.IsNullOrEmpty(str))
                throw new ArgumentNullException("str");
            ZoneName = str;
        }

        /// <summary>
        /// Name of the zone
        /// </summary>
        [DataMember]
        public string ZoneName { get; internal set; }

        /// <summary>
        /// FQDN of the DataCollector in this zone
        /// </summary>
        [DataMember]
        public string DataCollector { get; internal set; }

        /// <summary>
        /// ToString() Override for getting the ZoneName.
        /// </summary>
        public override string ToString()
        {
            // Returns null when the zone was created without a name.
            return ZoneName;
        }
    }
}
