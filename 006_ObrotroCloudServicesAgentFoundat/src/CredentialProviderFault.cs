using System.Runtime.Serialization;
using System.Security.Authentication;

namespace Obrotro.CloudServices.AgentFoundation.OnPremiseContracts
{
    /// <summary>
    /// Message contract for CredentialProviderFault.
    /// </summary>
    [DataContract]
    public sealed class CredentialProviderFault
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CredentialProviderFault" /> class.
        /// </summary>
        /// <param name="message">The message body.</param>
        public CredentialProviderFault(string message)
        {
            // The message is the only state and is what reaches the client when GetCredential
            // faults.
            this.Message = message;
        }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        [DataMember]
        public string Message { get; set; }
    }
}
