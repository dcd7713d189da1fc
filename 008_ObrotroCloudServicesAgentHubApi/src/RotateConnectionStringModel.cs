/*
 * Names the customer whose connection string is to be rotated. CustomerName is sanitized and
 * checked by CustomerId without deeper validation, and the type is marked Obsolete.
 */
using Obrotro.CloudServices.ApiModels.Sanitize;
using Obrotro.CloudServices.ApiModels.Validation;
using System;

namespace Obrotro.CloudServices.AgentHub.Api
{
    [Obsolete("Azure Service Bus is no longer used for individual customers.")]
    public sealed class RotateConnectionStringModel
    {
        [Sanitize]
        [CustomerId(deeperValidation: false)]
        public string CustomerName
        {
            get;
            set;
        }

        internal static RotateConnectionStringModel Sample => new RotateConnectionStringModel
        {
            CustomerName = "acme",
        };
    }
}
