/*
 * Wraps the sequence of edge server messages returned by a fetch; the sample holds a single
 * EdgeServerMessageModel.Sample entry.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.Api.Messaging
{
    public sealed class GetMessagesResult
    {
        public IEnumerable<EdgeServerMessageModel> EdgeServerMessages { get; set; }

        internal static GetMessagesResult Sample => new GetMessagesResult
        {
            EdgeServerMessages = new[] { EdgeServerMessageModel.Sample },
        };
    }
}
