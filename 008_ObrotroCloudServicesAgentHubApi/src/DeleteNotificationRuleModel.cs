/*
 * Identifies notification rules to delete by customer, severity and category.
 */
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class DeleteNotificationRuleModel
    {

        /// <summary>
        /// Only CustomerId can fail validation: blank values are rejected. Required on the two enum
        /// properties always passes because they cannot be null.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        public string CustomerId { get; set; }

        [Required]
        public AgentNotificationSeverity Severity { get; set; }

        [Required]
        public AgentNotificationCategory Category { get; set; }

        internal static DeleteNotificationRuleModel Sample
        {
            get
            {
                return new DeleteNotificationRuleModel
                {
                    CustomerId = "acme",
                    Severity = AgentNotificationSeverity.Error,
                    Category = AgentNotificationCategory.ConnectorDisabled
                };
            }
        }
    }
}
