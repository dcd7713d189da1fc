using System;

namespace Obrotro.CloudServices.Registry.Api
{
    /// <summary>
    ///     Change event model shared with Obrotro.CloudServices.Feeds.Api.Client for publishing
    /// </summary>
    public sealed class ObjectChangeEventModel
    {
        /// <summary>
        ///     The customer id which owns the object
        /// </summary>
        public string CustomerId { get; set; }

        /// <summary>
        ///     The object type of the object.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        ///     Change event types to indicate the type how a Feed object is affected.
        /// </summary>
        public ChangeEventsChangeType ChangeType { get; set; }

        /// <summary>
        ///     The unique, object type specific identifier of the object
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        ///     The profile under which the object was created
        /// </summary>
        public string ServiceProfile { get; set; }

        /// <summary>
        ///     The transaction id which triggered the event
        /// </summary>
        public string TransactionId { get; set; }

        /// <summary>
        ///     The Identity corresponding to the user id
        /// </summary>
        public string Identity { get; set; }

        /// <summary>
        ///     The user id which triggered the event
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        ///     The customer's geo
        /// </summary>
        public string CustomerGeo { get; set; }

        /// <summary>
        ///     The location within which object resides
        /// </summary>
        public string Geo { get; set; }

        /// <summary>
        ///     The name of the resource provider
        /// </summary>
        public string ResourceProvider { get; set; }

        /// <summary>
        ///     The name of the Service
        /// </summary>
        public string Service { get; set; }

        /// <summary>
        ///     serialized JSON representation of the object before the change occurred
        /// </summary>
        public string BeforeChange { get; set; }

        /// <summary>
        ///     serialized JSON representation of the object after the change occurred
        /// </summary>
        public string AfterChange { get; set; }

        /// <summary>
        ///     The time stamp of when the event occurred
        /// </summary>
        public DateTime? TimeStamp { get; set; }

        /// <summary>
        ///     The unique service identity of the service invoking the change event
        /// </summary>
        public string CallerServiceIdentity { get; set; }

        /// <summary>
        ///     The authenticated external user who triggered the event
        /// </summary>
        public string CallerPrincipal { get; set; }

        /// <summary>
        ///     The unique identifier of the service instance which made the change event request
        /// </summary>
        public string CallerServiceInstanceId { get; set; }

        /// <summary>
        ///     The correlation id as a link to a feed's log event in the system log.
        /// </summary>
        public string SystemLogCorrelationId { get; set; }

        /// <summary>
        ///     Obtains or updates the OID (Object-Id) from JWT token. This OID is different from object Identifier refereed above.
        /// </summary>
        public string Oid { get; set; }

        /// <summary>
        ///     Obtains or updates the email from within JWT token. This property can be null and is present only if the OAuth
        ///     "profile" scope was requested
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        ///     Obtains or updates the display name from within JWT token. This property can be null and is present only if the
        ///     OAuth "profile" scope was requested
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        ///     Obtains or updates the SID from within JWT token.
        /// </summary>
        public string Sid { get; set; }

        /// <summary>
        ///     Obtains or updates the Upn from within JWT token. This property can be empty and is present only if the OAuth
        ///     "profile" scope was requested
        /// </summary>
        public string Upn { get; set; }
    }
}
