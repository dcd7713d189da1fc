/*
 * Carries one message stored for an edge server: who it is for (Customer, EdgeServerId), its
 * identity and kind (Id, Type, State, Priority), its sent and updated timestamps, and a Retry
 * counter. The nullable dates and Id stay null until set, while Priority and Retry default to 0.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Obrotro.CloudServices.AgentHub.Api;

namespace Obrotro.CloudServices.AgentHub.Api.Messaging
{
    public sealed class EdgeServerMessageModel
    {
        public DateTime? CreatedDateTime { get; set; }
        public string Customer { get; set; }
        public string EdgeServerId { get; set; }
        public DateTime? FirstSentDateTime { get; set; }
        public string Information { get; set; }
        public DateTime? LastSentDateTime { get; set; }
        public Guid? Id { get; set; }
        public int Priority { get; set; }
        public MessageState State { get; set; }
        public MessageType Type { get; set; }
        public DateTime? UpdatedDateTime { get; set; }
        public int Retry { get; set; }

        /// <summary>
        /// Sample fills every date with DateTime.MinValue and Id with Guid.Empty, and gives
        /// Information the four-letter text "null" rather than a null reference.
        /// </summary>
        internal static EdgeServerMessageModel Sample => new EdgeServerMessageModel
        {
            CreatedDateTime = DateTime.MinValue,
            Customer = "acme",
            EdgeServerId = Guid.Empty.ToString(),
            FirstSentDateTime = DateTime.MinValue,
            Information = "null",
            LastSentDateTime = DateTime.MinValue,
            Id = Guid.Empty,
            Priority = 0,
            State = MessageState.Expired,
            Type = MessageType.Empty,
            UpdatedDateTime = DateTime.MinValue,
            Retry = 0,
        };
    }
}
