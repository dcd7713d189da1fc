/*
 * Records a customer's Service Bus namespace: its name, connection string, subscription id and
 * region, an IsDeleted flag, and dates for creation, update, key rotation and deletion. String
 * fields are sanitized and validated by attribute, while IsDeleted and the dates carry no checks.
 * The type is marked Obsolete.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System;
using System.ComponentModel.DataAnnotations;

namespace Obrotro.CloudServices.AgentHub.Api
{
    [Obsolete("Azure Service Bus is no longer used for individual customers.")]
    public sealed class ServiceBusConnectionModel
    {
        [Sanitize]
        [CustomerId(deeperValidation:false)]
        public string CustomerName
        {
            get;
            set;
        }

        [Sanitize]
        [ShortString]
        public string ServiceBusName
        {
            get;
            set;
        }

        /// <summary>
        /// StringLength(8192) caps the connection string at 8192 characters; no format check is
        /// applied.
        /// </summary>
        [Sanitize]
        [StringLength(8192)]
        public string ConnectionString
        {
            get;
            set;
        }

        [Sanitize]
        [GuidDataType]
        public string SubscriptionId
        {
            get;
            set;
        }

        [Sanitize]
        [Identifier]
        public string Region
        {
            get;
            set;
        }

        /// <summary>
        /// Defaults to false; DeletedDate is a separate nullable field that this class does not set
        /// alongside it.
        /// </summary>
        public bool IsDeleted
        {
            get;
            set;
        }

        public DateTime? CreatedDate
        {
            get;
            set;
        }

        public DateTime? UpdatedDate
        {
            get;
            set;
        }

        public DateTime? ServiceBusKeyRotationDate
        {
            get;
            set;
        }

        public DateTime? DeletedDate
        {
            get;
            set;
        }

        /// <summary>
        /// The sample fills the string fields and IsDeleted but leaves every date null.
        /// </summary>
        internal static ServiceBusConnectionModel Sample => new ServiceBusConnectionModel
        {
            CustomerName = "acme",
            ServiceBusName = "acme-servicebus",
            ConnectionString = "Endpoint=sb://agent-acme.servicebus.windows.net/;SharedAccessKeyName=RootManageSharedAccessKey;SharedAccessKey=<shared-access-key>",
            SubscriptionId = "00000000-0000-0000-0000-000000000001",
            Region = "EAST US",
            IsDeleted = false,
        };
    }
}
