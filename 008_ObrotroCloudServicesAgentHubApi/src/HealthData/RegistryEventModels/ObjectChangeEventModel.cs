/*
 * Records a change to an object: customer, type, identifier, kind of change, who and which service
 * made it, and before and after snapshots as strings.
 */
using Obrotro.CloudServices.ApiModels.Validation;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Obrotro.CloudServices.AgentHub.Api.HealthData.RegistryEventModels
{
    public sealed class ObjectChangeEventModel
    {
        public string CustomerId { get; set; }
        /// <summary>
        /// A plain string; the sample fills it with `nameof(ChangeEventsObjectType.Customer)`,
        /// giving "Customer".
        /// </summary>
        public string Type { get; set; }
        /// <summary>
        /// `StringEnumConverter` writes the enum's member name instead of its number, so `Delete`
        /// serializes as "Delete".
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ChangeEventsChangeType ChangeType { get; set; }
        public string Identifier { get; set; }
        public string ServiceProfileName { get; set; }
        public string TransactionId{ get; set; }
        public string Identity { get; set; }
        public string Service { get; set; }
        public string BeforeChange { get; set; }
        public string AfterChange { get; set; }
        public DateTime? TimeStamp { get; set; }
        internal static ObjectChangeEventModel Sample => new ObjectChangeEventModel
        {
            Type = nameof(ChangeEventsObjectType.Customer),
            ChangeType = ChangeEventsChangeType.Delete
        };
    }
}
