/*
 * Carries a connectivity check request whose caller type is serialized as a data-contract string.
 */
using System;

namespace Obrotro.CloudServices.ConnectivityCheck.Contracts
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public sealed class CreateConnectivityCheckModel
    {
        [System.Runtime.Serialization.DataMember]
        public string CallerType { get; set; }
    }
}
