using System;

namespace Obrotro.CloudServices.Registry.Api
{
    /// <summary>
    ///     Base change event model shared with Obrotro.CloudServices.Feeds.Api.Client.ObjectChangeEventModel
    /// </summary>
    public class ChangeEventsModel
    {
        /// <summary>
        ///     Sets or gets after change state in serialized form
        /// </summary>
        public string AfterChange { get; set; }

        /// <summary>
        ///     Sets or gets before change state in serialized form
        /// </summary>
        public string BeforeChange { get; set; }

        /// <summary>
        ///     Sets or gets the change type
        /// </summary>
        public string ChangeType { get; set; }

        /// <summary>
        ///     Sets or gets the customer identifier
        /// </summary>
        public string CustomerId { get; set; }

        /// <summary>
        ///     Sets or gets the customer's geo. This is the geo where customer chose to pin their resources to.
        /// </summary>
        public string Geo { get; set; }

        /// <summary>
        ///     Sets or gets the fully qualified service resource object's identifier
        /// </summary>
        public string Identifier { get; set; }

        /// <summary>
        ///     Sets or gets resource provider that hosts the service
        /// </summary>
        public string ResourceProvider { get; set; }

        /// <summary>
        ///     Name of the public resource's control plane, such as admin.
        /// </summary>
        public string Service { get; set; }

        /// <summary>
        ///     Sets or gets the time stamp of the change event (set by service)
        /// </summary>
        public DateTime? TimeStamp { get; set; }

        /// <summary>
        ///     Sets or gets represents the unique identifier of the transaction that caused the change event
        /// </summary>
        public string TransactionId { get; set; }

        /// <summary>
        ///     Sets or gets the event type such as UI_Action, API or System events.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        ///     Sets or gets the user identifier
        /// </summary>
        public string UserId { get; set; }

        /// <summary>
        ///     Sets or gets the unique identifier of the user (UPN) sent in the change event. Can contain OnBehalfOf user too.
        /// </summary>
        public string UserPrincipal { get; set; }

        /// <summary>
        ///     Sets or gets the correlation id as a link to a feed's log event in the system log.
        /// </summary>
        public string SystemLogCorrelationId { get; set; }

        /// <summary>
        ///     Obtains or updates the object id from within JWT token. OID represents the identifier used by the Azure AD
        ///     authentication ticket.
        /// </summary>
        public string Oid { get; set; }

        /// <summary>
        ///     Obtains or updates the email from within JWT token. Present only if the Oauth "profile" scope was requested
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        ///     Obtains or updates the display name from within JWT token. Present only if the Oauth "profile" scope was requested
        /// </summary>
        public string DisplayName { get; set; }

        /// <summary>
        ///     Obtains or updates the SID from within JWT token. SID represents the primary user's identifier. The value is
        ///     updated only when amendment of first party token for external user claims issued is needed due to customer
        ///     mergers/takeover changes.
        /// </summary>
        public string Sid { get; set; }

        /// <summary>
        ///     Obtains or updates the Upn from withing JWT token. Present only if the Oauth "profile" scope was requested
        /// </summary>
        public string Upn { get; set; }
    }
}
