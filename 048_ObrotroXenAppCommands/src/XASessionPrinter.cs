using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Data Object describing a session printer in XenApp.
    /// </summary>
    [DataContract]
    public class XASessionPrinter : XAObject
    {
        /// <summary>
        /// The parameterless constructor leaves PrinterName null.
        /// </summary>
        internal XASessionPrinter() { }

        /// <summary>
        /// Constructor for creating a session printer object from the printer name
        /// </summary>
        /// <param name="str">Printer Name</param>
        public XASessionPrinter(string str)
        {
            // Null or empty names throw ArgumentNullException.
            if (String.IsNullOrEmpty(str))
                throw new ArgumentNullException("str");
            // DriverName stays null until set internally.
            PrinterName = str;
        }

        /// <summary>
        /// Printer Name
        /// </summary>
        [DataMember]
        public string PrinterName { get; internal set; }

        /// <summary>
        /// Driver Name
        /// </summary>
        [DataMember]
        public string DriverName { get; internal set; }

        /// <summary>
        /// ToString() Override for getting the Printer Name.
        /// </summary>
        public override string ToString()
        {
            // Null when built without a name.
            return PrinterName;
        }
    }
}
