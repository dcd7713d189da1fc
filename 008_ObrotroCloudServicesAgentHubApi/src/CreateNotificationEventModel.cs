/*
 * Carries a new notification event for a customer: its category, its severity, a plain description
 * and the description's localized forms.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api
{   public sealed class CreateNotificationEventModel
    {        
        /// <summary>
        /// Has no attribute, so it may be null here, unlike CustomerId on
        /// CreateNotificationRuleModel.
        /// </summary>
        public string CustomerId { get; set; }

        /// <summary>
        /// Required on a non-nullable enum never fails, because the value cannot be null. An unset
        /// Category is the enum's zero value.
        /// </summary>
        [Required]
        public AgentNotificationCategory Category { get; set; }

        [Required(AllowEmptyStrings = false)]
        public string Description { get; set; }

        /// <summary>
        /// Required only rejects a null list; an empty list passes.
        /// </summary>
        [Required]
        public IList<LocalizedStringModel> GlobalizedDescription { get; set; }

        [Required]
        public AgentNotificationSeverity Severity { get; set; }

        internal static CreateNotificationEventModel Sample
        {
            get
            {
                return new CreateNotificationEventModel
                {
                    CustomerId = "acme",
                    Description = "exampledescription",
                    Category = AgentNotificationCategory.UpdateFailure,
                    Severity = AgentNotificationSeverity.Error
                };
            }
        }
    }
}
