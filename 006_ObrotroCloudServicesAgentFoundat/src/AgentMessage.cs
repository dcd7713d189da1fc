using System;
using System.Runtime.Serialization;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    [Serializable]
    [DataContract]
    //this is used to convey agent messages between on-prem components and cloud 
    public sealed class AgentMessage
    {
        /// <summary>
        /// Type names the kind of message and Payload carries its body as a string, so one contract
        /// serves every message kind.
        /// </summary>
        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string Payload { get; set; }
    }
    /// <summary>
    /// Same shape as AgentMessage, sent back as fault detail when a message cannot be handled.
    /// </summary>
    [DataContract]
    public class AgentMessageFaultDetail
    {

        [DataMember]
        public string Type { get; set; }

        [DataMember]
        public string Payload { get; set; }
    }
}
