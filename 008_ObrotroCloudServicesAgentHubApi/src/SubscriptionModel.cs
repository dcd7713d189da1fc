/*
 * Full subscription record with the same Id, Name, Email and TenantId fields and checks as the
 * create model, plus an integer Usage. The type is marked Obsolete.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api
{
    [Obsolete("Azure Service Bus is no longer used for individual customers.")]
    public sealed class SubscriptionModel
    {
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

        /// <summary>
        /// Required on a non-nullable int never fails, since a value is always present; a payload
        /// that omits Usage deserializes as 0.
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

        internal static SubscriptionModel Sample => new SubscriptionModel
        {
            Id = "00000000-0000-0000-0000-000000000001",
            Name = "galnozo",
            Email = "cwcadmin@vendor.example",
            Usage = 0,
            TenantId = "00000000-0000-0000-0000-000000000002",
        };
    }
}
