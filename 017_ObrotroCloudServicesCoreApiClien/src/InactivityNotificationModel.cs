using System;

namespace Obrotro.CloudServices.Core.ApiClient
{
    /// <summary>
    /// Represents an instance of an Core event notification.
    /// </summary>
    public sealed class InactivityNotificationModel
    {
        /// <summary>
        /// Gets or sets the unique identifier of the customer affected by the notification.
        /// </summary>
        public string CustomerId { get; set; }

        /// <summary>
        /// Gets or sets the display name of the customer affected by the notification.
        /// </summary>
        public string CustomerDisplayName { get; set; }

        /// <summary>
        /// Gets or sets the org id of the customer affected by the notification.
        /// </summary>
        public string CustomerOrgId { get; set; }

        /// <summary>
        /// Gets the event type. This can be used to determine what type of event is contained in the
        /// notification.
        /// </summary>
        public CoreNotificationType Type { get; set; }

        /// <summary>
        /// Gets or sets the number of days customer has been inactive.
        /// </summary>
        public int DaysOfInactivity { get; set; }

        /// <summary>
        /// Gets a sample instance of an notification event.
        /// </summary>
        internal static InactivityNotificationModel Sample => new InactivityNotificationModel
        {
            CustomerId = "12345",
            CustomerDisplayName = "TestCorp",
            CustomerOrgId = "abc123",
            Type = CoreNotificationType.CustomerDeleted,
            DaysOfInactivity = 90
        };
    }
}
