/*
 * Wraps a sequence of NotificationRuleModel items; Items stays null unless assigned.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class NotificationRulesModel
    {
        public IEnumerable<NotificationRuleModel> Items { get; set; }
    }
}
