/*
 * Holds one error message, set in the constructor, as the only member serialized by the data
 * contract.
 */
namespace Obrotro.CloudServices.AgentFoundation.Common.Contracts
{
    using System.Runtime.Serialization;

    [DataContract]
    public sealed class BootstrapProviderFault
    {
        public BootstrapProviderFault(string message)
        {
            this.Message = message;
        }

        [DataMember]
        public string Message { get; set; }
    }
}
