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
        /// The policy whose session printer this is (none for a printer of a session).
        /// </summary>
        [DataMember]
        public string PolicyName { get; internal set; }

        /// <summary>
        /// The print server of a policy's session printer.
        /// </summary>
        [DataMember]
        public string ServerName { get; internal set; }

        /// <summary>
        /// Whether the settings below are applied to the printer.
        /// </summary>
        [DataMember]
        public bool? ApplyCustomSettings { get; internal set; }

        /// <summary>
        /// Paper size.
        /// </summary>
        [DataMember]
        public PaperSize? PaperSize { get; internal set; }

        /// <summary>
        /// Page width of a custom paper size, in tenths of a millimetre.
        /// </summary>
        [DataMember]
        public short? Width { get; internal set; }

        /// <summary>
        /// Page height of a custom paper size, in tenths of a millimetre.
        /// </summary>
        [DataMember]
        public short? Height { get; internal set; }

        /// <summary>
        /// Number of copies.
        /// </summary>
        [DataMember]
        public short? CopyCount { get; internal set; }

        /// <summary>
        /// Whether copies are collated.
        /// </summary>
        [DataMember]
        public bool? Collated { get; internal set; }

        /// <summary>
        /// Print quality.
        /// </summary>
        [DataMember]
        public PrintQuality? PrintQuality { get; internal set; }

        /// <summary>
        /// Paper orientation.
        /// </summary>
        [DataMember]
        public PaperOrientation? PaperOrientation { get; internal set; }

        /// <summary>
        /// Whether the settings are applied when the user logs on.
        /// </summary>
        [DataMember]
        public bool? ApplySettingsOnLogOn { get; internal set; }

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
