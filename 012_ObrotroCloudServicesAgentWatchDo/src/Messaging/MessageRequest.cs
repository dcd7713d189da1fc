namespace Obrotro.CloudServices.AgentWatchDog.Messaging
{
    using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

    /// <summary>
    /// Represents a new request to be sent.
    /// </summary>
    internal sealed class MessageRequest
    {
        /// <summary>
        /// Gets or sets Edge Server message request.
        /// </summary>
        public EdgeServerMessageRequest EdgeServerMessageRequest { get; set; }
    }

}
