using System;

namespace Obrotro.CloudServices.AgentWatchDog.Messaging
{
    using Obrotro.CloudServices.AgentHub.ApiClient.Messaging;
    using Newtonsoft.Json;

    /// <summary>
    /// Represents messages for edgeserver
    /// </summary>
    public class EdgeServerMessage
    {
        /// <summary>
        /// Gets or sets the id of the edge server message.
        /// </summary>
        public Guid? Id { get; set; }

        /// <summary>
        /// Gets or sets the full message as a serialized string.
        /// </summary>
        public virtual string Information { get; set; }

        /// <summary>
        /// Gets or sets a value indicating the status of the edgeservermessage
        /// The edgeserver is determined to be in a specific state.
        /// </summary>
        public EdgeServerMessageStatus MessageStatus { get; set; }

        /// <summary>
        /// Gets or sets the type of message.
        /// </summary>
        public MessageType Type { get; set; }

        /// <summary>
        /// Gets or sets value if the request itself is outdated.
        /// </summary>
        public bool Outdated { get; set; }

        /// <summary>
        /// Gets or sets the retry information if the request itself needs to be retried.
        /// </summary>
        public RetryInformation RetryInformation { get; set; }
    }

    /// <summary>
    /// Wraps message with specific T.
    /// </summary>
    /// <typeparam name="T">Payload type.</typeparam>
    public sealed class EdgeServerMessage<T> : EdgeServerMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EdgeServerMessage{T}"/> class.
        /// </summary>
        public EdgeServerMessage()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EdgeServerMessage{T}"/> class.
        /// </summary>
        /// <param name="edgeServerMessage">The edge server message.</param>
        public EdgeServerMessage(EdgeServerMessage edgeServerMessage)
        {
            if (edgeServerMessage == null)
            {
                throw new ArgumentNullException(nameof(edgeServerMessage));
            }

            // Outdated is not copied, so a wrapped message always starts with Outdated false.
            this.Id = edgeServerMessage.Id;
            // Assigning Information here runs the typed setter, which fills InformationModel from
            // the serialized text.
            this.Information = edgeServerMessage.Information;
            this.MessageStatus = edgeServerMessage.MessageStatus;
            this.Type = edgeServerMessage.Type;
            this.RetryInformation = edgeServerMessage.RetryInformation;
        }

        /// <summary>
        /// Gets or sets the full message as a serialized object.
        /// </summary>
        public override string Information
        {
            get
            {
                try
                {
                    // Only JsonSerializationException is caught; other serializer errors still
                    // propagate to the reader.
                    return JsonConvert.SerializeObject(this.InformationModel);
                }
                catch (JsonSerializationException)
                {
                    return null;
                }
            }

            set
            {
                try
                {
                    // Any parse failure, including null or malformed text, leaves InformationModel
                    // at its default instead of throwing, so bad input is lost silently.
                    this.InformationModel = JsonConvert.DeserializeObject<T>(value);
                }
                catch (Exception)
                {
                    this.InformationModel = default(T);
                }
            }
        }

        /// <summary>
        /// Gets or sets the strongly typed message content.
        /// </summary>
        public T InformationModel { get; set; }
    }
}
