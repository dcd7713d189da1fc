using System;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Data Object describing the memory savings and target servers 
    /// applied by the memory optimization feature of XenApp.
    /// </summary>
    [DataContract]
    public sealed class XAMemoryOptimizationInfo : XAObject
    {
        /// <summary>
        /// The parameterless constructor leaves ServerName null and SavingsKB 0.
        /// </summary>
        internal XAMemoryOptimizationInfo() {}

        /// <summary>
        /// Constructor for the XAMemoryOptimizationInfo object.
        /// </summary>
        /// <param name="str">Server Name</param>
        public XAMemoryOptimizationInfo(string str)
        {
            // Null or empty server names throw ArgumentNullException.
            if (String.IsNullOrEmpty(str))
                throw new ArgumentNullException("str");
            // ProcessName stays null and SavingsKB stays 0 until set internally.
            ServerName = str;
        }

        /// <summary>
        /// Server Name
        /// </summary>
        [DataMember]
        public string ServerName { get; internal set; }

        /// <summary>
        /// Process Name
        /// </summary>
        [DataMember]
        public string ProcessName { get; internal set; }

        /// <summary>
        /// SavingsKB
        /// </summary>
        [DataMember]
        public int SavingsKB { get; internal set; }

        /// <summary>
        /// Text form of the data.
        /// </summary>
        /// <returns>Text form.</returns>
        public override string ToString()
        {
            // Several entries for the same server print the same text, because ProcessName is not
            // included.
            return ServerName;
        }
    }
}
