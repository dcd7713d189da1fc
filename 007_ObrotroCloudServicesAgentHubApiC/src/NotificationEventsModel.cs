/*
 * Wraps a sequence of NotificationEventModel items; Items stays null unless assigned.
 */
using System.Collections.Generic;

namespace Obrotro.CloudServices.AgentHub.ApiClient
{
    public sealed class NotificationEventsModel
    {
        public IEnumerable<NotificationEventModel> Items { get; set; }
    }
}
