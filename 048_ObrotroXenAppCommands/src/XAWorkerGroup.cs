using System;
using System.Runtime.Serialization;

namespace Obrotro.XenApp.Commands
{
    /// <summary>
    /// Data Object describing a WorkerGroup in the server farm.
    /// </summary>
    [DataContract]
    public class XAWorkerGroup : XAObject
    {
        /// <summary>
        /// The parameterless constructor leaves the name and all lists null rather than empty.
        /// </summary>
        internal XAWorkerGroup() { }

        /// <summary>
        /// Constructor for creating a XAWorkerGroup Object.
        /// </summary>
        /// <param name="str">WorkerGroup Name</param>
        public XAWorkerGroup(string str)
        {
            // Null or empty names throw ArgumentNullException.
            if (String.IsNullOrEmpty(str))
                throw new ArgumentNullException("str");
            // Only the name is set. WorkerGroupId, ServerNames, ServerGroups and OUs stay null
            // until filled in internally.
            WorkerGroupName = str;
        }

        /// <summary>
        /// Name of the WorkerGroup
        /// </summary>
        [DataMember]
        public string WorkerGroupName { get; internal set; }

        /// <summary>
        /// WorkerGroup ID
        /// </summary>
        [DataMember]
        public string WorkerGroupId { get; internal set; }

        /// <summary>
        /// Description of the WorkerGroup
        /// </summary>
        [DataMember]
        public string Description { get; internal set; }

        /// <summary>
        /// FolderPath of the WorkerGroup
        /// </summary>
        [DataMember]
        public string FolderPath { get; internal set; }

        /// <summary>
        /// Contains the list of server names in this WorkerGroup
        /// </summary>
        [DataMember]
        public string[] ServerNames { get; internal set; }

        /// <summary>
        /// Contains the list of server group names in this WorkerGroup
        /// </summary>
        [DataMember]
        public string[] ServerGroups { get; internal set; }

        /// <summary>
        /// Contains the list of OUs in this Worker Group
        /// </summary>
        [DataMember]
        public string[] OUs { get; internal set; }

        /// <summary>
        /// ToString() Override for getting the WorkerGroupName.
        /// </summary>
        public override string ToString()
        {
            // Null for an instance built without a name.
            return WorkerGroupName;
        }
    }
}
