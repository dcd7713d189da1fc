/*
 * Carries a notification rule for a customer: a title and its localized forms, the severity and
 * category the rule covers, and a time interval in minutes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
namespace Obrotro.CloudServices.AgentHub.Api
{
    public sealed class CreateNotificationRuleModel
    {

        /// <summary>
        /// Rejects null, empty and whitespace-only strings, and Title below follows the same rule.
        /// </summary>
        [Required(AllowEmptyStrings = false)]
        public string CustomerId { get; set; }

        [Required(AllowEmptyStrings = false)]
        public string Title { get; set; }

        [Required]
        public IList<LocalizedStringModel> GlobalizedTitle { get; set; }

        /// <summary>
        /// On a non-nullable int, Required always passes, so any int, including 0 or a negative
        /// value, satisfies it.
        /// </summary>
        [Required]
        public int TimeIntervalInMinutes { get; set; }

        [Required]
        public AgentNotificationSeverity Severity { get; set; }

        [Required]
        public AgentNotificationCategory Category { get; set; }

        internal static CreateNotificationRuleModel Sample
        {
            get
            {

                return new CreateNotificationRuleModel
                {
                    CustomerId = "acme",
                    Title = "exampletitle",
                    Severity = AgentNotificationSeverity.Error,
                    Category = AgentNotificationCategory.UpdateFailure,
                    TimeIntervalInMinutes = TimeSpan.FromDays(7).Minutes
                };
            }
        }
    }
}
