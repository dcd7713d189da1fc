/*
 * Update input for a subscription: Name, Email, Usage and TenantId with the same checks as the
 * full model, but without an Id field. The type is marked Obsolete.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api
{
    [Obsolete("Azure Service Bus is no longer used for individual customers.")]
    public sealed class SubscriptionUpdateModel
    {
        [Sanitize]
        [ShortString]
        public string Name
        {
            get;
            set;
        }

        [Sanitize]
        [EmailAddress]
        public string Email
        {
            get;
            set;
        }

        /// <summary>
        /// As in the full model, Required cannot fail on this int, and an omitted Usage arrives as
        /// 0.
        /// </summary>
        [Required]
        public int Usage
        {
            get;
            set;
        }

        [Sanitize]
        [GuidDataType]
        public string TenantId
        {
            get;
            set;
        }

        /// <summary>
        /// Sample sets Usage to 100, where the full model's sample uses 0.
        /// </summary>
        internal static SubscriptionUpdateModel Sample => new SubscriptionUpdateModel
        {
            Name = "galnozo",
            Email = "cwcadmin@vendor.example",
            Usage = 100,
            TenantId = "00000000-0000-0000-0000-000000000002",
        };
    }
}
