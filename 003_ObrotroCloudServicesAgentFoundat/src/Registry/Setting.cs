/*
 * Pairs an arbitrary stored value with the time it expires, marked for data-contract and XML
 * serialization.
 */
using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace Obrotro.CloudServices.AgentFoundation.Common.Registry
{
    [DataContract]
    public class Setting
    {
        [DataMember, XmlElement(IsNullable = true), ForStorage]
        public Object Value { get; set; }

        [DataMember]
        public DateTime ExpirationDateTime { get; set; }
    }
}
