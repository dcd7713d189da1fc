using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api.Messaging
{
    /// <summary>
    /// Deletes queued messages for a customer. An empty CustomerId fails because AllowEmptyStrings
    /// is false.
    /// </summary>
    public sealed class DeleteMessagesRequest
    {
        /// <summary>
        /// (Mandatory) The unique customer ID.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        [Sanitize]
        [CustomerId(deeperValidation: false)]
        public string CustomerId
        {
            get;
            set;
        }

        /// <summary>
        /// (Optional) The specific Edge Server identifier that messages are targeted.
        /// </summary>
        public string EdgeServerId { get; set; }

        internal static DeleteMessagesRequest Sample => new DeleteMessagesRequest
        {
            CustomerId = "acme",
            EdgeServerId = Guid.Empty.ToString(),
        };
    }
}
