/*
 * Input for creating a subscription: a required Id and optional Name, Email and TenantId, each
 * sanitized. Id and TenantId are checked by GuidDataType, Name by ShortString and Email by
 * EmailAddress. The type is marked Obsolete.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api
{
    [Obsolete("Azure Service Bus is no longer used for individual customers.")]
    public sealed class SubscriptionCreateModel
    {
        /// <summary>
        /// Required rejects a null or empty Id, so unlike the other fields it cannot be left out.
        /// </summary>
        [Sanitize]
        [Required]
        [GuidDataType]
        public string Id
        {
            get;
            set;
        }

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

        [Sanitize]
        [GuidDataType]
        public string TenantId
        {
            get;
            set;
        }

        internal static SubscriptionCreateModel Sample => new SubscriptionCreateModel
        {
            Id = "00000000-0000-0000-0000-000000000001",
            Name = "galnozo",
            Email = "cwcadmin@vendor.example",
            TenantId = "00000000-0000-0000-0000-000000000002",
        };
    }
}
