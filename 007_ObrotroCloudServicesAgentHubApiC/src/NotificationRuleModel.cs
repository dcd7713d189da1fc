/*
 * Describes one notification rule: a title with per-language titles from LocalizedStringModel,
 * nullable severity and category, and nullable created and updated dates.
 */
using System;
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class NotificationRuleModel
    {
        public string CustomerId { get; set; }
        public string Title { get; set; }
        public IList<LocalizedStringModel> GlobalizedTitle { get; set; }
        public AgentNotificationSeverity? Severity { get; set; }
        public AgentNotificationCategory ? Category { get; set; }
        /// <summary>
        /// A plain int, so an unassigned interval reads as 0 minutes rather than null.
        /// </summary>
        public int TimeIntervalInMinutes { get; set; }
        public DateTime? CreatedDate { get; set; }
        public DateTime? UpdatedDate { get; set; }
    }
}
