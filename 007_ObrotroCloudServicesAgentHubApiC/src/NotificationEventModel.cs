/*
 * Describes one notification event for a customer, with a plain description and a list of
 * per-language descriptions made of LocalizedStringModel entries. Category and severity are
 * nullable enums and all three timestamps are nullable, so null marks any value that was not
 * supplied.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class NotificationEventModel
    {
        public string CustomerId { get; set; }
        public AgentNotificationCategory? Category { get; set; }
        public AgentNotificationSeverity? Severity { get; set; }
        public string Description { get; set; }
        public IList<LocalizedStringModel> GlobalizedDescription { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
        public DateTime? LastNotifiedDate { get; set; }
    }
}
