/*
 * Models the reply sent back to an edge server: the versions it should have, whether its
 * bootstrapper is outdated, optional message details (MessageId, Type, State), the list of active
 * features and retry counters.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.Api.Messaging
{
    public sealed class EdgeServerMessageResponse
    {
        public string BootstrapperVersion
        {
            get;
            set;
        }


        public bool BootstrapperVersionOutdated
        {
            get;
            set;
        }

        public string ComponentsVersion
        {
            get;
            set;
        }

        public string PrerequisitesVersion
        {
            get;
            set;
        }

        public string Information
        {
            get;
            set;
        }

        public string ServiceAddressFormat
        {
            get;
            set;
        }

        public Guid? MessageId { get; set; }
        public MessageType? Type { get; set; }
        public MessageState? State { get; set; }

        public IList<string> ActiveFeatures { get; set; }

        public RetryInformation RetryInformation { get; set; }

        /// <summary>
        /// Sample sets only Information, a new MessageId on each read and Type Empty. The version
        /// strings, ActiveFeatures and RetryInformation stay null, and BootstrapperVersionOutdated
        /// stays false.
        /// </summary>
        internal static EdgeServerMessageResponse Sample => new EdgeServerMessageResponse
        {
            Information = "null",
            MessageId = Guid.NewGuid(),
            Type = MessageType.Empty,
        };
    }
}
