/*
 * Selects notification events to delete by customer, severity and category. No property is
 * validated, so a null CustomerId and the enums' zero values are accepted.
 */
namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class DeleteNotificationEventModel
    {
        public string CustomerId { get; set; }

        public AgentNotificationSeverity Severity { get; set; }

        public AgentNotificationCategory Category { get; set; }

        internal static DeleteNotificationEventModel Sample
        {
            get
            {
                return new DeleteNotificationEventModel
                {
                    CustomerId = "acme",
                    Severity = AgentNotificationSeverity.Error,
                    Category = AgentNotificationCategory.ConnectorDisabled
                };
            }
        }
    }
}
