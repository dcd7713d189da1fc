using System;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Object representing a given application in the XenApp farm
    /// </summary>
    [DataContract]
    public class XAApplicationReport : XAApplication
    {
        /// <summary>
        /// The parameterless constructor leaves all fields null.
        /// </summary>
        internal XAApplicationReport() {}

        /// <summary>
        /// Constructor for creating an XAApplicationReport object.
        /// </summary>
        /// <param name="str">The DisplayName or BrowserName of the application</param>
        public XAApplicationReport(string str) : base(str) {}

        /// <summary>
        /// Allowed accounts that can launch this application
        /// </summary>
        [DataMember]
        public XAAccount[] Accounts { get; internal set; }

        /// <summary>
        /// Servers assigned to run this application
        /// </summary>
        [DataMember]
        public string[] ServerNames { get; internal set; }

        /// <summary>
        /// WorkerGroup(s) assigned to run this application
        /// </summary>
        [DataMember]
        public string[] WorkerGroupNames { get; internal set; }


        /// <summary>
        /// Binary data of the application's icon
        /// </summary>
        [DataMember]
        public byte[] IconData { get; internal set; }

        /// <summary>
        /// File Types that invoke this application
        /// </summary>
        [DataMember]
        public XAFileType[] FileTypes { get; internal set; }

        /// <summary>
        /// Text form of the data.
        /// </summary>
        /// <returns>Text form.</returns>
        public override string ToString()
        {
            // Uses BrowserName rather than the DisplayName that may have been passed in, so the
            // result can differ from the constructor argument or be null.
            return this.BrowserName;
        }
    }
}
