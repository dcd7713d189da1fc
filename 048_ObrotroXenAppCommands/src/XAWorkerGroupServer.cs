using System;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Data Object describing a worker group in the server farm.
    /// </summary>
    [DataContract]
    public class XAWorkerGroupServer : XAObject
    {
        /// <summary>
        /// The parameterless constructor leaves WorkerGroupServerType at Unknown, which is 0.
        /// </summary>
        internal XAWorkerGroupServer() { }

        /// <summary>
        /// Constructor for creating a XAWorkerGroupServer Object.
        /// </summary>
        /// <param name="str">WorkerGroup Name</param>
        public XAWorkerGroupServer(string str)
        {
            // Null or empty names throw ArgumentNullException.
            if (String.IsNullOrEmpty(str))
                throw new ArgumentNullException("str");
            // The server name and OU stay null after construction.
            WorkerGroupName = str;
        }

        /// <summary>
        /// Name of the WorkerGroup
        /// </summary>
        [DataMember]
        public string WorkerGroupName { get; internal set; }

        /// <summary>
        /// Server Name
        /// </summary>
        [DataMember]
        public string ServerName { get; internal set; }

        /// <summary>
        /// WorkerGroup Server Type
        /// </summary>
        [DataMember]
        public WorkerGroupServerType WorkerGroupServerType { get; internal set; }

        /// <summary>
        /// OU in which this server is a member
        /// </summary>
        [DataMember]
        public string OU { get; internal set; }

        /// <summary>
        /// ToString() Override for getting the WorkerGroupName.
        /// </summary>
        public override string ToString()
        {
            // Returns the group name, so several servers in the same group print the same text.
            return WorkerGroupName;
        }
    }
}
