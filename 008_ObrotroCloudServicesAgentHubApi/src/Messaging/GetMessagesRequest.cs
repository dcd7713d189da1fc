/*
 * Names the edge server whose messages are fetched. EdgeServerId has no Required attribute, but
 * Sanitize and GuidDataType apply to whatever value is given.
 */
using System;
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;

namespace Obrotro.CloudServices.AgentHub.Api.Messaging
{
    public sealed class GetMessagesRequest
    {
        [Sanitize]
        [GuidDataType]
        public string EdgeServerId
        {
            get; set;
        }

        internal static GetMessagesRequest Sample => new GetMessagesRequest
        {
            EdgeServerId = Guid.Empty.ToString(),
        };
    }
}
