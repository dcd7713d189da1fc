namespace Obrotro.CloudServices.AgentWatchDog.Messaging
{
    using System.Net;

    using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;

    /// <summary>
    /// Represent the different types of responses that are possible
    /// while communicating with ES.
    /// </summary>
    internal sealed class MessageResponse
    {
        /// <summary>
        /// Gets or sets EdgeServerMessageResponse.
        /// </summary>
        public EdgeServerMessageResponse EdgeServerMessageResponse { get; set; }

        /// <summary>
        /// Gets or sets the http status for the request.
        /// </summary>
        /// <remarks>
        /// Anything other than success and deleted requires setting
        /// the http status.
        /// </remarks>
        public HttpStatusCode? HttpStatusCode { get; set; }
    }
}
