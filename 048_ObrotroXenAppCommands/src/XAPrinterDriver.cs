using System;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Data object describing a Printer Driver residing in the XenApp farm
    /// </summary>
    [DataContract]
    public class XAPrinterDriver : XAObject
    {
        /// <summary>
        /// The parameterless constructor leaves DriverName null.
        /// </summary>
        internal XAPrinterDriver() { }

        /// <summary>
        /// Constructor to create a XAPrinterDriver object.
        /// </summary>
        /// <param name="str">The name of the printer driver</param>
        public XAPrinterDriver(string str)
        {
            // Null or empty driver names throw ArgumentNullException.
            if (String.IsNullOrEmpty(str))
                throw new ArgumentNullException("str");
            // ServerName and DriverId stay null. Per its own doc, ServerName applies only to
            // native drivers.
            DriverName = str;
        }

        /// <summary>
        /// The name of the printer driver
        /// </summary>
        [DataMember]
        public string DriverName { get; internal set; }

        /// <summary>
        /// The name of the server on which this printer driver resides,
        /// if it is native (that is, not autoreplicated).
        /// </summary>
        [DataMember]
        public string ServerName { get; internal set; }

        /// <summary>
        /// The ID of the printer driver on the server
        /// </summary>
        [DataMember]
        public string DriverId { get; internal set; }

        /// <summary>
        /// ToString override to return the Printer Driver name.
        /// </summary>
        /// <returns>Printer Driver name</returns>
        public override string ToString()
        {
            // Null when the driver was built without a name.
            return DriverName;
        }
    }
}
